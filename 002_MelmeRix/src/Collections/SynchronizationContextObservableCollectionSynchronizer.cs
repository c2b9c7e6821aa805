using System.Collections.Specialized;
using System.Threading;

namespace MelmeRix.Collections
{
    internal class SynchronizationContextObservableCollectionSynchronizer : IObservableCollectionSynchronizer
    {
        private readonly SynchronizationContext _SynchronizationContext;

        public SynchronizationContextObservableCollectionSynchronizer()
        {
            _SynchronizationContext = SynchronizationContext.Current;
        }

        public void ThreadSafeRaise(IObservableCollection sender, NotifyCollectionChangedEventHandler handler,
            NotifyCollectionChangedEventArgs args)
        {
            _SynchronizationContext.Post(state => { handler(sender, args); }, null);
        }
    }
}
