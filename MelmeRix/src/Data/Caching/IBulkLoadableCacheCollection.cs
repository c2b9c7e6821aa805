/*
 * Cache contract that adds Require, an awaitable and cancellable call for the whole collection
 * rather than for one key.
 */
namespace MelmeRix.Data.Caching
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IBulkLoadableCacheCollection<in TKey, TItem> : ICacheCollection<TKey, TItem>
        where TItem : class
    {
        Task Require(CancellationToken cancellationToken = default(CancellationToken));
    }
}
