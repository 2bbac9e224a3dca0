using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;

namespace Bradelin.Mobile.Core.Storage
{
	/// <summary>
	/// Async wrapper over one shared connection. new() is required so that sqlite-net can create
	/// rows as objects.
	/// </summary>
	public class AsyncGenericRepository<TEntity> where TEntity : class, IEntity, new()
	{
		readonly SQLiteAsyncConnection _database;

		public AsyncGenericRepository(SQLiteAsyncConnection database)
		{
            _database = database;
		}

        /// <summary>
        /// Returns all matching entries of <t>TEntity</t> according to the <c>where</c> statement.
        /// </summary>
        /// <returns>
        /// A sequence if items, empty if no matches.
        /// </returns>
        public Task<List<TEntity>> GetAsync(Expression<Func<TEntity, bool>> predicate = null)
        {
            // sqlite-net translates the predicate to SQL, and expressions it cannot translate
            // throw.
            if (predicate != null)
                return _database.Table<TEntity>().Where(predicate).ToListAsync();
            return _database.Table<TEntity>().ToListAsync();
        }

		public Task<TEntity> GetByPkAsync(object pk)
		{
			// Completes with null when no row has that key.
			return _database.FindAsync<TEntity>(pk);
		}

		public Task<int> SaveAsync(TEntity entity)
		{
			// A row with the same primary key is replaced as a whole, not merged.
			return _database.InsertOrReplaceAsync(entity);
		}

		public Task<int> InsertAllAsync(IEnumerable<TEntity> entities)
		{
			// sqlite-net runs InsertAll in a transaction by default, so one failing row undoes the
			// batch.
			return _database.InsertAllAsync(entities);
		}
		/// <summary>
		/// Deletes the given entity by the primary key value of the object.
		/// </summary>
		/// <param name="entity">Entity.</param>
		public Task<int> DeleteAsync(TEntity entity)
		{
			// Deletes by the primary key value of the entity, not by comparing its other columns.
			return _database.DeleteAsync(entity);
		}

		public Task<int> DeleteAllAsync()
		{
			return _database.DeleteAllAsync<TEntity>();
		}
	}
}
