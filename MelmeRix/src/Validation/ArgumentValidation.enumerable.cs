/*
 * Null checks typed for sequences, returning the same IEnumerable<T> reference without enumerating
 * it.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using MelmeRix.Generics;

namespace MelmeRix.Validation
{
	public static partial class ArgumentValidation
	{
		/// <summary>
		/// NoEnumeration tells JetBrains analysis this call does not iterate the sequence, so a
		/// deferred query passed in is neither run nor flagged for multiple enumeration.
		/// </summary>
		[ContractAnnotation("value: null => halt")]
		public static IEnumerable<T> VerifyNotNull<T>([NoEnumeration] this IEnumerable<T> value)
		{
			if (value.IsNull()) { throw new System.ArgumentNullException(); }
			return value;
		}

		[ContractAnnotation("value: null => halt")]
		public static IEnumerable<T> VerifyNotNull<T>([NoEnumeration] this IEnumerable<T> value, [InvokerParameterName] string paramName)
		{
			if (value.IsNull()) { throw new System.ArgumentNullException(paramName); }
			return value;
		}

		[ContractAnnotation("value: null => halt")]
		public static IEnumerable<T> VerifyNotNull<T>([NoEnumeration] this IEnumerable<T> value, [InvokerParameterName] string paramName, string message)
		{
			if (value.IsNull()) { throw new System.ArgumentNullException(paramName, message); }
			return value;
		}
	}
}
