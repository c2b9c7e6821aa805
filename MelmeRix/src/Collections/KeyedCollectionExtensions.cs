/*
 * Dictionary-style lookup helpers for KeyedCollection. TryGetValue reads the indexer and turns a
 * KeyNotFoundException into a false result. GetValueOrDefault builds on TryGetValue and returns a
 * fallback value when the key is absent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MelmeRix.Generics;
using MelmeRix.Validation;

namespace MelmeRix.Collections
{
    public static class KeyedCollectionExtensions
    {

        public static bool TryGetValue<TKey, TItem>(this KeyedCollection<TKey, TItem> col, TKey key, out TItem value)
        {
            col.VerifyNotNull(nameof(col));
            // When IsNullIgnoreNonNullableStructs reports the key as null, an
            // ArgumentNullException is thrown before any lookup. As a result, GetValueOrDefault
            // also throws for such a key rather than returning the default.
            if (key.IsNullIgnoreNonNullableStructs())
            {
                throw new ArgumentNullException("key");
            }

            try
            {
                value = col[key];
                return true;
            }
            catch (KeyNotFoundException)
            {
                value = default(TItem);
                return false;
            }
        }

        public static TValue GetValueOrDefault<TKey, TValue>(this KeyedCollection<TKey, TValue> dict, TKey key, TValue defaultValue = default(TValue))
        {
            dict.VerifyNotNull(nameof(dict));
            TValue value;
            if (!TryGetValue(dict, key, out value))
            {
                return defaultValue;
            }

            return value;
        }
    }
}
