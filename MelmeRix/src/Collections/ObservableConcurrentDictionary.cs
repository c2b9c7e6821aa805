/*
 * A dictionary that many threads can use at once and that reports its changes to listeners. Every
 * mutation goes through the ConcurrentDictionary under a lock on _Items, which mirrors the values
 * in a ThreadAwareObservableCollection exposed read-only through ObservableValues. After each
 * change, the Notify helpers post CollectionChanged, with KeyValuePair items, plus PropertyChanged
 * for Count, Keys and Values to the SynchronizationContext captured at construction. Listeners
 * therefore run later, possibly on another thread, and see whatever state the dictionary has by
 * then. Reads go straight to the ConcurrentDictionary without taking the lock.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using MelmeRix.Validation;

namespace MelmeRix.Collections
{
    [DebuggerDisplay("Count={Count}")]
    public class ObservableConcurrentDictionary<TKey, TValue> : IObservableCollection<KeyValuePair<TKey, TValue>>, INotifyPropertyChanged, IDictionary<TKey, TValue>
    {
        /// <summary>
        /// Taken from AsyncOperationManager in the constructor. That gives the constructing
        /// thread's current context or, if it has none, a default one that posts to the thread
        /// pool. Every notification is posted here.
        /// </summary>
        private readonly SynchronizationContext _Context;
        /// <summary>
        /// Holds the actual key/value data; all lookups and enumeration read from it.
        /// </summary>
        private readonly ConcurrentDictionary<TKey, TValue> _Dictionary;
        /// <summary>
        /// Values in the order their keys were first added, kept in step with _Dictionary; a value
        /// appears once per key that holds it. Also serves as the lock object for every mutation,
        /// so no writer can observe the two stores out of step.
        /// </summary>
        private readonly ThreadAwareObservableCollection<TValue> _Items;

        public ObservableConcurrentDictionary()
        {
            _Context = AsyncOperationManager.SynchronizationContext;
            _Dictionary = new ConcurrentDictionary<TKey, TValue>();
            _Items = new ThreadAwareObservableCollection<TValue>();
        }

        /// <summary>
        /// A read-only live view of _Items, with the same wrapper instance returned on every
        /// access. It raises its own change events through _Items' synchronizer, not through
        /// _Context.
        /// </summary>
        public IObservableCollection<TValue> ObservableValues => _Items.DefaultReadOnlyInstance;


        /// <summary>
        /// The handler fields are read before posting, so a subscriber added between the change and
        /// the posted callback doesn't receive this event. Inside the callback, the collection
        /// event comes first, then Count, Keys and Values; the other Notify helpers follow the same
        /// pattern.
        /// </summary>
        private void NotifyReplace(KeyValuePair<TKey, TValue> newItem, KeyValuePair<TKey, TValue> oldItem)
        {
            NotifyCollectionChangedEventHandler collectionHandler = CollectionChanged;
            PropertyChangedEventHandler propertyHandler = PropertyChanged;
            // Nothing is posted when there are no subscribers of either kind.
            if (collectionHandler != null || propertyHandler != null)
            {
                _Context.Post(
                    state =>
                    {
                        collectionHandler?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, new[] { newItem }, new[] { oldItem }));
                        propertyHandler?.Raise(this, nameof(Count));
                        propertyHandler?.Raise(this, nameof(Keys));
                        propertyHandler?.Raise(this, nameof(Values));
                    },
                    null);
            }
        }

        private void NotifyAdd(KeyValuePair<TKey, TValue> newItem)
        {
            NotifyCollectionChangedEventHandler collectionHandler = CollectionChanged;
            PropertyChangedEventHandler propertyHandler = PropertyChanged;
            if (collectionHandler != null || propertyHandler != null)
            {
                _Context.Post(
                    state =>
                    {
                        collectionHandler?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new[] { newItem }));
                        propertyHandler?.Raise(this, nameof(Count));
                        propertyHandler?.Raise(this, nameof(Keys));
                        propertyHandler?.Raise(this, nameof(Values));
                    },
                    null);
            }
        }

        private void NotifyRemove(KeyValuePair<TKey, TValue> oldItem)
        {
            NotifyCollectionChangedEventHandler collectionHandler = CollectionChanged;
            PropertyChangedEventHandler propertyHandler = PropertyChanged;
            if (collectionHandler != null || propertyHandler != null)
            {
                _Context.Post(
                    state =>
                    {
                        collectionHandler?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new[] { oldItem }));
                        propertyHandler?.Raise(this, nameof(Count));
                        propertyHandler?.Raise(this, nameof(Keys));
                        propertyHandler?.Raise(this, nameof(Values));
                    },
                    null);
            }
        }

        private void NotifyReset()
        {
            NotifyCollectionChangedEventHandler collectionHandler = CollectionChanged;
            PropertyChangedEventHandler propertyHandler = PropertyChanged;
            if (collectionHandler != null || propertyHandler != null)
            {
                _Context.Post(
                    state =>
                    {
                        // A Reset carries no items, so listeners have to re-read the whole
                        // dictionary.
                        collectionHandler?.RaiseReset(this);
                        propertyHandler?.Raise(this, nameof(Count));
                        propertyHandler?.Raise(this, nameof(Keys));
                        propertyHandler?.Raise(this, nameof(Values));
                    },
                    null);
            }
        }

        private void TryAddWithNotification(KeyValuePair<TKey, TValue> item)
        {
            TryAddWithNotification(item.Key, item.Value);
        }

        private void TryAddWithNotification(TKey key, TValue value)
        {
            // The lock spans both TryAdd and _Items.Add, so a concurrent remove or update of the
            // same key can't slip in between the two stores.
            lock (_Items)
            {
                // If the key already exists, nothing changes and no event is raised. Add therefore
                // ignores duplicate keys instead of throwing.
                if (_Dictionary.TryAdd(key, value))
                {
                    NotifyAdd(new KeyValuePair<TKey, TValue>(key, value));
                    _Items.Add(value);
                }
            }
        }

        private bool TryRemoveWithNotification(TKey key, out TValue value)
        {
            lock (_Items)
            {
                bool ret = _Dictionary.TryRemove(key, out value);
                if (ret)
                {
                    NotifyRemove(new KeyValuePair<TKey, TValue>(key, value));
                    // Removes the first element of _Items equal to the removed value. When several
                    // keys share that value, this may be the slot of another key, but the list's
                    // contents end up the same either way.
                    _Items.Remove(value);
                }
                return ret;
            }
        }

        private void UpdateWithNotification(TKey key, TValue value)
        {
            bool isUpdate = false;
            TValue oldValue = default(TValue);
            lock (_Items)
            {
                // The update delegate runs only when the key exists. It records in isUpdate and
                // oldValue that this was a replace and what was overwritten; otherwise value is
                // simply added.
                _Dictionary.AddOrUpdate(key, value, (z, v) =>
                {
                    isUpdate = true;
                    oldValue = v;
                    return value;
                });

                // For example, setting d["a"] = 2 when "a" holds 1 posts Replace with new ("a", 2)
                // and old ("a", 1), and swaps the first 1 in _Items for 2. Setting an absent key
                // posts Add and appends the value instead.
                if (isUpdate)
                {
                    NotifyReplace(new KeyValuePair<TKey, TValue>(key, value),
                        new KeyValuePair<TKey, TValue>(key, oldValue));
                    // IndexOf finds the first equal value, so when several keys share the old
                    // value, only the first such slot is replaced. A negative index leaves _Items
                    // unchanged.
                    int index = _Items.IndexOf(oldValue);
                    if (index >= 0)
                    {
                        _Items[index] = value;
                    }
                }
                else
                {
                    NotifyAdd(new KeyValuePair<TKey, TValue>(key, value));
                    _Items.Add(value);
                }
            }
        }

        #region IObservableDictionary<TKey,TValue> Members
        #region IObservableCollection<KeyValuePair<TKey, TValue>> Members
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region ICollection<KeyValuePair<TKey,TValue>> Members
        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            TryAddWithNotification(item);
        }

        /// <summary>
        /// Both stores are emptied under the lock before a single Reset is posted. _Items raises
        /// its own Reset separately.
        /// </summary>
        void ICollection<KeyValuePair<TKey, TValue>>.Clear()
        {
            lock (_Items)
            {
                _Dictionary.Clear();
                _Items.Clear();
                NotifyReset();
            }
        }

        /// <summary>
        /// Matches on both key and value, comparing the value with the default equality comparer
        /// for TValue.
        /// </summary>
        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)_Dictionary).Contains(item);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)_Dictionary).CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Read without the lock, so during a mutation it can briefly differ from the count in
        /// ObservableValues.
        /// </summary>
        public int Count => _Dictionary.Count;

        /// <summary>
        /// ConcurrentDictionary reports false here.
        /// </summary>
        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly => ((ICollection<KeyValuePair<TKey, TValue>>)_Dictionary).IsReadOnly;

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            lock (_Items)
            {
                // Removes the entry only when the key is present with an equal value. A matching
                // key with a different value leaves the entry in place and returns false.
                bool ret = ((ICollection<KeyValuePair<TKey, TValue>>)_Dictionary).Remove(item);
                if (ret)
                {
                    NotifyRemove(item);
                    _Items.Remove(item.Value);
                }
                return ret;
            }
        }
        #endregion

        #region IEnumerable<KeyValuePair<TKey,TValue>> Members
        /// <summary>
        /// Enumerates the ConcurrentDictionary directly. This takes no lock and may reflect changes
        /// made while enumerating.
        /// </summary>
        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            return _Dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _Dictionary.GetEnumerator();
        }

        #endregion
        #region IDictionary<TKey,TValue> Members
        /// <summary>
        /// Unlike Dictionary.Add, an existing key is left unchanged, with no exception and no
        /// event.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            TryAddWithNotification(key, value);
        }

        public bool ContainsKey(TKey key)
        {
            return _Dictionary.ContainsKey(key);
        }

        /// <summary>
        /// Keys and Values return point-in-time copies from the ConcurrentDictionary, so they don't
        /// follow later changes. ObservableValues is the live, ordered alternative for values.
        /// </summary>
        public ICollection<TKey> Keys => _Dictionary.Keys;

        public bool Remove(TKey key)
        {
            TValue discard;
            return TryRemoveWithNotification(key, out discard);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _Dictionary.TryGetValue(key, out value);
        }

        public ICollection<TValue> Values => _Dictionary.Values;

        /// <summary>
        /// The getter throws KeyNotFoundException for a missing key. The setter adds or replaces
        /// the entry and posts Add or Replace to match.
        /// </summary>
        public TValue this[TKey key]
        {
            get
            {
                return _Dictionary[key];
            }
            set
            {
                UpdateWithNotification(key, value);
            }
        }
        #endregion
        #endregion
    }
}
