/*
 * A typed collection that reports its changes through CollectionChanged.
 */
namespace MelmeRix.Collections
{
    using System.Collections.Generic;

    public interface IObservableCollection<T> : IObservableCollection, ICollection<T>
    {
    }
}
