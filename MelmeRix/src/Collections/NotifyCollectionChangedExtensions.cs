/*
 * Attaches a CollectionChanged handler to any reference-type INotifyCollectionChanged and returns
 * the same instance for chaining. A null collection or null handler is passed through without
 * subscribing.
 */
using System.Collections.Specialized;

namespace MelmeRix.Collections
{
    public static class NotifyCollectionChangedExtensions
    {
        public static TCol WithListener<TCol>(this TCol col, NotifyCollectionChangedEventHandler handler)
            where TCol : class, INotifyCollectionChanged
        {
            if (col != null && handler != null)
            {
                col.CollectionChanged += handler;
            }
            return col;
        }
    }
}
