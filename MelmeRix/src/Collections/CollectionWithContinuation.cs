/*
 * Turns a paged source into one growing observable collection. Each load fetches one page for a
 * continuation token, appends its items to Current and yields the next token. Paging runs through
 * a ContinuationLoader whose completion callback sets Loader to null, and a null Loader is what
 * makes IsCompleted true. Reset clears the items and starts a fresh loader from a given token.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelmeRix.Linq;

namespace MelmeRix.Collections
{
    public class CollectionWithContinuation<T> : Basis, ICollectionWithContinuation
    {
        /// <summary>
        /// Only one of these two is set, by whichever constructor ran; Reset picks the page
        /// function by checking them in this order.
        /// </summary>
        private readonly Func<String, Task<Tuple<IEnumerable<T>, String>>> _LoadFuncDirect;
        private readonly Func<String, Task<Tuple<IEnumerable<Task<T>>, String>>> _LoadFuncIndividualTasks;

        public CollectionWithContinuation(Func<String, Task<Tuple<IEnumerable<T>, String>>> loadFunc, String initialContinuationToken = null)
        {
            _LoadFuncDirect = loadFunc;
            // Assigns the field directly rather than through the Loader property and its Set call.
            _Loader = new ContinuationLoader(LoadDirect,
                () => { Loader = null; },
                initialContinuationToken);
        }

        public CollectionWithContinuation(Func<String, Task<Tuple<IEnumerable<Task<T>>, String>>> loadFunc, String initialContinuationToken = null)
        {
            _LoadFuncIndividualTasks = loadFunc;
            _Loader = new ContinuationLoader(LoadIndividualTasks,
                () => { Loader = null; },
                initialContinuationToken);
        }

        public ThreadAwareObservableCollection<T> Current { get; } = new ThreadAwareObservableCollection<T>();

        IEnumerable ICollectionWithContinuation.Current { get { return Current; } }

        private ContinuationLoader _Loader;
        public ContinuationLoader Loader
        {
            get { return _Loader; }
            private set { Set(ref _Loader, value); }
        }

        public Boolean IsLoading => Loader?.IsLoading ?? false;

        public Boolean IsCompleted => Loader == null;

        /// <summary>
        /// True only after the last page has arrived and no items were added in total; before the
        /// first load it is false, because Loader is not yet null.
        /// </summary>
        public Boolean IsEmpty => IsCompleted && Current.Count == 0;
        
        private async Task<String> LoadDirect(String token)
        {
            var result = await _LoadFuncDirect(token);
            Current.AddRange(result.Item1);
            return result.Item2;
        }

        private async Task<String> LoadIndividualTasks(String token)
        {
            var result = await _LoadFuncIndividualTasks(token);
            // Awaits all item tasks of the page together and adds the results in the order of the
            // sequence; if any task fails, WhenAll throws and no item of that page is added.
            Current.AddRange(await Task.WhenAll(result.Item1));
            return result.Item2;
        }

        public void Reset(String initialContinuationToken = null)
        {
            // Items are cleared before the new loader is assigned; if neither page function is
            // set, Loader keeps its old value.
            Current.Clear();
            if (_LoadFuncDirect != null)
            {
                Loader = new ContinuationLoader(LoadDirect,
                    () => { Loader = null; },
                    initialContinuationToken);
            }
            else if (_LoadFuncIndividualTasks != null)
            {
                Loader = new ContinuationLoader(LoadIndividualTasks,
                    () => { Loader = null; },
                    initialContinuationToken);
            }

        }
    }
}
