/*
 * Overlays one 8-byte value with views of every integer width, so the same bits can be read as a
 * long or ulong, two ints, four shorts or eight bytes, signed or unsigned. Writing any field
 * changes the bytes it shares with every overlapping field. The indexer reads and flips single
 * bits of the whole 64-bit value. The implicit conversions write their source into the
 * matching-width slot at offset 0.
 */
using System;
using System.Runtime.InteropServices;

namespace MelmeRix.Numeric
{
    /// <summary>
    /// Explicit layout puts each field at its stated byte offset, so the fields below alias each
    /// other rather than taking separate storage; which half of Long Int0 maps to follows the
    /// platform's byte order, the low half on little-endian hardware.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct BitField
    {
        [FieldOffset(0)]
        public long Long;
        [FieldOffset(0)]
        [CLSCompliant(false)]
        public ulong ULong;

        [FieldOffset(0)]
        public int Int0;
        [FieldOffset(4)]
        public int Int1;

        [FieldOffset(0)]
        [CLSCompliant(false)]
        public uint UInt0;
        [FieldOffset(4)]
        [CLSCompliant(false)]
        public uint UInt1;

        [FieldOffset(0)]
        public short Short0;
        [FieldOffset(2)]
        public short Short1;
        [FieldOffset(4)]
        public short Short2;
        [FieldOffset(6)]
        public short Short3;

        [FieldOffset(0)]
        [CLSCompliant(false)]
        public ushort UShort0;
        [FieldOffset(2)]
        [CLSCompliant(false)]
        public ushort UShort1;
        [FieldOffset(4)]
        [CLSCompliant(false)]
        public ushort UShort2;
        [FieldOffset(6)]
        [CLSCompliant(false)]
        public ushort UShort3;

        [FieldOffset(0)]
        public byte Byte0;
        [FieldOffset(1)]
        public byte Byte1;
        [FieldOffset(2)]
        public byte Byte2;
        [FieldOffset(3)]
        public byte Byte3;
        [FieldOffset(4)]
        public byte Byte4;
        [FieldOffset(5)]
        public byte Byte5;
        [FieldOffset(6)]
        public byte Byte6;
        [FieldOffset(7)]
        public byte Byte7;

        [FieldOffset(0)]
        [CLSCompliant(false)]
        public sbyte SByte0;
        [FieldOffset(1)]
        [CLSCompliant(false)]
        public sbyte SByte1;
        [FieldOffset(2)]
        [CLSCompliant(false)]
        public sbyte SByte2;
        [FieldOffset(3)]
        [CLSCompliant(false)]
        public sbyte SByte3;
        [FieldOffset(4)]
        [CLSCompliant(false)]
        public sbyte SByte4;
        [FieldOffset(5)]
        [CLSCompliant(false)]
        public sbyte SByte5;
        [FieldOffset(6)]
        [CLSCompliant(false)]
        public sbyte SByte6;
        [FieldOffset(7)]
        [CLSCompliant(false)]
        public sbyte SByte7;

        /// <summary>
        /// Bit 0 is the least significant bit of Long. The mask uses 1L so indexes up to 63 work;
        /// C# keeps only the low six bits of a long shift count, so index 64 addresses bit 0 again.
        /// Because BitField is a value type, setting a bit on a copy leaves the original untouched.
        /// </summary>
        public bool this[int index]
        {
            get
            {
                var mask = Long & (1L << index);
                return mask != 0;
            }
            set
            {
                if (value)
                {
                    Long |= 1L << index;
                }
                else
                {
                    Long &= ~(1L << index);
                }
            }
        }


        public static implicit operator BitField(Int64 x)
        {
            return new BitField { Long = x };
        }

        [CLSCompliant(false)]
        public static implicit operator BitField(UInt64 x)
        {
            return new BitField { ULong = x };
        }

        /// <summary>
        /// Only Int0 is written and the upper four bytes stay zero, so the sign is not extended: on
        /// little-endian hardware -1 gives Long 4294967295, not -1. The narrower conversions below
        /// behave the same way.
        /// </summary>
        public static implicit operator BitField(Int32 x)
        {
            return new BitField { Int0 = x };
        }

        [CLSCompliant(false)]
        public static implicit operator BitField(UInt32 x)
        {
            return new BitField { UInt0 = x };
        }

        public static implicit operator BitField(Int16 x)
        {
            return new BitField { Short0 = x };
        }

        [CLSCompliant(false)]
        public static implicit operator BitField(UInt16 x)
        {
            return new BitField { UShort0 = x };
        }

        public static implicit operator BitField(byte x)
        {
            return new BitField { Byte0 = x };
        }

        [CLSCompliant(false)]
        public static implicit operator BitField(sbyte x)
        {
            return new BitField { SByte0 = x };
        }
    }
}
