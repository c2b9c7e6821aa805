using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace MelmeRix.Generics
{
	/// <summary>
	/// Generic type helpers.
	/// </summary>
	public static class GenericTypeHelpers
	{
		/// <summary>
		/// Tests whether a reference is <see langword="null" />.
		/// </summary>
		/// <typeparam name="T">The reference type.</typeparam>
		/// <param name="value">The value.</param>
		/// <returns><see langword="true"/> if <paramref name="value"/> is <see langword="null" />.</returns>
		[ContractAnnotation("value: null => true; value: notnull => false")]
		public static bool IsNull<T>(this T value)
			where T : class
		{
			return value == null;
		}

		/// <summary>
		/// Tests whether a reference is not <see langword="null" />.
		/// </summary>
		/// <typeparam name="T">The reference type.</typeparam>
		/// <param name="value">The value.</param>
		/// <returns><see langword="false"/> if <paramref name="value"/> is <see langword="null" />.</returns>
		[ContractAnnotation("value: null => false; value: notnull => true")]
		public static bool IsNotNull<T>(this T value)
			where T : class
		{
			return value != null;
		}

		/// <summary>
		/// Tests whether a value type is <see langword="null" />.
		/// </summary>
		/// <typeparam name="T">The value type.</typeparam>
		/// <param name="value">The value.</param>
		/// <returns><see langword="true"/> if <paramref name="value"/> is <see langword="null" />.</returns>
		[ContractAnnotation("value: null => true; value: notnull => false")]
		public static bool IsNull<T>(this T? value)
			where T : struct
		{
			return !value.HasValue;
		}

		/// <summary>
		/// Tests whether a value type is not <see langword="null" />.
		/// </summary>
		/// <typeparam name="T">The value type.</typeparam>
		/// <param name="value">The value.</param>
		/// <returns><see langword="false"/> if <paramref name="value"/> is <see langword="null" />.</returns>
		[ContractAnnotation("value: null => false; value: notnull => true")]
		public static bool IsNotNull<T>(this T? value)
			where T : struct
		{
			return value.HasValue;
		}

		/// <summary>
		/// Tests whether an enumerable is <see langword="null" />.
		/// </summary>
		[ContractAnnotation("value: null => true; value: notnull => false")]
		public static bool IsNull<T>([NoEnumeration] this IEnumerable<T> value)
		{
			return value == null;
		}

		/// <summary>
		/// Tests whether an enumerable is not <see langword="null" />.
		/// </summary>
		[ContractAnnotation("value: null => false; value: notnull => true")]
		public static bool IsNotNull<T>([NoEnumeration] this IEnumerable<T> value)
		{
			return value != null;
		}

		/// <summary>
		/// Tests whether a value type is the same as its default value.
		/// </summary>
		/// <typeparam name="T">The value type.</typeparam>
		/// <param name="value">The value.</param>
		/// <returns><see langword="true"/> if <paramref name="value"/> is the same as its <c>default(T)</c> value.</returns>
		public static bool IsDefaultValue<T>(this T value)
			where T : struct
		{
			return EqualityComparer<T>.Default.Equals(value, default);
		}

		/// <summary>
		/// Tests whether a value type is not the same as its default value.
		/// </summary>
		/// <typeparam name="T">The value type.</typeparam>
		/// <param name="value">The value.</param>
		/// <returns><see langword="true"/> if <paramref name="value"/> is not the same as its <c>default(T)</c> value.</returns>
		public static bool IsNotDefaultValue<T>(this T value)
			where T : struct
		{
			return !EqualityComparer<T>.Default.Equals(value, default);
		}

		/// <summary>
		/// Tests whether a value is <see langword="null"/> or its default value.
		/// </summary>
		/// <typeparam name="T">
		/// The type can be a reference type (C#'s <c>class</c> constraint)
		/// or a non-nullable value type.
		/// </typeparam>
		/// <param name="value">The value.</param>
		/// <returns>
		/// <see langword="true"/> if <paramref name="value"/> is <see langword="null"/> (if a nullable type) or the same as its <c>default(T)</c> value.
		/// </returns>
		/// <remarks>
		/// For a nullable value type, the default value of the underlying type also counts.
		/// </remarks>
		[ContractAnnotation("value: null => true")]
		public static bool IsNullOrDefaultValue<T>(this T value)
		{
			if (EqualityComparer<T>.Default.Equals(value, default))
			{
				return true;
			}
			var t = Nullable.GetUnderlyingType(typeof(T));
			if (t == null)
			{
				return false;
			}
			return EqualityComparer<T>.Default.Equals(value, (T)t.CreateDefaultValue());
		}

		/// <summary>
		/// Tests whether a value is neither <see langword="null"/> nor its default value.
		/// </summary>
		/// <typeparam name="T">
		/// The type can be a reference type (C#'s <c>class</c> constraint)
		/// or a non-nullable value type.
		/// </typeparam>
		/// <param name="value">The value.</param>
		/// <returns>
		/// <see langword="true"/> if <paramref name="value"/> is not <see langword="null"/> (if a nullable type) nor the same as its <c>default(T)</c> value.
		/// </returns>
		[ContractAnnotation("value: null => false")]
		public static bool IsNotNullOrDefaultValue<T>(this T value)
		{
			return !value.IsNullOrDefaultValue();
		}

		/// <summary>
		/// Tests whether a value is <see langword="null"/>.
		/// </summary>
		/// <typeparam name="T">
		/// The type can be a reference type (C#'s <c>class</c> constraint)
		/// or a non-nullable value type.
		/// </typeparam>
		/// <param name="value">The value.</param>
		/// <returns>
		/// <see langword="true"/> if <paramref name="value"/> is <see langword="null"/>.
		/// </returns>
		[ContractAnnotation("value: null => true")]
		public static bool IsNullIgnoreNonNullableStructs<T>(this T value)
		{
			return typeof(T).IsValueNullable() && Equals(value, null);
		}

		/// <summary>
		/// Tests whether a value is **not** <see langword="null"/>.
		/// </summary>
		/// <typeparam name="T">
		/// The type can be a reference type (C#'s <c>class</c> constraint)
		/// or a non-nullable value type.
		/// </typeparam>
		/// <param name="value">The value.</param>
		/// <returns>
		/// <see langword="false"/> if <paramref name="value"/> is <see langword="null"/>.
		/// </returns>
		[ContractAnnotation("value: null => false")]
		public static bool IsNotNullIgnoreNonNullableStructs<T>(this T value)
		{
			return !value.IsNullIgnoreNonNullableStructs();
		}

		/// <summary>
		/// Returns a nullable of the specified value.
		/// </summary>
		/// <typeparam name="T">The value type.</typeparam>
		/// <param name="value">The value.</param>
		[ContractAnnotation("=> notnull")]
		public static T? AsNullable<T>(this T value)
			where T : struct
		{
			return new T?(value);
		}
	}
}
