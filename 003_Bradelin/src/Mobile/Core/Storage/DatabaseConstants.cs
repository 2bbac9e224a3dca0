/*
 * SQLite open flags: read-write, create if missing, serialized threading.
 */
using SQLite;

namespace Bradelin.Mobile.Core.Storage
{
    public static class DatabaseConstants
    {
        public const SQLiteOpenFlags Flags =
            SQLiteOpenFlags.ReadWrite |
            SQLiteOpenFlags.Create |
            SQLiteOpenFlags.FullMutex;
    }
}
