/*
 * A typed index-addressed collection that reports its changes through CollectionChanged.
 */
namespace MelmeRix.Collections
{
    using System.Collections.Generic;

    public interface IObservableList<T> : IObservableCollection<T>, IList<T>
    {
    }
}
