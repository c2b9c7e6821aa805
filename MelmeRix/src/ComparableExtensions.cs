/*
 * Generic comparison helpers built on IComparable<T>.CompareTo. The Is* predicates test a value
 * against one or two limits, and the Ensure* methods call those predicates and return either the
 * value itself or a fallback. The OrEquals variants fall back to the limit. The strict variants
 * need a caller-supplied replacement, because the limit itself would not satisfy a strict bound.
 * EnsureBetween checks that its limits are ordered, then clamps the value into that range.
 */
using System;

namespace MelmeRix
{
	public static class ComparableExtensions
	{
		#region Greater Than

		/// <summary>
		/// The receiver is dereferenced for CompareTo, so a null reference-type comparable throws
		/// NullReferenceException. A null limit is left to the type's own CompareTo.
		/// </summary>
		public static bool IsGreaterThan<T>(this T comparable, T limit)
			where T : IComparable<T>
		{
			return comparable.CompareTo(limit) > 0;
		}

		/// <summary>
		/// Example: 5.EnsureGreaterThan(5, 6) returns 6, since 5 is not strictly greater than 5.
		/// The replacement is returned unchecked, even if it is not greater either.
		/// </summary>
		public static T EnsureGreaterThan<T>(this T comparable, T limit, T replacementValue)
			where T : IComparable<T>
		{
			return IsGreaterThan(comparable, limit) ? comparable : replacementValue;
		}

		#endregion

		#region Greater Than Or Equal

		public static bool IsGreaterThanOrEquals<T>(this T comparable, T limit)
			where T : IComparable<T>
		{
			return comparable.CompareTo(limit) >= 0;
		}

		public static T EnsureGreaterThanOrEquals<T>(this T comparable, T limit)
			where T : IComparable<T>
		{
			// A value below the limit is lifted to it: 3.EnsureGreaterThanOrEquals(5) gives 5, and
			// 7.EnsureGreaterThanOrEquals(5) gives 7.
			return IsGreaterThanOrEquals(comparable, limit) ? comparable : limit;
		}

		#endregion

		#region Less Than

		public static bool IsLessThan<T>(this T comparable, T limit)
			where T : IComparable<T>
		{
			return comparable.CompareTo(limit) < 0;
		}

		public static T EnsureLessThan<T>(this T comparable, T limit, T replacementValue)
			where T : IComparable<T>
		{
			return IsLessThan(comparable, limit) ? comparable : replacementValue;
		}

		#endregion

		#region Less Than Or Equal

		public static bool IsLessThanOrEquals<T>(this T comparable, T limit)
			where T : IComparable<T>
		{
			return comparable.CompareTo(limit) <= 0;
		}

		public static T EnsureLessThanOrEquals<T>(this T comparable, T limit)
			where T : IComparable<T>
		{
			return IsLessThanOrEquals(comparable, limit) ? comparable : limit;
		}

		#endregion

		#region Between

		/// <summary>
		/// Each flag picks strict or non-strict comparison for its own bound. For example,
		/// 10.IsBetween(0, 10, upperLimitInclusive: false) is false. With equal limits,
		/// 5.IsBetween(5, 5) is true only when both bounds are inclusive.
		/// </summary>
		public static bool IsBetween<T>(this T comparable, T lowerLimit, T upperLimit, bool lowerLimitInclusive = true, bool upperLimitInclusive = true)
			where T : IComparable<T>
		{
			if (lowerLimitInclusive && upperLimitInclusive)
				return comparable.CompareTo(lowerLimit) >= 0 && comparable.CompareTo(upperLimit) <= 0;

			if (lowerLimitInclusive)
				return comparable.CompareTo(lowerLimit) >= 0 && comparable.CompareTo(upperLimit) < 0;

			if (upperLimitInclusive)
				return comparable.CompareTo(lowerLimit) > 0 && comparable.CompareTo(upperLimit) <= 0;

			return comparable.CompareTo(lowerLimit) > 0 && comparable.CompareTo(upperLimit) < 0;
		}

		/// <summary>
		/// Clamps into the closed range. A value equal to a limit yields the limit argument rather
		/// than the receiver, and equal limits are allowed. Example: 12.EnsureBetween(0, 10) gives
		/// 10, and -3 gives 0.
		/// </summary>
		public static T EnsureBetween<T>(this T comparable, T lowerLimit, T upperLimit)
			where T : IComparable<T>
		{
			// Only a strictly inverted range throws. With lowerLimit equal to upperLimit, every
			// input returns that limit.
			if (upperLimit.IsLessThan(lowerLimit))
				throw new ArgumentException("Upper limit cannot be smaller than lower limit.", "upperLimit");

			if (comparable.IsLessThanOrEquals(lowerLimit))
				return lowerLimit;

			if (comparable.IsGreaterThanOrEquals(upperLimit))
				return upperLimit;

			return comparable;
		}

		#endregion
	}
}
