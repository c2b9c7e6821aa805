/*
 * Raises collection events by posting them to the SynchronizationContext that is current when the
 * synchronizer is built. For ThreadAwareObservableCollection, that is while the collection's
 * constructor runs. Posting is asynchronous, so handlers run later and may see further changes.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;

namespace MelmeRix.Collections
{
    internal class SynchronizationContextObservableCollectionSynchronizer : IObservableCollectionSynchronizer
    {
        private readonly SynchronizationContext _SynchronizationContext;

        public SynchronizationContextObservableCollectionSynchronizer()
        {
            _SynchronizationContext = AsyncOperationManager.SynchronizationContext;
        }

        public void ThreadSafeRaise(IObservableCollection sender, NotifyCollectionChangedEventHandler handler,
            NotifyCollectionChangedEventArgs args)
        {
            _SynchronizationContext.Post(state => { handler(sender, args); }, null);
        }
    }
}
