/*
 * Raises a collection's change event on the thread its listeners expect.
 */
namespace MelmeRix.Collections
{
    using System.Collections.Specialized;

    public interface IObservableCollectionSynchronizer
    {
        void ThreadSafeRaise(IObservableCollection sender, NotifyCollectionChangedEventHandler handler,
            NotifyCollectionChangedEventArgs args);
    }
}
