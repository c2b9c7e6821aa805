#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using MelmeRix.Validation;

#endregion // Using Directives

namespace MelmeRix.Linq
{
  /// <summary>
  /// Extensions for <see cref="Dictionary{TKey,TValue}" />.
  /// </summary>
  public static class DictionaryExtensions
  {
    /// <summary>
    /// Attempts to find a specific value within a <see cref="IDictionary{TKey,TValue}" /> first. If nothing is found, then
    /// uses the default value passed in.
    /// </summary>
    /// <typeparam name="TKey">Type of the key.</typeparam>
    /// <typeparam name="TValue">Type of the value to retrieve.</typeparam>
    /// <param name="dict">The dictionary to retrieve from.</param>
    /// <param name="key">The key of the item.</param>
    /// <param name="defaultValue">The default value.</param>
    /// <returns>The found value</returns>
    [ContractAnnotation("dict:null=>halt")]
    public static TValue GetValueOrDefault<TKey, TValue>([NotNull] this IDictionary<TKey, TValue> dict, TKey key, TValue defaultValue = default(TValue))
    {
      dict.VerifyNotNull(nameof(dict));
      TValue retValue;
      return (dict.TryGetValue(key, out retValue) ? retValue : defaultValue);
    }

    [ContractAnnotation("dict:null=>halt; valueFactory:null=>halt")]
    public static TValue GetValueOrCreate<TKey, TValue>([NotNull] this IDictionary<TKey, TValue> dict, TKey key, [NotNull] Func<TValue> valueFactory)
    {
      dict.VerifyNotNull(nameof(dict));
      valueFactory.VerifyNotNull(nameof(valueFactory));
      TValue retValue;
      if (!dict.TryGetValue(key, out retValue))
        dict[key] = retValue = valueFactory();
      return retValue;
    }

    [ContractAnnotation("dict:null=>halt; valueFactory:null=>halt")]
    public static TValue GetValueOrCreate<TKey, TValue>([NotNull] this IDictionary<TKey, TValue> dict, TKey key, [NotNull] Func<TKey, TValue> valueFactory)
    {
      dict.VerifyNotNull(nameof(dict));
      valueFactory.VerifyNotNull(nameof(valueFactory));
      TValue retValue;
      if (!dict.TryGetValue(key, out retValue))
        dict[key] = retValue = valueFactory(key);
      return retValue;
    }

    /// <summary>
    /// Merges an enumerable of dictionaries together into one dictionary.
    /// </summary>
    /// <typeparam name="TKey">The type of the key.</typeparam>
    /// <typeparam name="TValue">The type of the value.</typeparam>
    /// <param name="dictionaries">The dictionaries.</param>
    public static Dictionary<TKey, TValue> Merge<TKey, TValue>(this IEnumerable<IDictionary<TKey, TValue>> dictionaries)
    {
      return dictionaries.SelectMany(dict => dict).ToDictionary(pair => pair.Key, pair => pair.Value);
    }

    /// <summary>
    /// Merges an enumerable of dictionaries together into one dictionary.
    /// </summary>
    /// <typeparam name="TKey">The type of the key.</typeparam>
    /// <typeparam name="TValue">The type of the value.</typeparam>
    /// <param name="dictionaries">The dictionaries.</param>
    /// <param name="deduplicator">The deduplicator.</param>
    public static Dictionary<TKey, TValue> Merge<TKey, TValue>(this IEnumerable<IDictionary<TKey, TValue>> dictionaries
                                                             , Func<IGrouping<TKey, TValue>, TValue> deduplicator)
    {
      return dictionaries.SelectMany(dict => dict).ToLookup(pair => pair.Key, pair => pair.Value).ToDictionary(group => group.Key, deduplicator);
    }

    /// <summary>
    /// Clones a specific dictionary.
    /// </summary>
    /// <typeparam name="TKey">The type of the key.</typeparam>
    /// <typeparam name="TValue">The type of the value.</typeparam>
    /// <param name="source">The source.</param>
    [ContractAnnotation("source:null=>halt; source:notnull=>notnull")]
    public static IDictionary<TKey, TValue> Clone<TKey, TValue>([NotNull] this IDictionary<TKey, TValue> source)
    {
      source.VerifyNotNull(nameof(source));
      return source.ToDictionary(x => x.Key, x => x.Value, (source as Dictionary<TKey, TValue>)?.Comparer);
    }

    /// <summary>
    /// Clones a specific dictionary.
    /// </summary>
    /// <typeparam name="TKey">The type of the key.</typeparam>
    /// <typeparam name="TValue">The type of the value.</typeparam>
    /// <param name="source">The source.</param>
    [ContractAnnotation("source:null=>halt; source:notnull=>notnull")]
    public static Dictionary<TKey, TValue> Clone<TKey, TValue>([NotNull] this Dictionary<TKey, TValue> source)
    {
      source.VerifyNotNull(nameof(source));
      return source.ToDictionary(x => x.Key, x => x.Value, source.Comparer);
    }
  }
}
