/*
 * Holds four integer margin sizes with a fixed field order and 4-byte packing for marshaling to
 * native code, and gives them value semantics: Equals, GetHashCode and the == and != operators all
 * work field by field over the same four values in the same order.
 */
using System;
using System.Runtime.InteropServices;

namespace MelmeRix.Native
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    internal struct MARGINS : IEquatable<MARGINS>
    {
        public int leftWidth; public int rightWidth; public int topHeight; public int bottomHeight;

        /// <summary>
        /// Never assigned, so it stays the default value with all four fields zero.
        /// </summary>
        public static readonly MARGINS Empty;

        public MARGINS(int uniform)
        {
            this = new MARGINS();
            this.leftWidth = uniform;
            this.rightWidth = uniform;
            this.topHeight = uniform;
            this.bottomHeight = uniform;
        }

        public MARGINS(int leftWidth, int rightWidth, int topHeight, int bottomHeight)
        {
            this = new MARGINS();
            this.leftWidth = leftWidth;
            this.rightWidth = rightWidth;
            this.topHeight = topHeight;
            this.bottomHeight = bottomHeight;
        }

        public bool Equals(MARGINS other) =>
            this.leftWidth == other.leftWidth &&
            this.rightWidth == other.rightWidth &&
            this.topHeight == other.topHeight &&
            this.bottomHeight == other.bottomHeight;

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            return obj is MARGINS && this.Equals((MARGINS)obj);
        }

        /// <summary>
        /// Equal margins always hash alike; for example, uniform 1 gives ((1*397^1)*397^1)*397^1 =
        /// 62413560.
        /// </summary>
        public override int GetHashCode() =>
            ((this.leftWidth * 397 ^ this.rightWidth) * 397 ^ this.topHeight) * 397 ^ this.bottomHeight;

        public static bool operator ==(MARGINS left, MARGINS right) => left.Equals(right);

        public static bool operator !=(MARGINS left, MARGINS right) => !left.Equals(right);
    }
}
