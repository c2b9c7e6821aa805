/*
 * The default synchronization provider; each Create call returns a new synchronizer that captures
 * the calling thread's SynchronizationContext.
 */
namespace MelmeRix.Collections
{
    public class SynchronizationContextObservableCollectionSynchronizationProvider : IObservableCollectionSynchronizationProvider
    {
        public IObservableCollectionSynchronizer Create(IObservableCollection col)
        {
            return new SynchronizationContextObservableCollectionSynchronizer();
        }
    }
}
