/*
 * Makes the synchronizer through which one observable collection raises its change events.
 */
namespace MelmeRix.Collections
{
    public interface IObservableCollectionSynchronizationProvider
    {
        IObservableCollectionSynchronizer Create(IObservableCollection col);
    }
}
