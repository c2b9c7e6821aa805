/*
 * A collection that can be enumerated and reports its changes through CollectionChanged.
 */
namespace MelmeRix.Collections
{
    using System.Collections;
    using System.Collections.Specialized;

    public interface IObservableCollection : IEnumerable, INotifyCollectionChanged
    {
    }
}
