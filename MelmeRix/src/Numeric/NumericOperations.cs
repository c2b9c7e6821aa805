/*
 * Performs addition, subtraction, multiplication and division on values held as object, picking
 * the arithmetic type from a Type argument: operands are converted with the matching Convert
 * method, combined in that type and returned boxed. Each operation has a pairwise form and a
 * sequence form that folds the values from left to right. All methods share one error policy: an
 * exception raised while converting or computing is rethrown or turned into null by
 * throwOnGeneralError, and a Type that no branch matches throws ArgumentOutOfRangeException or
 * yields null by throwOnUnkownType.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelmeRix.Numeric
{
    public static class NumericOperations
    {
        /// <summary>
        /// The branches are tried in a fixed order and the first match wins. Only exact types
        /// match, so a nullable Type falls to the unknown-type rule. byte, sbyte, short and ushort
        /// operands are added as int and cast back, so the result wraps silently: byte 200 + 100 is
        /// 300, cast to 44. double and float give infinity on overflow instead of throwing.
        /// </summary>
        public static object Add(object left, object right, Type targetType,
            bool throwOnUnkownType = true, bool throwOnGeneralError = true)
        {
            // Convert.ToXxx(object) turns a null operand into zero, parses strings with the
            // current culture and throws OverflowException when a value does not fit the target,
            // such as 300 for byte; all of these land in the catch below.
            try
            {
                if (targetType == typeof(double))
                    return Convert.ToDouble(left) + Convert.ToDouble(right);
                if (targetType == typeof(int))
                    return Convert.ToInt32(left) + Convert.ToInt32(right);
                if (targetType == typeof(decimal))
                    return Convert.ToDecimal(left) + Convert.ToDecimal(right);
                if (targetType == typeof(long))
                    return Convert.ToInt64(left) + Convert.ToInt64(right);
                if (targetType == typeof(float))
                    return Convert.ToSingle(left) + Convert.ToSingle(right);
                if (targetType == typeof(byte))
                    return (byte)(Convert.ToByte(left) + Convert.ToByte(right));
                if (targetType == typeof(sbyte))
                    return (sbyte)(Convert.ToSByte(left) + Convert.ToSByte(right));
                if (targetType == typeof(short))
                    return (short)(Convert.ToInt16(left) + Convert.ToInt16(right));
                if (targetType == typeof(ushort))
                    return (ushort)(Convert.ToUInt16(left) + Convert.ToUInt16(right));
                // uint and ulong results stay in their own type, so an overflow wraps or throws
                // according to the build's checked setting, and a thrown OverflowException goes
                // through the catch.
                if (targetType == typeof(uint))
                    return Convert.ToUInt32(left) + Convert.ToUInt32(right);
                if (targetType == typeof(ulong))
                    return Convert.ToUInt64(left) + Convert.ToUInt64(right);
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace; with throwOnGeneralError false the
                // caller gets null and must test for it before unboxing.
                if (throwOnGeneralError) throw;
                return null;
            }

            // Reached only when no branch matched, since every matching branch returns from inside
            // the try.
            if (throwOnUnkownType) throw new ArgumentOutOfRangeException("targetType");
            return null;
        }

        /// <summary>
        /// Values are converted lazily while summing, so a conversion error surfaces inside the
        /// try. The double, int, decimal, long and float branches use LINQ Sum, which returns zero
        /// for an empty sequence and throws OverflowException for int and long overflow. The
        /// narrower and unsigned branches use Aggregate with no seed, which throws
        /// InvalidOperationException on an empty sequence and returns a single element unchanged.
        /// </summary>
        public static object Add(IEnumerable<object> values, Type targetType,
            bool throwOnUnkownType = true, bool throwOnGeneralError = true)
        {
            try
            {
                if (targetType == typeof(double))
                    return values.Select(Convert.ToDouble).Sum();
                if (targetType == typeof(int))
                    return values.Select(Convert.ToInt32).Sum();
                if (targetType == typeof(decimal))
                    return values.Select(Convert.ToDecimal).Sum();
                if (targetType == typeof(long))
                    return values.Select(Convert.ToInt64).Sum();
                if (targetType == typeof(float))
                    return values.Select(Convert.ToSingle).Sum();
                // Each partial sum is cast back to byte, so wrapping happens at every step: 200,
                // 100, 10 gives 44 after the second value and 54 at the end.
                if (targetType == typeof(byte))
                    return values.Select(Convert.ToByte).Aggregate((byte a, byte b) => (byte)(a + b));
                if (targetType == typeof(sbyte))
                    return values.Select(Convert.ToSByte).Aggregate((sbyte a, sbyte b) => (sbyte)(a + b));
                if (targetType == typeof(short))
                    return values.Select(Convert.ToInt16).Aggregate((short a, short b) => (short)(a + b));
                if (targetType == typeof(ushort))
                    return values.Select(Convert.ToUInt16).Aggregate((ushort a, ushort b) => (ushort)(a + b));
                if (targetType == typeof(uint))
                    return values.Select(Convert.ToUInt32).Aggregate((uint a, uint b) => a + b);
                if (targetType == typeof(ulong))
                    return values.Select(Convert.ToUInt64).Aggregate((ulong a, ulong b) => a + b);
            }
            catch (Exception)
            {
                if (throwOnGeneralError) throw;
                return null;
            }

            if (throwOnUnkownType) throw new ArgumentOutOfRangeException("targetType");
            return null;
        }

        /// <summary>
        /// Follows the pairwise Add rules. Narrow types wrap through the cast, so byte 5 - 10 is -5
        /// as int and becomes 251, while uint 5 - 10 stays uint and wraps to 4294967291 when
        /// unchecked.
        /// </summary>
        public static object Subtract(object left, object right, Type targetType, 
            bool throwOnUnkownType = true, bool throwOnGeneralError = true)
        {
            try
            {
                if (targetType == typeof(double))
                    return Convert.ToDouble(left) - Convert.ToDouble(right);
                if (targetType == typeof(int))
                    return Convert.ToInt32(left) - Convert.ToInt32(right);
                if (targetType == typeof(decimal))
                    return Convert.ToDecimal(left) - Convert.ToDecimal(right);
                if (targetType == typeof(long))
                    return Convert.ToInt64(left) - Convert.ToInt64(right);
                if (targetType == typeof(float))
                    return Convert.ToSingle(left) - Convert.ToSingle(right);
                if (targetType == typeof(byte))
                    return (byte)(Convert.ToByte(left) - Convert.ToByte(right));
                if (targetType == typeof(sbyte))
                    return (sbyte)(Convert.ToSByte(left) - Convert.ToSByte(right));
                if (targetType == typeof(short))
                    return (short)(Convert.ToInt16(left) - Convert.ToInt16(right));
                if (targetType == typeof(ushort))
                    return (ushort)(Convert.ToUInt16(left) - Convert.ToUInt16(right));
                if (targetType == typeof(uint))
                    return Convert.ToUInt32(left) - Convert.ToUInt32(right);
                if (targetType == typeof(ulong))
                    return Convert.ToUInt64(left) - Convert.ToUInt64(right);
            }
            catch (Exception)
            {
                if (throwOnGeneralError) throw;
                return null;
            }

            if (throwOnUnkownType) throw new ArgumentOutOfRangeException("targetType");
            return null;
        }

        /// <summary>
        /// Keeps the first value and negates every later one before summing, so 10, 3, 2 becomes 10
        /// + -3 + -2 = 5, and an empty sequence gives zero in the Sum branches. Only double, int,
        /// decimal, long, float, sbyte and short have branches here; byte, ushort, uint and ulong
        /// reach the unknown-type rule.
        /// </summary>
        public static object Subtract(IEnumerable<object> values, Type targetType, 
            bool throwOnUnkownType = true, bool throwOnGeneralError = true)
        {
            try
            {
                if (targetType == typeof(double))
                    return values.Select(Convert.ToDouble).Select((x, i) => i == 0 ? x : -x).Sum();
                if (targetType == typeof(int))
                    return values.Select(Convert.ToInt32).Select((x, i) => i == 0 ? x : -x).Sum();
                if (targetType == typeof(decimal))
                    return values.Select(Convert.ToDecimal).Select((x, i) => i == 0 ? x : -x).Sum();
                if (targetType == typeof(long))
                    return values.Select(Convert.ToInt64).Select((x, i) => i == 0 ? x : -x).Sum();
                if (targetType == typeof(float))
                    return values.Select(Convert.ToSingle).Select((x, i) => i == 0 ? x : -x).Sum();
                // Negating an sbyte yields int, so the fold runs over int values: each step adds,
                // casts to sbyte to wrap and widens back to int, and the total is cast to sbyte
                // once more. For 100 and -100, the second value becomes 100 and 200 wraps to -56.
                // An empty sequence throws InvalidOperationException from Aggregate.
                if (targetType == typeof(sbyte))
                    return (sbyte)values.Select(Convert.ToSByte).Select((x, i) => i == 0 ? x : -x)
                        .Aggregate((int a, int b) => (sbyte)(a + b));
                if (targetType == typeof(short))
                    return (short)values.Select(Convert.ToInt16).Select((x, i) => i == 0 ? x : -x)
                        .Aggregate((int a, int b) => (short)(a + b));
            }
            catch (Exception)
            {
                if (throwOnGeneralError) throw;
                return null;
            }

            if (throwOnUnkownType) throw new ArgumentOutOfRangeException("targetType");
            return null;
        }

        /// <summary>
        /// Unlike the other methods, each branch here also accepts the nullable form of its type,
        /// yet the result is always the non-nullable value. A null operand converts to zero, so
        /// null times 5 gives 0 rather than null. Narrow types multiply as int and are cast back.
        /// </summary>
        public static object Multiply(object left, object right, Type targetType,
            bool throwOnUnkownType = true, bool throwOnGeneralError = true)
        {
            try
            {
                if (targetType == typeof(double) || targetType == typeof(double?))
                    return Convert.ToDouble(left) * Convert.ToDouble(right);
                if (targetType == typeof(int) || targetType == typeof(int?))
                    return Convert.ToInt32(left) * Convert.ToInt32(right);
                if (targetType == typeof(decimal) || targetType == typeof(decimal?))
                    return Convert.ToDecimal(left) * Convert.ToDecimal(right);
                if (targetType == typeof(long) || targetType == typeof(long?))
                    return Convert.ToInt64(left) * Convert.ToInt64(right);
                if (targetType == typeof(float) || targetType == typeof(float?))
                    return Convert.ToSingle(left) * Convert.ToSingle(right);
                // 16 * 16 is 256 as int and casts to byte 0.
                if (targetType == typeof(byte) || targetType == typeof(byte?))
                    return (byte)(Convert.ToByte(left) * Convert.ToByte(right));
                if (targetType == typeof(sbyte) || targetType == typeof(sbyte?))
                    return (sbyte)(Convert.ToSByte(left) * Convert.ToSByte(right));
                if (targetType == typeof(short) || targetType == typeof(short?))
                    return (short)(Convert.ToInt16(left) * Convert.ToInt16(right));
                if (targetType == typeof(ushort) || targetType == typeof(ushort?))
                    return (ushort)(Convert.ToUInt16(left) * Convert.ToUInt16(right));
                if (targetType == typeof(uint) || targetType == typeof(uint?))
                    return Convert.ToUInt32(left) * Convert.ToUInt32(right);
                if (targetType == typeof(ulong) || targetType == typeof(ulong?))
                    return Convert.ToUInt64(left) * Convert.ToUInt64(right);
            }
            catch (Exception)
            {
                if (throwOnGeneralError) throw;
                return null;
            }

            if (throwOnUnkownType) throw new ArgumentOutOfRangeException("targetType");
            return null;
        }

        /// <summary>
        /// Multiplies left to right with an unseeded Aggregate, so a single value comes back
        /// unchanged and an empty sequence throws InvalidOperationException, which the catch
        /// handles. Only exact types match here, so the nullable types that the pairwise Multiply
        /// accepts fall to the unknown-type rule. Narrow types wrap at each step, as in the
        /// sequence Add.
        /// </summary>
        public static object Multiply(IEnumerable<object> values, Type targetType,
            bool throwOnUnkownType = true, bool throwOnGeneralError = true)
        {
            try
            {
                if (targetType == typeof(double))
                    return values.Select(Convert.ToDouble).Aggregate((a, b) => a * b);
                if (targetType == typeof(int))
                    return values.Select(Convert.ToInt32).Aggregate((a, b) => a * b);
                if (targetType == typeof(decimal))
                    return values.Select(Convert.ToDecimal).Aggregate((a, b) => a * b);
                if (targetType == typeof(long))
                    return values.Select(Convert.ToInt64).Aggregate((a, b) => a * b);
                if (targetType == typeof(float))
                    return values.Select(Convert.ToSingle).Aggregate((float a, float b) => a * b);
                if (targetType == typeof(byte))
                    return values.Select(Convert.ToByte).Aggregate((byte a, byte b) => (byte)(a * b));
                if (targetType == typeof(sbyte))
                    return values.Select(Convert.ToSByte).Aggregate((sbyte a, sbyte b) => (sbyte)(a * b));
                if (targetType == typeof(short))
                    return values.Select(Convert.ToInt16).Aggregate((short a, short b) => (short)(a * b));
                if (targetType == typeof(ushort))
                    return values.Select(Convert.ToUInt16).Aggregate((ushort a, ushort b) => (ushort)(a * b));
                if (targetType == typeof(uint))
                    return values.Select(Convert.ToUInt32).Aggregate((uint a, uint b) => a * b);
                if (targetType == typeof(ulong))
                    return values.Select(Convert.ToUInt64).Aggregate((ulong a, ulong b) => a * b);
            }
            catch (Exception)
            {
                if (throwOnGeneralError) throw;
                return null;
            }

            if (throwOnUnkownType) throw new ArgumentOutOfRangeException("targetType");
            return null;
        }

        /// <summary>
        /// Integer branches truncate toward zero, so int 7 / 2 is 3 and -7 / 2 is -3. A zero
        /// divisor throws DivideByZeroException in those branches, as it does for decimal, while
        /// double and float give infinity or NaN instead. A null divisor converts to zero, so it
        /// takes the same path.
        /// </summary>
        public static object Divide(object left, object right, Type targetType,
            bool throwOnUnkownType = true, bool throwOnGeneralError = true)
        {
            try
            {
                if (targetType == typeof(double))
                    return Convert.ToDouble(left) / Convert.ToDouble(right);
                if (targetType == typeof(int))
                    return Convert.ToInt32(left) / Convert.ToInt32(right);
                if (targetType == typeof(decimal))
                    return Convert.ToDecimal(left) / Convert.ToDecimal(right);
                if (targetType == typeof(long))
                    return Convert.ToInt64(left) / Convert.ToInt64(right);
                if (targetType == typeof(float))
                    return Convert.ToSingle(left) / Convert.ToSingle(right);
                if (targetType == typeof(byte))
                    return (byte)(Convert.ToByte(left) / Convert.ToByte(right));
                // -128 / -1 is 128 as int and casts back to sbyte -128.
                if (targetType == typeof(sbyte))
                    return (sbyte)(Convert.ToSByte(left) / Convert.ToSByte(right));
                if (targetType == typeof(short))
                    return (short)(Convert.ToInt16(left) / Convert.ToInt16(right));
                if (targetType == typeof(ushort))
                    return (ushort)(Convert.ToUInt16(left) / Convert.ToUInt16(right));
                if (targetType == typeof(uint))
                    return Convert.ToUInt32(left) / Convert.ToUInt32(right);
                if (targetType == typeof(ulong))
                    return Convert.ToUInt64(left) / Convert.ToUInt64(right);
            }
            catch (Exception)
            {
                if (throwOnGeneralError) throw;
                return null;
            }

            if (throwOnUnkownType) throw new ArgumentOutOfRangeException("targetType");
            return null;
        }

        /// <summary>
        /// Divides the first value by each later value in turn: 100, 5, 2 gives 20 then 10. Integer
        /// branches truncate at every step, so 7, 2, 2 gives 3 then 1. A single value returns
        /// unchanged and an empty sequence throws InvalidOperationException.
        /// </summary>
        public static object Divide(IEnumerable<object> values, Type targetType,
            bool throwOnUnkownType = true, bool throwOnGeneralError = true)
        {
            try
            {
                if (targetType == typeof(double))
                    return values.Select(Convert.ToDouble).Aggregate((a, b) => a / b);
                if (targetType == typeof(int))
                    return values.Select(Convert.ToInt32).Aggregate((a, b) => a / b);
                if (targetType == typeof(decimal))
                    return values.Select(Convert.ToDecimal).Aggregate((a, b) => a / b);
                if (targetType == typeof(long))
                    return values.Select(Convert.ToInt64).Aggregate((a, b) => a / b);
                if (targetType == typeof(float))
                    return values.Select(Convert.ToSingle).Aggregate((float a, float b) => a / b);
                if (targetType == typeof(byte))
                    return values.Select(Convert.ToByte).Aggregate((byte a, byte b) => (byte)(a / b));
                if (targetType == typeof(sbyte))
                    return values.Select(Convert.ToSByte).Aggregate((sbyte a, sbyte b) => (sbyte)(a / b));
                if (targetType == typeof(short))
                    return values.Select(Convert.ToInt16).Aggregate((short a, short b) => (short)(a / b));
                if (targetType == typeof(ushort))
                    return values.Select(Convert.ToUInt16).Aggregate((ushort a, ushort b) => (ushort)(a / b));
                if (targetType == typeof(uint))
                    return values.Select(Convert.ToUInt32).Aggregate((uint a, uint b) => a / b);
                if (targetType == typeof(ulong))
                    return values.Select(Convert.ToUInt64).Aggregate((ulong a, ulong b) => a / b);
            }
            catch (Exception)
            {
                if (throwOnGeneralError) throw;
                return null;
            }

            if (throwOnUnkownType) throw new ArgumentOutOfRangeException("targetType");
            return null;
        }
    }
}
