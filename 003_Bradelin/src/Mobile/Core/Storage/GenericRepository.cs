/*
 * Gives synchronous read, write and delete access to the table of one entity type, over a
 * SQLiteConnection supplied by the caller. Every method locks on that connection object, so
 * repositories of different entity types that share one connection serialize their calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SQLite;

namespace Bradelin.Mobile.Core.Storage
{
    public class GenericRepository<TEntity> where TEntity : class, IEntity, new()
    {
        protected readonly SQLiteConnection Database;

        public GenericRepository(SQLiteConnection database)
        {
            Database = database;
        }


        /// <summary>
        /// Returns all matching entries of <t>TEntity</t> according to the <c>where</c> statement.
        /// </summary>
        /// <returns>
        /// A sequence if items, empty if no matches.
        /// </returns>
        public IEnumerable<TEntity> Get(Expression<Func<TEntity, bool>> predicate = null)
        {
            // ToList runs the query while the lock is held. Returning a deferred query would run
            // it after the lock is released.
            lock (Database)
            {
                if (predicate == null)
                    return Database.Table<TEntity>().ToList();
                return Database.Table<TEntity>().Where(predicate).ToList();
            }
        }

        public TEntity GetByPk(object pk)
        {
            lock (Database)
            {
                // sqlite-net's Find returns null when no row has this primary key.
                return Database.Find<TEntity>(pk);
            }
        }

        public void Save(TEntity entity, bool vacuum = false)
        {
            lock (Database)
            {
                // A row with the same primary key is replaced instead of raising a constraint
                // error.
                Database.InsertOrReplace(entity);

                // VACUUM rebuilds the whole database file. SQLite refuses it inside an open
                // transaction, so callers in a transaction must not pass true.
                if (vacuum)
                    Database.Execute("vacuum;");
            }
        }

        public void InsertAll(IEnumerable<TEntity> entities, bool vacuum = false)
        {
            lock (Database)
            {
                Database.InsertAll(entities);

                if (vacuum)
                    Database.Execute("vacuum;");
            }
        }

        /// <summary>
        /// Deletes the given entity by the primary key value of the object.
        /// </summary>
        /// <param name="entity">Entity.</param>
        public void Delete(TEntity entity)
        {
            lock (Database)
            {
                Database.Delete(entity);
            }
        }

        public void DeleteAll()
        {
            lock (Database)
            {
                Database.DeleteAll<TEntity>();
            }
        }
    }
}
