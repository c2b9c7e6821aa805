/*
 * Keyed async cache with an observable All view. Get can be cancelled, Invalidate targets one key
 * and returns a bool, and Reset applies to the whole cache.
 */
namespace MelmeRix.Data.Caching
{
    using System.Threading;
    using System.Threading.Tasks;
    using MelmeRix.Collections;

    public interface ICacheCollection<in TKey, TItem> where TItem : class
    {
        IObservableCollection<TItem> All { get; }

        Task<TItem> Get(TKey key, CancellationToken cancellationToken = default(CancellationToken));

        bool Invalidate(TKey key);

        void Reset();
    }
}
