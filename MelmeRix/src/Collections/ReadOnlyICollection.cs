/*
 * A read-only wrapper over an ICollection<T>. Reads, counting, copying and enumeration go to the
 * wrapped collection, so later changes to it show through. Add, Clear and Remove are reachable
 * only through the ICollection<T> interface and throw NotSupportedException. IsReadOnly is always
 * true, whatever the source reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MelmeRix.Collections
{
    public class ReadOnlyICollection<T> : ICollection<T>, ICollection, IReadOnlyCollection<T>
    {
        /// <summary>
        /// Not copied; the wrapper keeps the caller's instance.
        /// </summary>
        private readonly ICollection<T> _Source;

        public ReadOnlyICollection(ICollection<T> source)
        {
            _Source = source;
        }

        #region IEnumerable<T> Members
        public IEnumerator<T> GetEnumerator()
        {
            return _Source.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _Source.GetEnumerator();
        }

        #endregion

        #region ICollection<T> Members
        void ICollection<T>.Add(T item)
        {
            throw new NotSupportedException("This collection is read-only.");
        }

        void ICollection<T>.Clear()
        {
            throw new NotSupportedException("This collection is read-only.");
        }

        public bool Contains(T item)
        {
            return _Source.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _Source.CopyTo(array, arrayIndex);
        }

        bool ICollection<T>.Remove(T item)
        {
            throw new NotSupportedException("This collection is read-only.");
        }
        #endregion

        #region ICollection Members
        /// <summary>
        /// The non-generic ICollection members cast the source, so the source must also implement
        /// ICollection; otherwise the cast throws InvalidCastException.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            ((ICollection)_Source).CopyTo(array, index);
        }

        public int Count => _Source.Count;

        object ICollection.SyncRoot => ((ICollection)_Source).SyncRoot;

        bool ICollection.IsSynchronized => ((ICollection)_Source).IsSynchronized;

        public bool IsReadOnly => true;
        #endregion
    }
}
