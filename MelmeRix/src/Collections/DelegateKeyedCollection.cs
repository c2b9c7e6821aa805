/*
 * A KeyedCollection that gets each item's key from a delegate supplied at construction instead of
 * from a subclass override. The optional comparer and dictionary creation threshold are passed
 * straight to the base class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MelmeRix.Validation;

namespace MelmeRix.Collections
{
    public class DelegateKeyedCollection<TKey, TItem> : KeyedCollection<TKey, TItem>
    {
        private readonly Func<TItem, TKey> _KeyExtractor;

        public DelegateKeyedCollection(Func<TItem, TKey> keyExtractor)
        {
            keyExtractor.VerifyNotNull(nameof(keyExtractor));
            _KeyExtractor = keyExtractor;
        }

        public DelegateKeyedCollection(Func<TItem, TKey> keyExtractor, IEqualityComparer<TKey> comparer) : base(comparer)
        {
            keyExtractor.VerifyNotNull(nameof(keyExtractor));
           _KeyExtractor = keyExtractor;
        }

        public DelegateKeyedCollection(Func<TItem, TKey> keyExtractor, IEqualityComparer<TKey> comparer, int dictionaryCreationThreshold) : base(comparer, dictionaryCreationThreshold)
        {
            keyExtractor.VerifyNotNull(nameof(keyExtractor));
           _KeyExtractor = keyExtractor;
        }

        /// <summary>
        /// The base class calls this whenever it needs an item's key, such as when adding, removing
        /// or looking up. The extractor should therefore return the same key for an item for as
        /// long as the item stays in the collection.
        /// </summary>
        protected override TKey GetKeyForItem(TItem item)

        {
            return _KeyExtractor(item);
        }
    }
}
