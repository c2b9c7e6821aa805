/*
 * Null checks for a type parameter with no class or struct constraint, usable where the other
 * VerifyNotNull overloads cannot bind.
 */
using JetBrains.Annotations;
using MelmeRix.Generics;

namespace MelmeRix.Validation
{
	public static partial class ArgumentValidation
	{
		[ContractAnnotation("value: null => halt")]
		public static T VerifyGenericNotNull<T>(this T value)
		{
			// The null test is delegated to IsNullIgnoreNonNullableStructs; the value comes back
			// unchanged on success.
			if (value.IsNullIgnoreNonNullableStructs()) { throw new System.ArgumentNullException(); }
			return value;
		}

		[ContractAnnotation("value: null => halt")]
		public static T VerifyGenericNotNull<T>(this T value, [InvokerParameterName] string paramName)
		{
			if (value.IsNullIgnoreNonNullableStructs()) { throw new System.ArgumentNullException(paramName); }
			return value;
		}

		[ContractAnnotation("value: null => halt")]
		public static T VerifyGenericNotNull<T>(this T value, [InvokerParameterName] string paramName, string message)
		{
			if (value.IsNullIgnoreNonNullableStructs()) { throw new System.ArgumentNullException(paramName, message); }
			return value;
		}
	}
}
