/*
 * Registered with the Xamarin.Forms DependencyService, it opens synchronous or asynchronous SQLite
 * connections with the shared DatabaseConstants.Flags to a .db3 file in the app's private files
 * folder.
 */
using System.IO;
using Bradelin.Mobile.Core.Storage;
using Galnetro.Droid;
using SQLite;
using Xamarin.Forms;

[assembly: Dependency(typeof(SqLite))]

namespace Galnetro.Droid
{
    /// <summary>
    /// SQLite databases in the app's files folder.
    /// </summary>
    public class SqLite : ISqLite
    {
        public SQLiteConnection GetConnection(string dbName)
        {
            return new SQLiteConnection(GetPath(dbName), DatabaseConstants.Flags);
        }

        public SQLiteAsyncConnection GetAsyncConnection(string dbName)
        {
            return new SQLiteAsyncConnection(GetPath(dbName), DatabaseConstants.Flags);
        }

        private static string GetPath(string dbName)
        {
            // Example: dbName "Login1Database" gives FilesDir/Login1Database.db3.
            return Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, dbName + ".db3");
        }
    }
}
