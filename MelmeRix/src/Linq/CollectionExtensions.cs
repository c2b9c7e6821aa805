/*
 * Adds a sequence to a collection, and exposes a collection as a bare sequence that cannot be cast
 * back to ICollection<T> and modified.
 */
#region Using Directives

using System.Collections.Generic;
using JetBrains.Annotations;
using MelmeRix.Validation;

#endregion // Using Directives

namespace MelmeRix.Linq
{
  public static class CollectionExtensions
  {
    [ContractAnnotation("source:null=>halt; enumerable:null=>halt")]
    public static void AddRange<T>([NotNull] this ICollection<T> source, [NotNull] IEnumerable<T> enumerable)
    {
      source.VerifyNotNull(nameof(source));
      enumerable.VerifyNotNull(nameof(enumerable));
      foreach (var value in enumerable)
      {
        source.Add(value);
      }
    }

    public static IEnumerable<T> HideBehindEnumerable<T>([NotNull] this ICollection<T> source)
    {
      // Because this method is an iterator, this check runs on the first MoveNext, not when the
      // method is called.
      source.VerifyNotNull(nameof(source));

      foreach (var item in source)
      {
        yield return item;
      }
    }
  }
}
