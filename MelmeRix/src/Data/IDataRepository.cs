/*
 * Async data-access contract over entities of type T. The read calls accept an optional query that
 * reshapes the source IQueryable, for example by filtering or ordering. GetPageAsync returns one
 * DataPage, and the keyed calls take their key values as an object array.
 */
namespace MelmeRix.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public interface IDataRepository<T>
    {
        Task<IEnumerable<T>> GetListAsync(Func<IQueryable<T>, IQueryable<T>> query = null);

        Task<DataPage<T>> GetPageAsync(PageDescription page, Func<IQueryable<T>, IQueryable<T>> query = null);

        Task<T> GetByKeyAsync(object[] keys);

        Task<bool> InsertAsync(T entity);

        Task<bool> UpdateAsync(T entity);

        Task<bool> DeleteAsync(object[] keys);
    }
}
