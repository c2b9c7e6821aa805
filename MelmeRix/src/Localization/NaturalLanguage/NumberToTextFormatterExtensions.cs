/*
 * Adds ToString(formatter) overloads to every integer type. Each one checks the formatter argument
 * and hands the number to the formatter's overload for the same type, so 42.ToString(formatter)
 * returns its words. The built-in ToString(IFormatProvider) does not apply here because
 * NumberToTextFormatter is not an IFormatProvider; ToFormatProvider is the route for that.
 */
using System;
using MelmeRix.Validation;

namespace MelmeRix.Localization.NaturalLanguage
{
	public static class NumberToTextFormatterExtensions
	{
		public static string ToString(this byte number, NumberToTextFormatter formatter)
		{
			ArgumentValidation.VerifyNotNull(formatter, nameof(formatter));
			// Calls the virtual Format(byte), so a subclass override for this type is honored
			// instead of going straight to Format(long).
			return formatter.Format(number);
		}

		[CLSCompliant(false)]
		public static string ToString(this sbyte number, NumberToTextFormatter formatter)
		{
			ArgumentValidation.VerifyNotNull(formatter, nameof(formatter));
			return formatter.Format(number);
		}

		public static string ToString(this short number, NumberToTextFormatter formatter)
		{
			ArgumentValidation.VerifyNotNull(formatter, nameof(formatter));
			return formatter.Format(number);
		}

		[CLSCompliant(false)]
		public static string ToString(this ushort number, NumberToTextFormatter formatter)
		{
			ArgumentValidation.VerifyNotNull(formatter, nameof(formatter));
			return formatter.Format(number);
		}

		public static string ToString(this int number, NumberToTextFormatter formatter)
		{
			ArgumentValidation.VerifyNotNull(formatter, nameof(formatter));
			return formatter.Format(number);
		}

		[CLSCompliant(false)]
		public static string ToString(this uint number, NumberToTextFormatter formatter)
		{
			ArgumentValidation.VerifyNotNull(formatter, nameof(formatter));
			return formatter.Format(number);
		}

		public static string ToString(this long number, NumberToTextFormatter formatter)
		{
			ArgumentValidation.VerifyNotNull(formatter, nameof(formatter));
			return formatter.Format(number);
		}

		[CLSCompliant(false)]
		public static string ToString(this ulong number, NumberToTextFormatter formatter)
		{
			ArgumentValidation.VerifyNotNull(formatter, nameof(formatter));
			return formatter.Format(number);
		}
	}
}
