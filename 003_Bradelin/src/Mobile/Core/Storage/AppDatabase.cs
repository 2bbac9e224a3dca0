using SQLite;
using Xamarin.Forms;

namespace Bradelin.Mobile.Core.Storage
{
    /// <summary>
    /// Base class used to create/access a SQLite database.
    /// </summary>
    public abstract class AppDatabase
    {
        /// <summary>
        /// Database connection.
        /// </summary>
        private readonly SQLiteConnection Database;

        /// <summary>
        /// Returns the name of the SQLite database file.
        /// </summary>
        /// <returns></returns>
        protected abstract string GetDatabaseName();


        /// <summary>
        /// Create database connetion, call Initialize() for derived 
        /// classes to configure database structure.
        /// </summary>
        protected AppDatabase()
        {

            // The platform must register an ISqLite implementation. DependencyService.Get returns
            // null otherwise, and the next line then throws.
            var sqLiteDatabase = DependencyService.Get<ISqLite>();
            // Both abstract members run from the base constructor, before derived constructor
            // bodies, so they must not rely on derived fields.
            Database = sqLiteDatabase.GetConnection(GetDatabaseName());


            Initialize(Database);
        }

        /// <summary>
        /// Configure database structure here.
        /// </summary>
        protected abstract void Initialize(SQLiteConnection database);

        public void StartTransaction()
        {
            Database.BeginTransaction();
        }

        public void CommitTransaction()
        {
            Database.Commit();
        }

        public void RollbackTransaction()
        {
            Database.Rollback();
        }

        public void Reorg()
        {
            // VACUUM rebuilds the database file. SQLite refuses it while a transaction is open.
            Database.CreateCommand("vacuum").ExecuteNonQuery();
        }
    }
}
