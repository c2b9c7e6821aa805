/*
 * Type-specific copies of the four comparison predicates for built-in numeric, date and time, char
 * and Guid types, each marked Obsolete so callers get a compiler warning pointing to the operator.
 * C# overload resolution prefers a non-generic method over an equally good generic one. So a call
 * like 5.IsLessThan(7) binds here rather than to the generic ComparableExtensions method, then
 * forwards to it, and the result still comes from CompareTo. No Ensure or Between overloads exist
 * here, so those calls still bind straight to the generic versions.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MelmeRix
{
	/// <summary>
	/// Every body names ComparableExtensions explicitly. Written as
	/// comparable.IsGreaterThan(limit), the call would resolve back to the overload in this class
	/// and recurse until the stack overflows.
	/// </summary>
	public static class ComparableExtensionsObviousObsoletes
	{
		/// <summary>
		/// decimal.CompareTo compares numeric value regardless of scale, so 1.0m and 1.00m count as
		/// equal here, just as with the operators.
		/// </summary>
		[Obsolete("Use language syntax '>'")]
		public static bool IsGreaterThan(this decimal comparable, decimal limit)
		{
			return ComparableExtensions.IsGreaterThan(comparable, limit);
		}

		/// <summary>
		/// For decimal, all four results match the corresponding operator for every input,
		/// including values that differ only in trailing zeros.
		/// </summary>
		[Obsolete("Use language syntax '>='")]
		public static bool IsGreaterThanOrEquals(this decimal comparable, decimal limit)
		{
			return ComparableExtensions.IsGreaterThanOrEquals(comparable, limit);
		}

		[Obsolete("Use language syntax '<'")]
		public static bool IsLessThan(this decimal comparable, decimal limit)
		{
			return ComparableExtensions.IsLessThan(comparable, limit);
		}

		[Obsolete("Use language syntax '<='")]
		public static bool IsLessThanOrEquals(this decimal comparable, decimal limit)
		{
			return ComparableExtensions.IsLessThanOrEquals(comparable, limit);
		}

		/// <summary>
		/// double.CompareTo orders NaN below every other value and equal to itself, whereas the
		/// operators return false for any comparison involving NaN. So double.NaN.IsLessThan(1.0)
		/// returns true, while double.NaN &lt; 1.0 is false.
		/// </summary>
		[Obsolete("Use language syntax '>'")]
		public static bool IsGreaterThan(this double comparable, double limit)
		{
			return ComparableExtensions.IsGreaterThan(comparable, limit);
		}

		/// <summary>
		/// By the same ordering, double.NaN.IsGreaterThanOrEquals(double.NaN) returns true, while
		/// NaN &gt;= NaN is false.
		/// </summary>
		[Obsolete("Use language syntax '>='")]
		public static bool IsGreaterThanOrEquals(this double comparable, double limit)
		{
			return ComparableExtensions.IsGreaterThanOrEquals(comparable, limit);
		}

		/// <summary>
		/// 1.0.IsLessThan(double.NaN) is false because NaN sorts lowest, and the &lt; operator also
		/// gives false here, for a different reason.
		/// </summary>
		[Obsolete("Use language syntax '<'")]
		public static bool IsLessThan(this double comparable, double limit)
		{
			return ComparableExtensions.IsLessThan(comparable, limit);
		}

		/// <summary>
		/// double.NaN.IsLessThanOrEquals(x) is true for every double x, since NaN sorts lowest.
		/// Replacing this call with the &lt;= operator changes the result for that case.
		/// </summary>
		[Obsolete("Use language syntax '<='")]
		public static bool IsLessThanOrEquals(this double comparable, double limit)
		{
			return ComparableExtensions.IsLessThanOrEquals(comparable, limit);
		}

		/// <summary>
		/// float.CompareTo orders NaN in the same way as double. These four float overloads can
		/// therefore differ from the float operators whenever an operand is NaN, and they agree for
		/// all other values, including infinities.
		/// </summary>
		[Obsolete("Use language syntax '>'")]
		public static bool IsGreaterThan(this float comparable, float limit)
		{
			return ComparableExtensions.IsGreaterThan(comparable, limit);
		}

		[Obsolete("Use language syntax '>='")]
		public static bool IsGreaterThanOrEquals(this float comparable, float limit)
		{
			return ComparableExtensions.IsGreaterThanOrEquals(comparable, limit);
		}

		/// <summary>
		/// float.NaN.IsLessThan(0f) is true here, while float.NaN &lt; 0f is false.
		/// </summary>
		[Obsolete("Use language syntax '<'")]
		public static bool IsLessThan(this float comparable, float limit)
		{
			return ComparableExtensions.IsLessThan(comparable, limit);
		}

		[Obsolete("Use language syntax '<='")]
		public static bool IsLessThanOrEquals(this float comparable, float limit)
		{
			return ComparableExtensions.IsLessThanOrEquals(comparable, limit);
		}

		/// <summary>
		/// For long and the other integer types below, CompareTo gives the same order as the
		/// built-in operators, so these overloads agree with the operators for every input.
		/// </summary>
		[Obsolete("Use language syntax '>'")]
		public static bool IsGreaterThan(this long comparable, long limit)
		{
			return ComparableExtensions.IsGreaterThan(comparable, limit);
		}

		[Obsolete("Use language syntax '>='")]
		public static bool IsGreaterThanOrEquals(this long comparable, long limit)
		{
			return ComparableExtensions.IsGreaterThanOrEquals(comparable, limit);
		}

		[Obsolete("Use language syntax '<'")]
		public static bool IsLessThan(this long comparable, long limit)
		{
			return ComparableExtensions.IsLessThan(comparable, limit);
		}

		[Obsolete("Use language syntax '<='")]
		public static bool IsLessThanOrEquals(this long comparable, long limit)
		{
			return ComparableExtensions.IsLessThanOrEquals(comparable, limit);
		}

		/// <summary>
		/// CLSCompliant(false) keeps a non-CLS type such as ulong out of the public CLS surface
		/// when compliance checking is enabled. The same applies to the uint, ushort and sbyte
		/// overloads.
		/// </summary>
		[Obsolete("Use language syntax '>'")]
		[CLSCompliant(false)]
		public static bool IsGreaterThan(this ulong comparable, ulong limit)
		{
			// ulong ordering is unsigned, so ulong.MaxValue.IsGreaterThan(0) is true.
			return ComparableExtensions.IsGreaterThan(comparable, limit);
		}

		[Obsolete("Use language syntax '>='")]
		[CLSCompliant(false)]
		public static bool IsGreaterThanOrEquals(this ulong comparable, ulong limit)
		{
			return ComparableExtensions.IsGreaterThanOrEquals(comparable, limit);
		}

		[Obsolete("Use language syntax '<'")]
		[CLSCompliant(false)]
		public static bool IsLessThan(this ulong comparable, ulong limit)
		{
			return ComparableExtensions.IsLessThan(comparable, limit);
		}

		[Obsolete("Use language syntax '<='")]
		[CLSCompliant(false)]
		public static bool IsLessThanOrEquals(this ulong comparable, ulong limit)
		{
			return ComparableExtensions.IsLessThanOrEquals(comparable, limit);
		}

		/// <summary>
		/// Only the sign of CompareTo is read, so int.MinValue.IsLessThan(int.MaxValue) is true
		/// without any subtraction that could overflow.
		/// </summary>
		[Obsolete("Use language syntax '>'")]
		public static bool IsGreaterThan(this int comparable, int limit)
		{
			return ComparableExtensions.IsGreaterThan(comparable, limit);
		}

		[Obsolete("Use language syntax '>='")]
		public static bool IsGreaterThanOrEquals(this int comparable, int limit)
		{
			return ComparableExtensions.IsGreaterThanOrEquals(comparable, limit);
		}

		[Obsolete("Use language syntax '<'")]
		public static bool IsLessThan(this int comparable, int limit)
		{
			return ComparableExtensions.IsLessThan(comparable, limit);
		}

		[Obsolete("Use language syntax '<='")]
		public static bool IsLessThanOrEquals(this int comparable, int limit)
		{
			return ComparableExtensions.IsLessThanOrEquals(comparable, limit);
		}

		/// <summary>
		/// For uint, values above int.MaxValue still compare as large positive numbers, e.g.
		/// 3000000000u.IsGreaterThan(1u) is true.
		/// </summary>
		[Obsolete("Use language syntax '>'")]
		[CLSCompliant(false)]
		public static bool IsGreaterThan(this uint comparable, uint limit)
		{
			return ComparableExtensions.IsGreaterThan(comparable, limit);
		}

		[Obsolete("Use language syntax '>='")]
		[CLSCompliant(false)]
		public static bool IsGreaterThanOrEquals(this uint comparable, uint limit)
		{
			return ComparableExtensions.IsGreaterThanOrEquals(comparable, limit);
		}

		[Obsolete("Use language syntax '<'")]
		[CLSCompliant(false)]
		public static bool IsLessThan(this uint comparable, uint limit)
		{
			return ComparableExtensions.IsLessThan(comparable, limit);
		}

		[Obsolete("Use language syntax '<='")]
		[CLSCompliant(false)]
		public static bool IsLessThanOrEquals(this uint comparable, uint limit)
		{
			return ComparableExtensions.IsLessThanOrEquals(comparable, limit);
		}

		/// <summary>
		/// short values compare by numeric value, so (short)-1 is less than (short)1, matching the
		/// operators.
		/// </summary>
		[Obsolete("Use language syntax '>'")]
		public static bool IsGreaterThan(this short comparable, short limit)
		{
			return ComparableExtensions.IsGreaterThan(comparable, limit);
		}

		[Obsolete("Use language syntax '>='")]
		public static bool IsGreaterThanOrEquals(this short comparable, short limit)
		{
			return ComparableExtensions.IsGreaterThanOrEquals(comparable, limit);
		}

		[Obsolete("Use language syntax '<'")]
		public static bool IsLessThan(this short comparable, short limit)
		{
			return ComparableExtensions.IsLessThan(comparable, limit);
		}

		[Obsolete("Use language syntax '<='")]
		public static bool IsLessThanOrEquals(this short comparable, short limit)
		{
			return ComparableExtensions.IsLessThanOrEquals(comparable, limit);
		}

		/// <summary>
		/// ushort compares unsigned, so 65535 is its largest value.
		/// </summary>
		[Obsolete("Use language syntax '>'")]
		[CLSCompliant(false)]
		public static bool IsGreaterThan(this ushort comparable, ushort limit)
		{
			return ComparableExtensions.IsGreaterThan(comparable, limit);
		}

		[Obsolete("Use language syntax '>='")]
		[CLSCompliant(false)]
		public static bool IsGreaterThanOrEquals(this ushort comparable, ushort limit)
		{
			return ComparableExtensions.IsGreaterThanOrEquals(comparable, limit);
		}

		[Obsolete("Use language syntax '<'")]
		[CLSCompliant(false)]
		public static bool IsLessThan(this ushort comparable, ushort limit)
		{
			return ComparableExtensions.IsLessThan(comparable, limit);
		}

		[Obsolete("Use language syntax '<='")]
		[CLSCompliant(false)]
		public static bool IsLessThanOrEquals(this ushort comparable, ushort limit)
		{
			return ComparableExtensions.IsLessThanOrEquals(comparable, limit);
		}

		/// <summary>
		/// byte is unsigned and CLS-compliant, so unlike sbyte it needs no CLSCompliant attribute.
		/// 255 is its largest value.
		/// </summary>
		[Obsolete("Use language syntax '>'")]
		public static bool IsGreaterThan(this byte comparable, byte limit)
		{
			return ComparableExtensions.IsGreaterThan(comparable, limit);
		}

		[Obsolete("Use language syntax '>='")]
		public static bool IsGreaterThanOrEquals(this byte comparable, byte limit)
		{
			return ComparableExtensions.IsGreaterThanOrEquals(comparable, limit);
		}

		[Obsolete("Use language syntax '<'")]
		public static bool IsLessThan(this byte comparable, byte limit)
		{
			return ComparableExtensions.IsLessThan(comparable, limit);
		}

		[Obsolete("Use language syntax '<='")]
		public static bool IsLessThanOrEquals(this byte comparable, byte limit)
		{
			return ComparableExtensions.IsLessThanOrEquals(comparable, limit);
		}

		/// <summary>
		/// sbyte ranges from -128 to 127 and compares signed, so (sbyte)-1 is less than (sbyte)0.
		/// </summary>
		[Obsolete("Use language syntax '>'")]
		[CLSCompliant(false)]
		public static bool IsGreaterThan(this sbyte comparable, sbyte limit)
		{
			return ComparableExtensions.IsGreaterThan(comparable, limit);
		}

		[Obsolete("Use language syntax '>='")]
		[CLSCompliant(false)]
		public static bool IsGreaterThanOrEquals(this sbyte comparable, sbyte limit)
		{
			return ComparableExtensions.IsGreaterThanOrEquals(comparable, limit);
		}

		[Obsolete("Use language syntax '<'")]
		[CLSCompliant(false)]
		public static bool IsLessThan(this sbyte comparable, sbyte limit)
		{
			return ComparableExtensions.IsLessThan(comparable, limit);
		}

		[Obsolete("Use language syntax '<='")]
		[CLSCompliant(false)]
		public static bool IsLessThanOrEquals(this sbyte comparable, sbyte limit)
		{
			return ComparableExtensions.IsLessThanOrEquals(comparable, limit);
		}

		/// <summary>
		/// DateTime.CompareTo compares ticks only and ignores Kind, so a UTC value and a local
		/// value with the same clock reading compare as equal. The operators behave the same way.
		/// </summary>
		[Obsolete("Use language syntax '>'")]
		public static bool IsGreaterThan(this DateTime comparable, DateTime limit)
		{
			return ComparableExtensions.IsGreaterThan(comparable, limit);
		}

		[Obsolete("Use language syntax '>='")]
		public static bool IsGreaterThanOrEquals(this DateTime comparable, DateTime limit)
		{
			return ComparableExtensions.IsGreaterThanOrEquals(comparable, limit);
		}

		[Obsolete("Use language syntax '<'")]
		public static bool IsLessThan(this DateTime comparable, DateTime limit)
		{
			return ComparableExtensions.IsLessThan(comparable, limit);
		}

		[Obsolete("Use language syntax '<='")]
		public static bool IsLessThanOrEquals(this DateTime comparable, DateTime limit)
		{
			return ComparableExtensions.IsLessThanOrEquals(comparable, limit);
		}

		/// <summary>
		/// DateTimeOffset.CompareTo compares UTC instants. Values with different offsets that
		/// denote the same moment count as equal, so IsGreaterThanOrEquals and IsLessThanOrEquals
		/// both return true for them.
		/// </summary>
		[Obsolete("Use language syntax '>'")]
		public static bool IsGreaterThan(this DateTimeOffset comparable, DateTimeOffset limit)
		{
			return ComparableExtensions.IsGreaterThan(comparable, limit);
		}

		[Obsolete("Use language syntax '>='")]
		public static bool IsGreaterThanOrEquals(this DateTimeOffset comparable, DateTimeOffset limit)
		{
			return ComparableExtensions.IsGreaterThanOrEquals(comparable, limit);
		}

		[Obsolete("Use language syntax '<'")]
		public static bool IsLessThan(this DateTimeOffset comparable, DateTimeOffset limit)
		{
			return ComparableExtensions.IsLessThan(comparable, limit);
		}

		[Obsolete("Use language syntax '<='")]
		public static bool IsLessThanOrEquals(this DateTimeOffset comparable, DateTimeOffset limit)
		{
			return ComparableExtensions.IsLessThanOrEquals(comparable, limit);
		}

		/// <summary>
		/// TimeSpan compares by tick count, so negative spans order below TimeSpan.Zero, e.g.
		/// TimeSpan.FromSeconds(-1).IsLessThan(TimeSpan.Zero) is true.
		/// </summary>
		[Obsolete("Use language syntax '>'")]
		public static bool IsGreaterThan(this TimeSpan comparable, TimeSpan limit)
		{
			return ComparableExtensions.IsGreaterThan(comparable, limit);
		}

		[Obsolete("Use language syntax '>='")]
		public static bool IsGreaterThanOrEquals(this TimeSpan comparable, TimeSpan limit)
		{
			return ComparableExtensions.IsGreaterThanOrEquals(comparable, limit);
		}

		[Obsolete("Use language syntax '<'")]
		public static bool IsLessThan(this TimeSpan comparable, TimeSpan limit)
		{
			return ComparableExtensions.IsLessThan(comparable, limit);
		}

		[Obsolete("Use language syntax '<='")]
		public static bool IsLessThanOrEquals(this TimeSpan comparable, TimeSpan limit)
		{
			return ComparableExtensions.IsLessThanOrEquals(comparable, limit);
		}

		/// <summary>
		/// char compares UTF-16 code unit values, not culture order: 'Z'.IsLessThan('a') is true,
		/// since 'Z' is 90 and 'a' is 97.
		/// </summary>
		[Obsolete("Use language syntax '>'")]
		public static bool IsGreaterThan(this char comparable, char limit)
		{
			return ComparableExtensions.IsGreaterThan(comparable, limit);
		}

		[Obsolete("Use language syntax '>='")]
		public static bool IsGreaterThanOrEquals(this char comparable, char limit)
		{
			return ComparableExtensions.IsGreaterThanOrEquals(comparable, limit);
		}

		[Obsolete("Use language syntax '<'")]
		public static bool IsLessThan(this char comparable, char limit)
		{
			return ComparableExtensions.IsLessThan(comparable, limit);
		}

		[Obsolete("Use language syntax '<='")]
		public static bool IsLessThanOrEquals(this char comparable, char limit)
		{
			return ComparableExtensions.IsLessThanOrEquals(comparable, limit);
		}

		/// <summary>
		/// Guid order is whatever Guid.CompareTo defines. It is a total order, so for any two Guids
		/// IsLessThanOrEquals is true exactly when IsGreaterThan is false.
		/// </summary>
		[Obsolete("Use language syntax '>'")]
		public static bool IsGreaterThan(this Guid comparable, Guid limit)
		{
			return ComparableExtensions.IsGreaterThan(comparable, limit);
		}

		[Obsolete("Use language syntax '>='")]
		public static bool IsGreaterThanOrEquals(this Guid comparable, Guid limit)
		{
			return ComparableExtensions.IsGreaterThanOrEquals(comparable, limit);
		}

		[Obsolete("Use language syntax '<'")]
		public static bool IsLessThan(this Guid comparable, Guid limit)
		{
			return ComparableExtensions.IsLessThan(comparable, limit);
		}

		[Obsolete("Use language syntax '<='")]
		public static bool IsLessThanOrEquals(this Guid comparable, Guid limit)
		{
			return ComparableExtensions.IsLessThanOrEquals(comparable, limit);
		}
	}
}
