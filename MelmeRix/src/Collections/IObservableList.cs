/*
 * An index-addressed collection that reports its changes through CollectionChanged.
 */
namespace MelmeRix.Collections
{
    using System.Collections;

    public interface IObservableList : IObservableCollection, IList
    {
    }
}
