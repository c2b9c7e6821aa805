/*
 * Fills, converts, copies and slices arrays, and each method first passes its array argument to
 * VerifyNotNull. The Initialize overloads write into the given array and return that same
 * instance, so calls can be chained. Convert<T> fills a new array by trying TypeConverter routes
 * in an order set by useConverterConvertFrom. It reads the source element type through the
 * GetElementType extension defined here.
 */
#region Using Directives

using System;
using System.ComponentModel;
using JetBrains.Annotations;
using MelmeRix.Validation;

// ReSharper disable UseStringInterpolation

#endregion // Using Directives

namespace MelmeRix.Linq
{
  /// <summary>This is a top-level class which contains standard extensions for the <see cref="System.Array" /> type.</summary>
  public static class ArrayExtensions
  {
    [ContractAnnotation("array:null => halt; array:notnull => notnull")]
    public static T[] Initialize<T>([NotNull] this T[] array, T value)
    {
      array.VerifyNotNull(nameof(array));
      for (var idx = 0; idx < array.Length; ++idx)
      {
        // Every slot receives the same value, so for a reference type all elements share one
        // object.
        array[idx] = value;
      }

      return array;
    }

    [ContractAnnotation("array:null => halt; array:notnull => notnull; valueFunction:null => halt")]
    public static T[] Initialize<T>([NotNull] this T[] array, [NotNull] Func<T> valueFunction)
    {
      array.VerifyNotNull(nameof(array));
      valueFunction.VerifyNotNull(nameof(valueFunction));
      for (var idx = 0; idx < array.Length; ++idx)
      {
        // The factory runs once per slot, in index order, so each element can get its own
        // instance.
        array[idx] = valueFunction();
      }

      return array;
    }

    [ContractAnnotation("array:null => halt; array:notnull => notnull; valueFunction:null => halt")]
    public static T[] Initialize<T>([NotNull] this T[] array, [NotNull] Func<int, T> valueFunction)
    {
      array.VerifyNotNull(nameof(array));
      valueFunction.VerifyNotNull(nameof(valueFunction));
      for (var idx = 0; idx < array.Length; ++idx)
      {
        // The factory gets the slot's index, e.g. idx => idx * 2 fills a length-3 array with 0, 2,
        // 4.
        array[idx] = valueFunction(idx);
      }

      return array;
    }    

    public static T[] Convert<T>([NotNull] this Array array, TypeConverter converter = null, bool useConverterConvertFrom = true)
    {
      array.VerifyNotNull(nameof(array));
      var a = new T[array.Length];
      converter = converter ?? TypeDescriptor.GetConverter(typeof(T));
      
      var currentType = array.GetElementType();

      // With the flag set, the converter's ConvertFrom is tried first, then the element type's
      // converter's ConvertTo. With it cleared, ConvertTo goes first, and the ConvertFrom fallback
      // uses T's own converter, dropping a supplied one. The checks run even on an empty array, so
      // an unsupported pair still throws NotSupportedException.
      if (useConverterConvertFrom)
      {
        if (converter.CanConvertFrom(currentType))
        {
          for (var idx = 0; idx < array.Length; ++idx)
          {
            a[idx] = (T)converter.ConvertFrom(array.GetValue(idx));
          }

          return a;
        }

        // try to convert current array using converter of the current element
        converter = TypeDescriptor.GetConverter(currentType);
        if (converter.CanConvertTo(typeof(T)))
        {
          for (var idx = 0; idx < array.Length; ++idx)
          {
            a[idx] = (T)converter.ConvertTo(array.GetValue(idx), typeof(T));
          }

          return a;
        }

        throw new NotSupportedException("Unable to convert to destination type.");
      }

      if (converter.CanConvertTo(typeof(T)))
      {
        for (var idx = 0; idx < array.Length; ++idx)
        {
          a[idx] = (T)converter.ConvertTo(array.GetValue(idx), typeof(T));
        }

        return a;
      }

      // try to convert current array using converter of the destination type
      converter = TypeDescriptor.GetConverter(typeof(T));
      if (converter.CanConvertFrom(currentType))
      {
        for (var idx = 0; idx < array.Length; ++idx)
        {
          a[idx] = (T)converter.ConvertFrom(array.GetValue(idx));
        }

        return a;
      }

      throw new NotSupportedException("Unable to convert to destination type.");
    }

    public static TOut[] Convert<TIn, TOut>([NotNull] this TIn[] input)
      where TIn : TOut
    {
      input.VerifyNotNull(nameof(input));
      var output = new TOut[input.Length];
      for (var idx = 0; idx < input.Length; ++idx)
      {
        // Each element is implicitly converted to TOut, so an int[] becomes an object[] of boxed
        // values.
        output[idx] = input[idx];
      }

      return output;
    }


    [ContractAnnotation("source:null => halt; source:notnull => notnull"), NotNull]
    public static T[] SubRange<T>([NotNull] this T[] source, int index, int length)
    {
      source.VerifyNotNull(nameof(source));
      source.VerifyIndexWithinRange(index, nameof(index));
      // Both ends of the span must be valid indexes; e.g. length 5, index 1, length 3 checks 1 and
      // 3, then copies elements 1 through 3.
      source.VerifyIndexWithinRange(index + length - 1, nameof(length));
      var result = new T[length];
      Array.Copy(source, index, result, 0, length);
      return result;
    }

    [ContractAnnotation("array:null => halt")]
    public static Type GetElementType([NotNull] this Array array)
    {
      array.VerifyNotNull(nameof(array));
      // Reads the element type from the runtime array type, so an int[] typed as Array yields int.
      return array.GetType().GetElementType();
    }
  }
}
