/*
 * Null checks for Nullable<T> values, with the same three overload shapes as the reference-type
 * checks.
 */
using System;
using JetBrains.Annotations;
using MelmeRix.Generics;

namespace MelmeRix.Validation
{
	public static partial class ArgumentValidation
	{
		[ContractAnnotation("value: null => halt")]
		public static T? VerifyNotNull<T>(this T? value) where T : struct
		{
			if (value.IsNull()) { throw new ArgumentNullException(); }
			// The result is still T?, so the caller reads .Value to get the underlying struct.
			return value;
		}

		[ContractAnnotation("value: null => halt")]
		public static T? VerifyNotNull<T>(this T? value, [InvokerParameterName] string paramName) where T : struct
		{
			if (value.IsNull()) { throw new ArgumentNullException(paramName); }
			return value;
		}

		[ContractAnnotation("value: null => halt")]
		public static T? VerifyNotNull<T>(this T? value, [InvokerParameterName] string paramName, string message) where T : struct
		{
			if (value.IsNull()) { throw new ArgumentNullException(paramName, message); }
			return value;
		}
	}
}
