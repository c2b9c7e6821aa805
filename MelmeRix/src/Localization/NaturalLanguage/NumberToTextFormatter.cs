/*
 * Base for number-to-words formatters. Every integer overload, the string overload and the
 * boxed-object dispatcher widen or parse to long and end in the abstract Format(long).
 * ToFormatProvider wraps the formatter so that composite formatting can reach it through a format
 * string.
 */
using System;
using MelmeRix.Validation;

namespace MelmeRix.Localization.NaturalLanguage
{
	public abstract class NumberToTextFormatter
	{
		private readonly Lazy<FormatProvider> _FormatProvider;

		public abstract Language Language { get; }

		public abstract string Format(long number);

		protected NumberToTextFormatter()
		{
			// Built once per formatter, on the first ToFormatProvider call; the lambda captures
			// this, so the provider forwards to the same instance.
			_FormatProvider = new Lazy<FormatProvider>(() => new FormatProvider(this), false);
		}

		public IFormatProvider ToFormatProvider() { return _FormatProvider.Value; }

		// ReSharper disable once CyclomaticComplexity
		public virtual string Format(object obj)
		{
			ArgumentValidation.VerifyNotNull(obj, nameof(obj));

			if (obj is byte)
				return Format((byte) obj);

			if (obj is sbyte)
				return Format((sbyte) obj);

			if (obj is short)
				return Format((short) obj);

			if (obj is ushort)
				return Format((ushort) obj);

			if (obj is int)
				return Format((int) obj);

			if (obj is uint)
				return Format((uint) obj);

			if (obj is long)
				return Format((long) obj);

			if (obj is ulong)
				return Format((ulong) obj);

			string objAsString = obj as string;

			if (objAsString != null)
				return Format(objAsString);

			throw new ArgumentException("Cannot format unsupported type '" + obj.GetType().FullName + "'.", nameof(obj));
		}

		/// <summary>
		/// long.Parse with no provider uses the current culture.
		/// </summary>
		public virtual string Format(string number) { return Format(long.Parse(number)); }
		public virtual string Format(byte number) { return Format((long) number); }

		[CLSCompliant(false)]
		public virtual string Format(sbyte number) { return Format((long) number); }
		public virtual string Format(short number) { return Format((long) number); }

		[CLSCompliant(false)]
		public virtual string Format(ushort number) { return Format((long) number); }
		public virtual string Format(int number) { return Format((long) number); }

		[CLSCompliant(false)]
		public virtual string Format(uint number) { return Format((long) number); }

		[CLSCompliant(false)]
		public virtual string Format(ulong number) { return Format((long) number); }

		private class FormatProvider
			: IFormatProvider, ICustomFormatter
		{
			private readonly NumberToTextFormatter _Owner;

			public FormatProvider(NumberToTextFormatter owner)
			{
				_Owner = owner;
			}

			object IFormatProvider.GetFormat(Type formatType)
			{
				// Only requests for ICustomFormatter get this object, which makes string.Format
				// route each argument through ICustomFormatter.Format.
				return formatType != typeof (ICustomFormatter) ? null : this;
			}

			string ICustomFormatter.Format(string format, object arg, IFormatProvider formatProvider)
			{
				// A null result makes string.Format fall back to normal formatting. Only items
				// whose format contains "N2T" in any case, as in "{0:N2T}", are spelled out.
				return string.IsNullOrWhiteSpace(format) || !format.Contains("N2T", StringComparison.InvariantCultureIgnoreCase) ? null : _Owner.Format(arg);
			}
		}
	}
}
