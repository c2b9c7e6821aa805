/*
 * The protocol control header that SCardTransmit takes before the sent and received bytes: the
 * active protocol and the length of this header.
 */
namespace MelmeRix.Native
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    internal struct SCARD_IO_REQUEST
    {
        public uint dwProtocol;
        public uint cbPciLength;

        public SCARD_IO_REQUEST(uint protocol)
        {
            dwProtocol = protocol;
            cbPciLength = (uint)Marshal.SizeOf(typeof(SCARD_IO_REQUEST));
        }
    }
}
