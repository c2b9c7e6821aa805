/*
 * Caches one task per key for items fetched from an asynchronous source, so concurrent requests
 * for a key share a single fetch, and mirrors each loaded item into an observable collection. Get
 * registers an unstarted task, and only the caller whose task wins the registration runs Load.
 * Load removes failed entries and adds an item only while its entry is still current. Invalidate
 * and Reset take entries out again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MelmeRix.Collections;
using MelmeRix.Validation;

namespace MelmeRix.Data.Caching {
    public class AsyncSourcedCacheCollection<TKey, TItem> : ICacheCollection<TKey, TItem> where TItem : class {
        #region Fields
        private readonly Func<TKey, CancellationToken, Task<TItem>> _Source;
        private readonly ConcurrentDictionary<TKey, Task<TItem>> _Cache;
        private readonly ThreadAwareObservableCollection<TItem> _All;
        #endregion

        #region Constructors
        public AsyncSourcedCacheCollection(Func<TKey, CancellationToken, Task<TItem>> source) {
            source.VerifyNotNull(nameof(source));

            _Source = source;

            _Cache = new ConcurrentDictionary<TKey, Task<TItem>>();
            _All = new ThreadAwareObservableCollection<TItem>();
        }

        /// <summary>
        /// The items are materialized once with ToArray, so keyExtractor runs once per item and
        /// both collections see the same pairs. Duplicate keys make the dictionary constructor
        /// throw ArgumentException.
        /// </summary>
        public AsyncSourcedCacheCollection(Func<TKey, CancellationToken, Task<TItem>> source, IEnumerable<TItem> initialItems, Func<TItem, TKey> keyExtractor) {
            source.VerifyNotNull(nameof(source));

            _Source = source;

            if(initialItems != null) {
                keyExtractor.VerifyNotNull(nameof(keyExtractor));

                var theItems = initialItems.Select(
                    x => new {
                        Key = keyExtractor(x),
                        Item = x
                    }).ToArray();

                _Cache = new ConcurrentDictionary<TKey, Task<TItem>>(theItems.Select(x => new KeyValuePair<TKey, Task<TItem>>(x.Key, Task.FromResult(x.Item))));
                _All = new ThreadAwareObservableCollection<TItem>(theItems.Select(x => x.Item));
            } else {
                _Cache = new ConcurrentDictionary<TKey, Task<TItem>>();
                _All = new ThreadAwareObservableCollection<TItem>();
            }
        }
        #endregion

        public IObservableCollection<TItem> All => _All.DefaultReadOnlyInstance;

        /// <summary>
        /// held is captured by the lambda and assigned before the task starts, so Load receives the
        /// very task stored in the cache. Callers that lose GetOrAdd drop their unstarted task and
        /// share the winner's, along with the winner's cancellation token.
        /// </summary>
        public Task<TItem> Get(TKey key, CancellationToken cancellationToken = default(CancellationToken)) {
            Task<TItem> held = null;
            var load = new Task<Task<TItem>>(() => Load(key, held, cancellationToken));
            var task = load.Unwrap();

            held = _Cache.GetOrAdd(key, task);

            if(held == task) {
                load.RunSynchronously();
            }

            return held;
        }

        /// <summary>
        /// load is the cached task itself. A failure or cancellation removes the key only while it
        /// still maps to this task, so the next Get retries. The item joins All only if Invalidate
        /// or Reset has not replaced the entry during the fetch.
        /// </summary>
        private async Task<TItem> Load(TKey key, Task<TItem> load, CancellationToken cancellationToken) {
            TItem item;
            Task<TItem> held;

            try {
                item = await _Source(key, cancellationToken);
            } catch {
                ((ICollection<KeyValuePair<TKey, Task<TItem>>>)_Cache).Remove(new KeyValuePair<TKey, Task<TItem>>(key, load));
                throw;
            }

            lock(_All) {
                if(_Cache.TryGetValue(key, out held) && held == load) {
                    _All.Add(item);
                }
            }

            return item;
        }

        /// <summary>
        /// Returns false for an uncached key. Otherwise the item leaves All once its task completes
        /// successfully, and straight away if it already has.
        /// </summary>
        public bool Invalidate(TKey key) {
            Task<TItem> item;

            if(!_Cache.TryRemove(key, out item)) {
                return false;
            }

            item.ContinueWith(x => _All.Remove(x.Result), CancellationToken.None,
                TaskContinuationOptions.OnlyOnRanToCompletion | TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);

            return true;
        }

        /// <summary>
        /// Clearing under the same lock that Load uses for its check-and-add means a finishing load
        /// cannot slip its item in between the two clears.
        /// </summary>
        public void Reset() {
            lock(_All) {
                _Cache.Clear();
                _All.Clear();
            }
        }
    }
}
