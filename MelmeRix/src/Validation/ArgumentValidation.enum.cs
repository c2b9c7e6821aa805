/*
 * Rejects enum values that are not declared members of their enum type.
 */
using System;
using JetBrains.Annotations;

namespace MelmeRix.Validation
{
	public static partial class ArgumentValidation
	{
		[ContractAnnotation("value: null => halt")]
		public static Enum VerifyValidEnumValue(this Enum value)
		{
			value.VerifyNotNull(nameof(value));

			// Enum.IsDefined checks for a single declared member, so with Read = 1 and Write = 2
			// the combination 3 fails.
			if (!Enum.IsDefined(value.GetType(), value)) { throw new ArgumentOutOfRangeException(); }
			return value;
		}

		[ContractAnnotation("value: null => halt")]
		public static Enum VerifyValidEnumValue(this Enum value, [InvokerParameterName] string paramName)
		{
			// A null is reported under the name value, not the caller's paramName.
			value.VerifyNotNull(nameof(value));

			if (!Enum.IsDefined(value.GetType(), value)) { throw new ArgumentOutOfRangeException(paramName); }
			return value;
		}

		[ContractAnnotation("value: null => halt")]
		public static Enum VerifyValidEnumValue(this Enum value, [InvokerParameterName] string paramName, string message)
		{
			value.VerifyNotNull(nameof(value));

			if (!Enum.IsDefined(value.GetType(), value)) { throw new ArgumentOutOfRangeException(paramName, message); }
			return value;
		}
	}
}
