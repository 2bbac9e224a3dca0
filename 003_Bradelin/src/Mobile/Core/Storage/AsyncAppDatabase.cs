using SQLite;
using System;
using System.Threading.Tasks;

using Bradelin.Mobile.Core.Extensions;
using Xamarin.Forms;

namespace Bradelin.Mobile.Core.Storage
{
    public abstract class AsyncAppDatabase
    {
        private readonly Lazy<SQLiteAsyncConnection> _lazyInitializer;

        protected SQLiteAsyncConnection Database => _lazyInitializer.Value;

        protected bool IsInitialized { get; private set; }

        /// <summary>
        /// InitializeAsync is virtual and started without await from this constructor. It runs
        /// before derived constructor bodies, and its failures go to FireAndForgetSafeAsync.
        /// </summary>
        protected AsyncAppDatabase(string dbName)
        {

            // Automatically create database instance first time it's accessed.
            _lazyInitializer = new Lazy<SQLiteAsyncConnection>(() =>
            {
                // The connection is created on the first access to Database, not in the
                // constructor.
                var sqLiteDatabase = DependencyService.Get<ISqLite>();

                return sqLiteDatabase.GetAsyncConnection(dbName);
            });

            // Ignoring warning and performing fire and forget; use FireAndForgetSafeAsync() instead of await or Wait()
            InitializeAsync().FireAndForgetSafeAsync();


        }

        /// <summary>
        /// Initializes asynchronously and configures database structure.
        /// </summary>
        protected virtual async Task InitializeAsync()
        {
            IsInitialized = true;
            await Task.CompletedTask;
        }


        public async Task<int> DeleteAllAsync()
        {
            var total = 0;
            // Clears only the tables already mapped on this connection and returns the total
            // number of rows deleted.
            foreach (TableMapping map in Database.TableMappings)
            {
                total += await Database.DeleteAllAsync(map);
            }
            return total;
        }
    }
}
