/*
 * Bound checks built only on IComparable<T>.CompareTo, each throwing ArgumentOutOfRangeException
 * on failure and returning the value otherwise. Strict and inclusive forms differ only in whether
 * CompareTo returning 0, an equal value, counts as failure.
 */
using System;
using JetBrains.Annotations;

namespace MelmeRix.Validation
{
	public static partial class ArgumentValidation
	{
		public static T VerifyGreaterThan<T>(this T comparable, T limit) where T : IComparable<T>
		{
			// Equal fails here, so 5.VerifyGreaterThan(5) throws while 6 passes; CompareTo is
			// called on the value itself, so a null reference value throws NullReferenceException
			// instead.
			if (comparable.CompareTo(limit) <= 0) { throw new ArgumentOutOfRangeException(); }
			return comparable;
		}

		public static T VerifyGreaterThan<T>(this T comparable, T limit, [InvokerParameterName] string paramName) where T : IComparable<T>
		{
			// The paramName overloads only add the name to the exception; the comparison is
			// identical.
			if (comparable.CompareTo(limit) <= 0) { throw new ArgumentOutOfRangeException(paramName); }
			return comparable;
		}

		public static T VerifyGreaterThan<T>(this T comparable, T limit, [InvokerParameterName] string paramName, string message) where T : IComparable<T>
		{
			if (comparable.CompareTo(limit) <= 0) { throw new ArgumentOutOfRangeException(paramName, message); }
			return comparable;
		}

		public static T VerifyGreaterThanOrEquals<T>(this T comparable, T limit) where T : IComparable<T>
		{
			// Equal passes: 5.VerifyGreaterThanOrEquals(5) returns 5, while 4 throws.
			if (comparable.CompareTo(limit) < 0) { throw new ArgumentOutOfRangeException(); }
			return comparable;
		}

		public static T VerifyGreaterThanOrEquals<T>(this T comparable, T limit, [InvokerParameterName] string paramName) where T : IComparable<T>
		{
			if (comparable.CompareTo(limit) < 0) { throw new ArgumentOutOfRangeException(paramName); }
			return comparable;
		}

		public static T VerifyGreaterThanOrEquals<T>(this T comparable, T limit, [InvokerParameterName] string paramName, string message) where T : IComparable<T>
		{
			// Values are compared, not converted: for strings CompareTo follows culture-sensitive
			// ordering.
			if (comparable.CompareTo(limit) < 0) { throw new ArgumentOutOfRangeException(paramName, message); }
			return comparable;
		}

		public static T VerifyLessThan<T>(this T comparable, T limit) where T : IComparable<T>
		{
			// A value equal to the limit fails, as does anything above it: with limit 10, 9 passes
			// and 10 throws.
			if (comparable.CompareTo(limit) >= 0) { throw new ArgumentOutOfRangeException(); }
			return comparable;
		}

		public static T VerifyLessThan<T>(this T comparable, T limit, [InvokerParameterName] string paramName) where T : IComparable<T>
		{
			if (comparable.CompareTo(limit) >= 0) { throw new ArgumentOutOfRangeException(paramName); }
			return comparable;
		}

		public static T VerifyLessThan<T>(this T comparable, T limit, [InvokerParameterName] string paramName, string message) where T : IComparable<T>
		{
			if (comparable.CompareTo(limit) >= 0) { throw new ArgumentOutOfRangeException(paramName, message); }
			return comparable;
		}

		public static T VerifyLessThanOrEquals<T>(this T comparable, T limit) where T : IComparable<T>
		{
			// With limit 10, 10 passes and 11 throws.
			if (comparable.CompareTo(limit) > 0) { throw new ArgumentOutOfRangeException(); }
			return comparable;
		}

		public static T VerifyLessThanOrEquals<T>(this T comparable, T limit, [InvokerParameterName] string paramName) where T : IComparable<T>
		{
			if (comparable.CompareTo(limit) > 0) { throw new ArgumentOutOfRangeException(paramName); }
			return comparable;
		}

		public static T VerifyLessThanOrEquals<T>(this T comparable, T limit, [InvokerParameterName] string paramName, string message) where T : IComparable<T>
		{
			if (comparable.CompareTo(limit) > 0) { throw new ArgumentOutOfRangeException(paramName, message); }
			return comparable;
		}

		public static T VerifyBetween<T>(this T comparable, T lowerLimit, T upperLimit) where T : IComparable<T>
		{
			// Both ends are inclusive: with limits 1 and 10, 1 and 10 pass while 0 and 11 throw.
			// The limits are not checked against each other, so reversed limits such as 10 and 1
			// reject every value.
			if (comparable.CompareTo(lowerLimit) < 0 || comparable.CompareTo(upperLimit) > 0) { throw new ArgumentOutOfRangeException(); }
			return comparable;
		}

		public static T VerifyBetween<T>(this T comparable, T lowerLimit, T upperLimit, [InvokerParameterName] string paramName) where T : IComparable<T>
		{
			// Which bound failed is not recorded; the exception carries only the given name.
			if (comparable.CompareTo(lowerLimit) < 0 || comparable.CompareTo(upperLimit) > 0) { throw new ArgumentOutOfRangeException(paramName); }
			return comparable;
		}

		public static T VerifyBetween<T>(this T comparable, T lowerLimit, T upperLimit, [InvokerParameterName] string paramName, string message) where T : IComparable<T>
		{
			// The message becomes the exception's message alongside paramName.
			if (comparable.CompareTo(lowerLimit) < 0 || comparable.CompareTo(upperLimit) > 0) { throw new ArgumentOutOfRangeException(paramName, message); }
			return comparable;
		}

		public static T VerifyBetweenExclusive<T>(this T comparable, T lowerLimit, T upperLimit) where T : IComparable<T>
		{
			// Both ends are excluded: with integer limits 1 and 10, only 2 through 9 pass; with
			// adjacent limits such as 1 and 2 no integer passes.
			if (comparable.CompareTo(lowerLimit) <= 0 || comparable.CompareTo(upperLimit) >= 0) { throw new ArgumentOutOfRangeException(); }
			return comparable;
		}

		public static T VerifyBetweenExclusive<T>(this T comparable, T lowerLimit, T upperLimit, [InvokerParameterName] string paramName) where T : IComparable<T>
		{
			// The exclusive test is the inclusive one with <= and >= in place of < and >.
			if (comparable.CompareTo(lowerLimit) <= 0 || comparable.CompareTo(upperLimit) >= 0) { throw new ArgumentOutOfRangeException(paramName); }
			return comparable;
		}

		public static T VerifyBetweenExclusive<T>(this T comparable, T lowerLimit, T upperLimit, [InvokerParameterName] string paramName, string message) where T : IComparable<T>
		{
			if (comparable.CompareTo(lowerLimit) <= 0 || comparable.CompareTo(upperLimit) >= 0) { throw new ArgumentOutOfRangeException(paramName, message); }
			return comparable;
		}
	}
}
