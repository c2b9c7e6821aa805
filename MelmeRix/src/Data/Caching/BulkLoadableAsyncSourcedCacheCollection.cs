/*
 * Caches items per key as tasks, filled either all at once from a bulk source or one key at a time
 * from a single-item source, and mirrors them into an observable collection. Require runs the bulk
 * load once until Reset clears the flag. Get shares one fetch per key among concurrent callers.
 * Load adds an item only if its cache entry was not replaced meanwhile, checked under lock(_All).
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MelmeRix.Collections;
using MelmeRix.Validation;

namespace MelmeRix.Data.Caching {
    public class BulkLoadableAsyncSourcedCacheCollection<TKey, TItem> : IBulkLoadableCacheCollection<TKey, TItem> where TItem : class {
        #region Fields
        private readonly Func<CancellationToken, Task<IEnumerable<KeyValuePair<TKey, TItem>>>> _BulkSource;
        private readonly Func<TKey, CancellationToken, Task<TItem>> _SingleSource;
        private readonly ConcurrentDictionary<TKey, Task<TItem>> _Cache;
        private readonly ThreadAwareObservableCollection<TItem> _All;
        /// <summary>
        /// Set only after a bulk load has fully populated both collections, and cleared by Reset.
        /// </summary>
        private bool _IsBulkLoaded;
        #endregion

        #region Constructors
        public BulkLoadableAsyncSourcedCacheCollection(Func<CancellationToken, Task<IEnumerable<KeyValuePair<TKey, TItem>>>> bulkSource, Func<TKey, CancellationToken, Task<TItem>> singleSource) {
            bulkSource.VerifyNotNull(nameof(bulkSource));
            singleSource.VerifyNotNull(nameof(singleSource));

            _BulkSource = bulkSource;
            _SingleSource = singleSource;

            _Cache = new ConcurrentDictionary<TKey,Task<TItem>>();
            _All = new ThreadAwareObservableCollection<TItem>();
        }
        #endregion

        public IObservableCollection<TItem> All => _All.DefaultReadOnlyInstance;

        /// <summary>
        /// If the bulk source throws, the flag stays false and the next call retries. All is
        /// cleared but _Cache is not, so keys missing from the bulk result keep their cached task.
        /// Overwriting an entry makes any pending Load for that key skip its add.
        /// </summary>
        public async Task Require(CancellationToken cancellationToken = default(CancellationToken)) {
            if(_IsBulkLoaded) {
                return;
            }

            cancellationToken.ThrowIfCancellationRequested();

            var items = await _BulkSource(cancellationToken);

            // The clear and all adds happen within one DeferNotifications scope, which the using
            // block ends even when an exception is thrown.
            using(_All.DeferNotifications()) {
                _All.Clear();

                foreach(var x in items) {
                    _Cache[x.Key] = Task.FromResult(x.Value);
                    _All.Add(x.Value);
                }
            }

            _IsBulkLoaded = true;
        }

        /// <summary>
        /// held is assigned before the task is started, so Load gets the same task that is in the
        /// cache. Callers that lose GetOrAdd share the winner's task and its cancellation token.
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
        /// A failure removes the key only while it still maps to this task. A success is added to
        /// All only if the entry was not removed or overwritten by Invalidate, Reset or Require
        /// during the fetch.
        /// </summary>
        private async Task<TItem> Load(TKey key, Task<TItem> load, CancellationToken cancellationToken) {
            TItem item;
            Task<TItem> held;

            try {
                item = await _SingleSource(key, cancellationToken);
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
        /// Returns false for an uncached key. Otherwise the item is removed from All once its task
        /// completes successfully.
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
        /// Clearing the flag makes the next Require call the bulk source again.
        /// </summary>
        public void Reset() {
            lock(_All) {
                _Cache.Clear();
                _All.Clear();
            }
            _IsBulkLoaded = false;
        }
    }
}
