/*
 * SCARD_READERSTATEW as Windows lays it out: the reader name pointer, a user pointer, the state the
 * caller last saw, the state SCardGetStatusChange reports (the SCARD_STATE_* bits, with a count of
 * card events in the upper 16 bits) and the card's ATR.
 */
namespace MelmeRix.Native
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    internal struct SCARD_READERSTATE
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string szReader;
        public IntPtr pvUserData;
        public uint dwCurrentState;
        public uint dwEventState;
        public uint cbAtr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
        public byte[] rgbAtr;
    }
}
