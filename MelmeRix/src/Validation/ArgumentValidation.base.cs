/*
 * Guard extensions that throw when an argument fails a check and otherwise return it unchanged, so
 * a check can sit inline, as in _x = x.VerifyNotNull(nameof(x)). Most checks come in three
 * overloads: no parameter name, a name, and a name plus message. The ContractAnnotation attributes
 * tell JetBrains analysis the call does not return on failure.
 */
using System;
using JetBrains.Annotations;
using MelmeRix.Generics;

namespace MelmeRix.Validation
{
	public static partial class ArgumentValidation
	{
		[ContractAnnotation("condition: false => halt")]
		public static void Verify(this bool condition, Exception ex)
		{
			// The exception object is built by the caller before this runs, even when the
			// condition holds.
			if (!condition) { throw ex; }
		}

		[ContractAnnotation("value: null => halt")]
		public static T VerifyNotNull<T>(this T value) where T : class
		{
			if (value.IsNull()) { throw new ArgumentNullException(); }
			return value;
		}

		[ContractAnnotation("value: null => halt")]
		public static T VerifyNotNull<T>(this T value, [InvokerParameterName] string paramName) where T : class
		{
			if (value.IsNull()) { throw new ArgumentNullException(paramName); }
			return value;
		}

		[ContractAnnotation("value: null => halt")]
		public static T VerifyNotNull<T>(this T value, [InvokerParameterName] string paramName, string message) where T : class
		{
			if (value.IsNull()) { throw new ArgumentNullException(paramName, message); }
			return value;
		}

		[ContractAnnotation("value: null => halt")]
		public static string VerifyNotNullOrEmpty(this string value)
		{
			// An empty string also raises ArgumentNullException, not a plain ArgumentException.
			if (string.IsNullOrEmpty(value)) { throw new ArgumentNullException(); }
			return value;
		}

		[ContractAnnotation("value: null => halt")]
		public static string VerifyNotNullOrEmpty(this string value, [InvokerParameterName] string paramName)
		{
			if (string.IsNullOrEmpty(value)) { throw new ArgumentNullException(paramName); }
			return value;
		}

		[ContractAnnotation("value: null => halt")]
		public static string VerifyNotNullOrEmpty(this string value, [InvokerParameterName] string paramName, string message)
		{
			if (string.IsNullOrEmpty(value)) { throw new ArgumentNullException(paramName, message); }
			return value;
		}

		[ContractAnnotation("value: null => halt")]
		public static string VerifyNotNullOrWhiteSpace(this string value)
		{
			// Whitespace-only input such as three spaces fails too, with the same exception type.
			if (string.IsNullOrWhiteSpace(value)) { throw new ArgumentNullException(); }
			return value;
		}

		[ContractAnnotation("value: null => halt")]
		public static string VerifyNotNullOrWhiteSpace(this string value, [InvokerParameterName] string paramName)
		{
			if (string.IsNullOrWhiteSpace(value)) { throw new ArgumentNullException(paramName); }
			return value;
		}

		[ContractAnnotation("value: null => halt")]
		public static string VerifyNotNullOrWhiteSpace(this string value, [InvokerParameterName] string paramName, string message)
		{
			if (string.IsNullOrWhiteSpace(value)) { throw new ArgumentNullException(paramName, message); }
			return value;
		}
	}
}
