/*
 * Opens sync or async SQLite connections by database name.
 */
using SQLite;

namespace Bradelin.Mobile.Core.Storage
{
    public interface ISqLite
    {
        SQLiteConnection GetConnection(string dbName);
        SQLiteAsyncConnection GetAsyncConnection(string dbName);
    }
}
