/*
 * Helpers for ObservableCollection<T>. AsReadOnly wraps the collection in a
 * ReadOnlyObservableCollection view that follows later changes. WithListener subscribes a
 * CollectionChanged handler and returns the collection for chaining, skipping the subscription
 * when either argument is null.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using MelmeRix.Validation;

namespace MelmeRix.Collections
{
    public static class ObservableCollectionExtensions
    {
        public static ReadOnlyObservableCollection<T> AsReadOnly<T>(this ObservableCollection<T> col)
        {
            col.VerifyNotNull(nameof(col));
            return new ReadOnlyObservableCollection<T>(col);
        }

        public static ObservableCollection<T> WithListener<T>(this ObservableCollection<T> col,
            NotifyCollectionChangedEventHandler handler)
        {
            if (col != null && handler != null)
            {
                col.CollectionChanged += handler;
            }
            return col;
        }
    }
}
