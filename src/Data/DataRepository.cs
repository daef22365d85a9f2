/*
 * Generic SQLite access over one static connection shared by every subclass. That connection must
 * be assigned before any method runs, which BtContentDatabase's constructor does. Each method
 * hands a library query to that connection and returns its task, typically a row list, a single
 * row or an affected-row count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;

namespace MimeTor.Data
{
    public abstract class DataRepository
    {
        public static SQLiteAsyncConnection Database;        

        public async Task<List<T>> GetItemsAsync<T>() where T : class, new()
        {
            return await Database.Table<T>().ToListAsync();
        }

        public async Task<List<T>> GetItemsAsync<T>(string sql) where T : class, new()
        {
            return await Database.QueryAsync<T>(sql);
        }

        /// <summary>
        /// Loads the whole table and filters it in memory, so any delegate works, unlike the
        /// Expression overloads, which the library turns into SQL.
        /// </summary>
        public async Task<List<T>> GetItemsAsync<T>(Func<T, bool> predicate) where T : class, new()
        {
            return (await Database.Table<T>().ToListAsync()).Where(predicate).ToList();
        }

        public async Task<T> GetItemAsync<T>(Expression<Func<T, bool>> predicate) where T: class, new()
        {
            return await Database.Table<T>().Where(predicate).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Upserts by first querying with the predicate: no match inserts and a match updates.
        /// UpdateAsync then locates the row by the item's primary key, not by the predicate.
        /// Returns the library's affected-row count.
        /// </summary>
        public async Task<int> SaveItemAsync<T>(T item, Expression<Func<T, bool>> predicate) where T : class, new()
        {
            var doesExist = await GetItemAsync<T>(predicate);

            if (doesExist == null)
            {
                return await Database.InsertAsync(item);
            }
            else
            {
                return await Database.UpdateAsync(item);
            }
        }

        public Task<int> UpdateItemAsync<T>(T item)
        {
            return Database.UpdateAsync(item);
        }

        /// <summary>
        /// Deletes every row of the table and returns how many were removed.
        /// </summary>
        public async Task<int> ClearTable<T>() where T : class, new()
        {
            return await Database.Table<T>().DeleteAsync();
        }

        public async Task<int> DeleteItemAsync<T>(Expression<Func<T, bool>> predicate) where T : class, new()
        {
            return await Database.Table<T>().DeleteAsync(predicate);
        }
    }
}
