/*
 * Tests, sets and clears single bits in integer values, with one overload per width plus a generic
 * overload that widens any IConvertible to long and reuses the long test. No method modifies its
 * argument; the set and clear methods return a new value, and bit 0 is the least significant bit.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using MelmeRix.Validation;

namespace MelmeRix.Numeric
{
    [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "0", Justification = "We're 'ValidatingArguments' using Contracts.")]
    
    public static class BitMask
    {
        /// <summary>
        /// The byte is promoted to int before masking, so indexes 8 to 31 always read false. An int
        /// shift uses only the low five bits of its count, so index 32 tests bit 0.
        /// </summary>
        [Pure]
        public static bool IsBitSet(byte target, int index)
        {
            var mask = target & (1 << index);
            return mask != 0;
        }

        [Pure]
        public static bool IsBitSet(short target, int index)
        {
            var mask = target & (1 << index);
            return mask != 0;
        }

        [Pure]
        public static bool IsBitSet(int target, int index)
        {
            var mask = target & (1 << index);
            return mask != 0;
        }

        /// <summary>
        /// The long mask makes indexes 0 to 63 distinct; 64 wraps back to bit 0.
        /// </summary>
        [Pure]
        public static bool IsBitSet(long target, int index)
        {
            var mask = target & (1L << index);
            return mask != 0;
        }

        /// <summary>
        /// The sbyte is sign-extended to int, so for a negative value every index from 8 to 31
        /// reads as set, e.g. IsBitSet((sbyte)-1, 10) is true.
        /// </summary>
        [Pure]
        [CLSCompliant(false)]
        public static bool IsBitSet(sbyte target, int index)
        {
            var mask = target & (1 << index);
            return mask != 0;
        }

        [Pure]
        [CLSCompliant(false)]
        public static bool IsBitSet(ushort target, int index)
        {
            var mask = target & (1 << index);
            return mask != 0;
        }

        [Pure]
        [CLSCompliant(false)]
        public static bool IsBitSet(uint target, int index)
        {
            var mask = target & (1 << index);
            return mask != 0;
        }

        [Pure]
        [CLSCompliant(false)]
        public static bool IsBitSet(ulong target, int index)
        {
            var mask = target & (1UL << index);
            return mask != 0;
        }

        /// <summary>
        /// The annotation declares that a null target halts. ToInt64 under the current culture
        /// parses the text of a string, and for a ulong above long.MaxValue it throws
        /// OverflowException.
        /// </summary>
        [Pure]
        [ContractAnnotation("target:null=>halt")]
        [CLSCompliant(false)]
        public static bool IsBitSet<T>([NotNull]T target, int index)
            where T : IConvertible
        {
            ArgumentValidation.VerifyGenericNotNull(target, nameof(target));

            return IsBitSet(target.ToInt64(System.Globalization.CultureInfo.CurrentCulture), index);
        }

        /// <summary>
        /// Dispatches to SetBit or ClearBit: ChangeBit(5, 1, true) gives 7 and ChangeBit(5, 0,
        /// false) gives 4.
        /// </summary>
        [Pure]
        public static byte ChangeBit(byte target, int index, bool bitState)
        {
            return bitState ? SetBit(target, index) : ClearBit(target, index);
        }

        [Pure]
        public static byte SetBit(byte target, int index)
        {
            // The OR happens in int and is cast back, so an index of 8 or more sets nothing:
            // SetBit((byte)0, 8) returns 0.
            return (byte)(target | (1 << index));
        }

        [Pure]
        public static short SetBit(short target, int index)
        {
            return (short)(target | (1 << index));
        }

        [Pure]
        public static int SetBit(int target, int index)
        {
            return target | (1 << index);
        }

        [Pure]
        public static long SetBit(long target, int index)
        {
            return target | (1L << index);
        }

        [Pure]
        [CLSCompliant(false)]
        public static sbyte SetBit(sbyte target, int index)
        {
            return (sbyte)(target | (1 << index));
        }

        [Pure]
        [CLSCompliant(false)]
        public static ushort SetBit(ushort target, int index)
        {
            return (ushort)(target | (1 << index));
        }

        [Pure]
        [CLSCompliant(false)]
        public static uint SetBit(uint target, int index)
        {
            // Building the mask as uint keeps the OR in uint; an int mask would promote the
            // expression to long.
            return target | ((uint)1 << index);
        }

        [Pure]
        [CLSCompliant(false)]
        public static ulong SetBit(ulong target, int index)
        {
            return target | ((ulong)1 << index);
        }

        [Pure]
        public static byte ClearBit(byte target, int index)
        {
            // Inverting the int mask sets every bit but the target, so the AND clears only that
            // bit before the cast back: ClearBit(7, 1) returns 5.
            return (byte)(target & ~(1 << index));
        }
    }
}
