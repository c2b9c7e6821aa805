/*
 * Attribute identifiers for SCardGetAttrib: SCARD_ATTR_VALUE(class, tag), the class in the upper
 * 16 bits.
 */
namespace MelmeRix.Native.Constants
{
    internal enum SmartCardAttribute : uint
    {
        /// <summary>SCARD_ATTR_ATR_STRING: the answer to reset of the card in the reader (SCARD_CLASS_ICC_STATE, 0x0303)</summary>
        AtrString = 0x00090303
    }
}
