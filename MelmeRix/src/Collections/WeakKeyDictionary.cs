/*
 * Associates values with object keys without keeping the keys alive. Entries live in a
 * ConditionalWeakTable and disappear once a key is garbage collected. Each value sits in a mutable
 * Box, so any TValue, value types included, can be stored and overwritten in place.
 */
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using MelmeRix.Validation;

namespace MelmeRix.Collections
{
    public class WeakKeyDictionary<TKey, TValue> where TKey : class
    {
        /// <summary>
        /// Instantiated by ConditionalWeakTable.GetOrCreateValue through its parameterless
        /// constructor rather than directly in this code.
        /// </summary>
        [UsedImplicitly]
        private class Box
        {
            public TValue Value
            {
                get;
                set;
            }
        }


        private readonly ConditionalWeakTable<TKey, Box> _Table = new ConditionalWeakTable<TKey, Box>();

        public TValue this[[NoEnumeration] TKey key]
        {
            get { return GetValue(key); }
            set { SetValue(key, value); }
        }

        public bool TryGetValue([NoEnumeration] TKey key, out TValue value)
        {
            key.VerifyNotNull(nameof(key));
            value = default(TValue);
            Box box;
            if (!_Table.TryGetValue(key, out box))
            {
                return false;
            }
            value = box.Value;
            return true;
        }

        /// <summary>
        /// Doesn't distinguish a missing key from a stored default; for TValue int, both give 0.
        /// </summary>
        public TValue GetValue([NoEnumeration] TKey key)
        {
            TValue value;
            TryGetValue(key, out value);
            return value;
        }

        public void SetValue([NoEnumeration] TKey key, TValue value)
        {
            // Creates an empty box the first time a key is used, then overwrites the box's value
            // on every call.
            _Table.GetOrCreateValue(key).Value = value;
        }

        public bool Remove([NoEnumeration] TKey key)
        {
            return _Table.Remove(key);
        }
    }
}
