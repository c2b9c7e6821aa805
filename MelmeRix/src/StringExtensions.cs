#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using JetBrains.Annotations;

using MelmeRix.Validation;

#endregion


namespace MelmeRix 
{
   /// <summary>
   /// Provides a set of <see cref="string"/> support extension methods.
   /// </summary>
   public static class StringExtensions
   {
      #region Public Methods

      /// <summary>
      /// Gets the string.
      /// </summary>
      /// <param name="bytes">The bytes.</param>
      /// <param name="encoding">The encoding; Unicode if null.</param>
      /// <returns>System.String.</returns>
      [NotNull]
      [ContractAnnotation("=>notnull; bytes:null=>halt")]
      public static string GetString([InstantHandle] this IEnumerable<byte> bytes, Encoding encoding = null)
      {
         ArgumentValidation.VerifyNotNull(bytes, nameof(bytes));
         encoding = encoding ?? Encoding.Unicode;
         return encoding.GetString(bytes as byte[] ?? bytes.ToArray());
      }

      /// <summary>
      /// Returns the given string or an empty string if it is null.
      /// </summary>
      /// <param name="value">The value to check.</param>
      /// <returns>The value if not null, otherwise an empty string.</returns>
      [NotNull]
      [ContractAnnotation("=>notnull")]
      public static string EmptyIfNull(this string value)
      {
         return value ?? string.Empty;
      }

      /// <summary>
      /// Returns the given string or the provided replacement value if it is null.
      /// </summary>
      /// <param name="value">The value to check.</param>
      /// <param name="replacement">The string that will be returned if value is null.</param>
      /// <returns>The value if not null, otherwise the provided replacement value.</returns>
      [System.Obsolete("Use ?? language construct instead.")]
      public static string ReplaceIfNull(this string value, string replacement)
      {
         return value ?? replacement;
      }

      /// <summary>
      /// Determines whether the given string has a length or returns the provided replacement value.
      /// </summary>
      /// <param name="value">The value to check.</param>
      /// <param name="replacement">The string that will be returned if value is null or has no record.</param>
      /// <returns>The value if length > 0, otherwise the provided replacement value.</returns>
      public static string ReplaceIfNullOrEmpty(
         this string value,
         string replacement)
      {
         return string.IsNullOrEmpty(value) ? replacement : value;
      }

      /// <summary>
      /// Replaces if null or white space.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="replacement">The replacement.</param>
      /// <returns>System.String.</returns>
      public static string ReplaceIfNullOrWhiteSpace(
         this string value,
         string replacement)
      {
         return string.IsNullOrWhiteSpace(value) ? replacement : value;
      }

      /// <summary>
      /// Determines whether this instance is null or empty.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <returns>True if null of empty, otherwise false.</returns>
      [ContractAnnotation("value:null => true; value:notnull => false")]
      public static bool IsNullOrEmpty(this string value)
      {
         return string.IsNullOrEmpty(value);
      }

      /// <summary>
      /// Determines whether this instance is null or white space.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <returns>True if null or white space, otherwise false.</returns>
      [ContractAnnotation("value:null => true; value:notnull => false")]
      public static bool IsNullOrWhiteSpace(this string value)
      {
         return string.IsNullOrWhiteSpace(value);
      }

      private static readonly Regex __EmailAddress = new Regex(@"^[^@\s]+@[^@\s.]+(\.[^@\s.]+)+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);

      /// <summary>
      /// Determines whether this instance has the form of an e-mail address (local part, "@", dotted domain).
      /// </summary>
      /// <param name="value">The value.</param>
      /// <returns>True if an e-mail address, otherwise false.</returns>
      [ContractAnnotation("value:null => false")]
      public static bool IsEmailAddress(this string value)
      {
         return value != null && __EmailAddress.IsMatch(value);
      }

      /// <summary>
      /// Ensures the value starts with a given representation.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="start">The start.</param>
      [NotNull]
      [ContractAnnotation("value:null => halt; start:null => halt")]
      public static string EnsureStartsWith(
         [NotNull] this string value,
         [NotNull] string start)
      {
         return value.StartsWith(start) ? value : start + value;
      }

      /// <summary>
      /// Ensures the value starts with a given representation.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="start">The start.</param>
      /// <param name="comparisonType">Type of the comparison.</param>
      [NotNull]
      [ContractAnnotation("value:null => halt; start:null => halt")]
      public static string EnsureStartsWith(
         [NotNull] this string value,
         [NotNull] string start,
         StringComparison comparisonType)
      {
         return value.StartsWith(start, comparisonType) ? value : start + value;
      }

      /// <summary>
      /// Ensures the value starts with a given representation.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="start">The start.</param>
      /// <param name="ignoreCase">if set to true ignore the case.</param>
      /// <param name="culture">The culture.</param>
      [NotNull]
      [ContractAnnotation("value:null => halt; start:null => halt")]
      public static string EnsureStartsWith(
         [NotNull] this string value,
         [NotNull] string start,
         bool ignoreCase,
         CultureInfo culture)
      {
         return value.StartsWith(start, ignoreCase, culture) ? value : start + value;
      }

      /// <summary>
      /// Ensures the value ends with a given representation.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="end">The end.</param>
      [NotNull]
      [ContractAnnotation("value:null => halt; end:null => halt")]
      public static string EnsureEndsWith(
         [NotNull] this string value,
         [NotNull] string end)
      {
         return value.EndsWith(end) ? value : value + end;
      }

      /// <summary>
      /// Ensures the value ends with a given representation.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="end">The end.</param>
      /// <param name="comparisonType">Type of the comparison.</param>
      [NotNull]
      [ContractAnnotation("value:null => halt; end:null => halt")]
      public static string EnsureEndsWith(
         [NotNull] this string value,
         [NotNull] string end,
         StringComparison comparisonType)
      {
         return value.EndsWith(end, comparisonType) ? value : value + end;
      }

      /// <summary>
      /// Ensures the value ends with a given representation.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="end">The end.</param>
      /// <param name="ignoreCase">if set to true ignore the case.</param>
      /// <param name="culture">The culture.</param>
      [NotNull]
      [ContractAnnotation("value:null => halt; end:null => halt")]
      public static string EnsureEndsWith(
         [NotNull] this string value,
         [NotNull] string end,
         bool ignoreCase,
         CultureInfo culture)
      {
         return value.EndsWith(end, ignoreCase, culture) ? value : value + end;
      }

      /// <summary>
      /// Trims if not null (result can be null).
      /// </summary>
      /// <param name="value">The value.</param>
      /// <returns>System.String.</returns>
      [CanBeNull]
      [ContractAnnotation("value: null => null; value: notnull => notnull")]
      public static string TrimIfNotNull(this string value)
      {
         return value?.Trim();
      }

      /// <summary>
      /// Trims the start if not null (result can be null).
      /// </summary>
      /// <param name="value">The value.</param>
      /// <returns>System.String.</returns>
      [CanBeNull]
      [ContractAnnotation("value: null => null; value: notnull => notnull")]
      public static string TrimStartIfNotNull(this string value)
      {
         return value?.TrimStart();
      }

      /// <summary>
      /// Trims the end if not null (result can be null).
      /// </summary>
      /// <param name="value">The value.</param>
      /// <returns>System.String.</returns>
      [CanBeNull]
      [ContractAnnotation("value: null => null; value: notnull => notnull")]
      public static string TrimEndIfNotNull(this string value)
      {
         return value?.TrimEnd();
      }

      /// <summary>
      /// Converts the specified string to lower case and then to title case, so words entirely in upper case are title-cased too rather than kept as acronyms.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <returns>The specified string converted to title case.</returns>
      [CanBeNull]
      [ContractAnnotation("value: null => null; value: notnull => notnull")]
      public static string ToTitleCase(this string value)
      {
         return string.IsNullOrWhiteSpace(value) ? value : value.ToTitleCase(CultureInfo.InvariantCulture);
      }

      /// <summary>
      /// Converts the specified string to lower case and then to title case, so words entirely in upper case are title-cased too rather than kept as acronyms.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="culture">The culture.</param>
      /// <returns>The specified string converted to title case.</returns>
      [CanBeNull]
      [ContractAnnotation("value: null => null; value: notnull => notnull; culture: null => halt")]
      public static string ToTitleCase(this string value, [NotNull] CultureInfo culture)
      {
         ArgumentValidation.VerifyNotNull(culture, nameof(culture));

         return string.IsNullOrWhiteSpace(value) ? value : culture.TextInfo.ToTitleCase(value.ToLower(culture));
      }

      /// <summary>
      /// Determines whether the specified source contains the specified value with the given string comparison method.
      /// </summary>
      /// <param name="source">The source.</param>
      /// <param name="toCheck">To check.</param>
      /// <param name="comp">The string comparison method to use.</param>
      [ContractAnnotation("source:null => false; toCheck:null => false")]
      public static bool Contains(
         this string source,
         string toCheck,
         StringComparison comp)
      {
         if (string.IsNullOrEmpty(toCheck) || string.IsNullOrEmpty(source))
         {
            return false;
         }

         return source.IndexOf(toCheck, comp) >= 0;
      }

      /// <summary>
      /// Splits the string using Split().
      /// </summary>
      /// <param name="source">The source string.</param>
      /// <param name="options">White space split options.</param>
      /// <returns>System.String[].</returns>
      [NotNull]
      [ContractAnnotation("source:null => halt; source:notnull => notnull")]
      public static string[] SplitWhiteSpace(
         [NotNull] this string source,
         StringSplitOptions options = StringSplitOptions.None)
      {
         ArgumentValidation.VerifyNotNull(source, nameof(source));

         return source.Split((char[])null, options);
      }

      /// <summary>
      /// Splits the string using Split().
      /// </summary>
      /// <param name="source">The source string.</param>
      /// <param name="options">White space split options.</param>
      /// <returns>System.String[].</returns>
      [NotNull]
      [ContractAnnotation("source:null => halt; source:notnull => notnull")]
      public static string[] SplitLines(
         [NotNull] this string source,
         StringSplitOptions options = StringSplitOptions.None)
      {
         ArgumentValidation.VerifyNotNull(source, nameof(source));

         return source.Split(new string[] { Environment.NewLine }, options);
      }

      /// <summary>
      /// Takes the end of the string.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="length">The length.</param>
      [ContractAnnotation("value:null => null; value:notnull => notnull")]
      public static string TakeFromEnd(this string value, int length)
      {
         if (value == null || value.Length <= length)
         {
            return value;
         }

         return value.Substring(value.Length - length);
      }

      /// <summary>
      /// Takes the start of the string.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="length">The length.</param>
      [ContractAnnotation("value:null => null; value:notnull => notnull")]
      public static string TakeFromStart(this string value, int length)
      {
         if (value == null || value.Length <= length)
         {
            return value;
         }

         return value.Substring(0, length);
      }

      /// <summary>
      /// Removes characters from the end of the string.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="length">The length.</param>
      [ContractAnnotation("value:null => null; value:notnull => notnull")]
      public static string StripFromEnd(this string value, int length)
      {
         if (value == null)
         {
            return value;
         }

         return value.Substring(0, Math.Max(0, value.Length - length));
      }

      /// <summary>
      /// Removes characters from the end of the string.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="textToRemove">The text to remove.</param>
      [ContractAnnotation("value:null => null; value:notnull => notnull")]
      public static string StripFromEnd(this string value, string textToRemove)
      {
         if (value == null)
         {
            return null;
         }

         if (textToRemove == null)
         {
            return value;
         }

         if (!value.EndsWith(textToRemove))
         {
            return value;
         }

         return value.StripFromEnd(textToRemove.Length);
      }

      /// <summary>
      /// Removes characters from the end of the string.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="textToRemove">The text to remove.</param>
      /// <param name="stringComparison">The string comparison.</param>
      [ContractAnnotation("value:null => null; value:notnull => notnull")]
      public static string StripFromEnd(this string value, string textToRemove, StringComparison stringComparison)
      {
         if (value == null)
         {
            return null;
         }

         if (textToRemove == null)
         {
            return value;
         }

         if (!value.EndsWith(textToRemove, stringComparison))
         {
            return value;
         }

         return value.StripFromEnd(textToRemove.Length);
      }

      /// <summary>
      /// Removes characters from the end of the string.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="textToRemove">The text to remove.</param>
      /// <param name="ignoreCase">if set to true, comares in a case insensitive manner.</param>
      /// <param name="culture">The culture.</param>
      [ContractAnnotation("value:null => null; value:notnull => notnull")]
      public static string StripFromEnd(this string value, string textToRemove, bool ignoreCase, CultureInfo culture)
      {
         if (value == null)
         {
            return null;
         }

         if (textToRemove == null)
         {
            return value;
         }

         if (!value.EndsWith(textToRemove, ignoreCase, culture))
         {
            return value;
         }

         return value.StripFromEnd(textToRemove.Length);
      }

      /// <summary>
      /// Removes characters from the start of the string.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="length">The length.</param>
      [ContractAnnotation("value:null => null; value:notnull => notnull")]
      public static string StripFromStart(this string value, int length)
      {
         if (value == null)
         {
            return value;
         }

         return value.Substring(Math.Min(length, value.Length));
      }

      /// <summary>
      /// Removes characters from the start of the string.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="textToRemove">The text to remove.</param>
      [ContractAnnotation("value:null => null; value:notnull => notnull")]
      public static string StripFromStart(this string value, string textToRemove)
      {
         if (value == null)
         {
            return null;
         }

         if (textToRemove == null)
         {
            return value;
         }

         if (!value.StartsWith(textToRemove))
         {
            return value;
         }

         return value.StripFromStart(textToRemove.Length);
      }

      /// <summary>
      /// Removes characters from the start of the string.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="textToRemove">The text to remove.</param>
      /// <param name="stringComparison">The string comparison.</param>
      [ContractAnnotation("value:null => null; value:notnull => notnull")]
      public static string StripFromStart(this string value, string textToRemove, StringComparison stringComparison)
      {
         if (value == null)
         {
            return null;
         }

         if (textToRemove == null)
         {
            return value;
         }

         if (!value.StartsWith(textToRemove, stringComparison))
         {
            return value;
         }

         return value.StripFromStart(textToRemove.Length);
      }

      /// <summary>
      /// Removes characters from the start of the string.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="textToRemove">The text to remove.</param>
      /// <param name="ignoreCase">if set to true, comares in a case insensitive manner.</param>
      /// <param name="culture">The culture.</param>
      [ContractAnnotation("value:null => null; value:notnull => notnull")]
      public static string StripFromStart(this string value, string textToRemove, bool ignoreCase, CultureInfo culture)
      {
         if (value == null)
         {
            return null;
         }

         if (textToRemove == null)
         {
            return value;
         }

         if (!value.StartsWith(textToRemove, ignoreCase, culture))
         {
            return value;
         }

         return value.StripFromStart(textToRemove.Length);
      }

      /// <summary>
      /// Gets the indices of occurs of a string in an other string.
      /// </summary>
      /// <param name="value">The value.</param>
      /// <param name="toFind">The value to find.</param>
      /// <param name="comparison">The comparison.</param>
      [NotNull]
      [ContractAnnotation("=> notnull")]
      public static IEnumerable<int> IndicesOf(
         this string value,
         string toFind,
         StringComparison comparison = StringComparison.Ordinal)
      {
         if (value == null || toFind == null)
         {
            yield break;
         }

         var index = 0;

         for (;;)
         {
            index = value.IndexOf(toFind, index, comparison);
            if (index <= -1)
            {
               break;
            }

            yield return index;

            index++;
         }
      }

      /// <summary>
      /// Gets the distance from another string.
      /// </summary>
      /// <param name="source">The source string.</param>
      /// <param name="target">The target string, to which the distance is calculated.</param>
      /// <param name="useExact">if set to <c>true</c> the exact formula is used for the computation; otherwise the faster Yeti formula is used.</param>
      public static int DistanceFrom(this string source, string target, bool useExact = false)
      {
         return useExact ? LevenshteinDistance.VectorLevenshtein(source, target) : LevenshteinDistance.YetiLevenshtein(source, target);
      }
      
      /// <summary>
      /// Determines whether if the source string value equals with value by a 
      /// predefined tolerance value
      /// </summary>
      /// <param name="source">The source string.</param>
      /// <param name="target">The target string.</param>
      /// <param name="fuzzyness">The tolerance for the levenshtein algoritm to enable fuzzing.</param>
      public static bool AlmostEquals(this string source, string target, int fuzzyness = 2)
      {
         return DistanceFrom(source, target) <= fuzzyness;
      }

      #endregion
   }


   /// <summary>
   /// Represents a binary data
   /// </summary>
   public class Binary
   {
      #region Private Fields

      /// <summary>
      /// The _ data
      /// </summary>
      readonly byte[] _Data;

      #endregion


      #region Constructors

      /// <summary>
      /// Initializes a new instance of the <see cref="Binary"/> class.
      /// </summary>
      /// <param name="data">The data.</param>
      public Binary(byte[] data)
      {
         ArgumentValidation.VerifyNotNull(data, nameof(data));

         _Data = data;
      }


      /// <summary>
      /// Initializes a new instance of the <see cref="Binary" /> class.
      /// </summary>
      /// <param name="data1">The data1.</param>
      /// <param name="data2">The data2.</param>
      internal Binary(byte[] data1, byte[] data2)
      {
         ArgumentValidation.VerifyNotNull(data1, nameof(data1));
         ArgumentValidation.VerifyNotNull(data2, nameof(data2));

         _Data = new byte[data1.Length + data2.Length];
         Array.Copy(data1, _Data, data1.Length);
         Array.Copy(data2, 0, _Data, data1.Length, data2.Length);
      }

      #endregion


      #region Public Methods

      #region Operators

      /// <summary>
      /// Performs an implicit conversion from <see cref="Binary"/> to <see cref="System.Byte"/>.
      /// </summary>
      /// <param name="bin">The bin.</param>
      /// <returns>The result of the conversion.</returns>
      public static implicit operator byte[](Binary bin)
      {
         return bin._Data;
      }

      /// <summary>
      /// Performs an implicit conversion from <see cref="System.Byte" /> to <see cref="Binary" />.
      /// </summary>
      /// <param name="bytes">The bytes.</param>
      /// <returns>The result of the conversion.</returns>
      public static implicit operator Binary(byte[] bytes)
      {
         ArgumentValidation.VerifyNotNull(bytes, nameof(bytes));

         return new Binary(bytes);
      }

      /// <summary>
      /// Implements the + operator.
      /// </summary>
      /// <param name="left">The left.</param>
      /// <param name="right">The right.</param>
      /// <returns>The result of the operator.</returns>
      public static Binary operator +(Binary left, Binary right)
      {
         ArgumentValidation.VerifyNotNull(left, nameof(left));
         ArgumentValidation.VerifyNotNull(right, nameof(right));

         return new Binary(left._Data, right._Data);
      }

      /// <summary>
      /// Implements the + operator.
      /// </summary>
      /// <param name="left">The left.</param>
      /// <param name="right">The right.</param>
      /// <returns>The result of the operator.</returns>
      public static Binary operator +(byte[] left, Binary right)
      {
         ArgumentValidation.VerifyNotNull(left, nameof(left));
         ArgumentValidation.VerifyNotNull(right, nameof(right));

         return new Binary(left, right._Data);
      }

      /// <summary>
      /// Implements the + operator.
      /// </summary>
      /// <param name="left">The left.</param>
      /// <param name="right">The right.</param>
      /// <returns>The result of the operator.</returns>
      public static Binary operator +(Binary left, byte[] right)
      {
         ArgumentValidation.VerifyNotNull(left, nameof(left));
         ArgumentValidation.VerifyNotNull(right, nameof(right));

         return new Binary(left._Data, right);
      }
      #endregion
      #endregion
   }
}
