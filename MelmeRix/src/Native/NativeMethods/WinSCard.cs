/*
 * The PC/SC functions of winscard.dll that the smart card classes call, declared with the Windows
 * signatures: DWORD is uint, SCARDCONTEXT and SCARDHANDLE are pointer-sized handles wrapped in
 * safe handles, strings are UTF-16 (the W entry points) and every function returns an SCARD_*
 * code. The enums carry the SCARD_* values of the parameters they stand for.
 */
namespace MelmeRix.Native.NativeMethods
{
    using System;
    using System.Runtime.InteropServices;
    using MelmeRix.Native.Constants;
    using MelmeRix.Native.Handles;
    using MelmeRix.SmartCards;

    internal static class WinSCard
    {
        private const string DllName = "winscard.dll";

        /// <summary>dwScope of SCardEstablishContext (SCARD_SCOPE_*)</summary>
        public enum Scopes : uint
        {
            User = 0
        }

        /// <summary>dwShareMode of SCardConnect and SCardReconnect (SCARD_SHARE_*)</summary>
        public enum CardShare : uint
        {
            Exclusive = 1,
            Shared = 2
        }

        /// <summary>Protocol bit masks (SCARD_PROTOCOL_*); the card protocols map onto these values one to one</summary>
        [Flags]
        public enum Protocol : uint
        {
            T0 = 0x01
        }

        /// <summary>What to do with the card on reconnect, end of transaction or disconnect (SCARD_*_CARD)</summary>
        public enum CardPosition : uint
        {
            Leave = 0
        }

        [DllImport(DllName, EntryPoint = "SCardEstablishContext")]
        public static extern SmartCardErrorCode EstablishContext(Scopes scope, IntPtr reserved1, IntPtr reserved2, out SmartCardContextSafeHandle context);

        [DllImport(DllName, EntryPoint = "SCardReleaseContext")]
        public static extern SmartCardErrorCode ReleaseContext(IntPtr context);

        /// <summary>
        /// With a null buffer, readersLength receives the number of characters the multi-string of
        /// reader names needs. Otherwise the names are written into the characters of the string
        /// passed as buffer, so it must be a string of that many characters made for the call.
        /// </summary>
        [DllImport(DllName, EntryPoint = "SCardListReadersW", CharSet = CharSet.Unicode)]
        public static extern SmartCardErrorCode ListReaders(SmartCardContextSafeHandle context, string groups, string readers, ref int readersLength);

        [DllImport(DllName, EntryPoint = "SCardGetStatusChangeW", CharSet = CharSet.Unicode)]
        public static extern SmartCardErrorCode GetStatusChange(SmartCardContextSafeHandle context, uint timeout, [In, Out] SCARD_READERSTATE[] readerStates, uint readerCount);

        [DllImport(DllName, EntryPoint = "SCardConnectW", CharSet = CharSet.Unicode)]
        public static extern SmartCardErrorCode Connect(SmartCardContextSafeHandle context, string reader, CardShare shareMode, Protocol preferredProtocols, out SmartCardSafeHandle card, out Protocol activeProtocol);

        [DllImport(DllName, EntryPoint = "SCardReconnect")]
        public static extern SmartCardErrorCode Reconnect(SmartCardSafeHandle card, CardShare shareMode, Protocol preferredProtocols, CardPosition initialization, out Protocol activeProtocol);

        [DllImport(DllName, EntryPoint = "SCardDisconnect")]
        public static extern SmartCardErrorCode Disconnect(IntPtr card, CardPosition disposition);

        [DllImport(DllName, EntryPoint = "SCardBeginTransaction")]
        public static extern SmartCardErrorCode BeginTransaction(SmartCardSafeHandle card);

        [DllImport(DllName, EntryPoint = "SCardEndTransaction")]
        public static extern SmartCardErrorCode EndTransaction(SmartCardSafeHandle card, CardPosition disposition);

        /// <summary>
        /// With attributeLength set to SCARD_AUTOALLOCATE (uint.MaxValue), attribute receives a
        /// buffer allocated by WinSCard, to be released with FreeMemory.
        /// </summary>
        [DllImport(DllName, EntryPoint = "SCardGetAttrib")]
        public static extern SmartCardErrorCode GetAttrib(SmartCardSafeHandle card, SmartCardAttribute attributeId, ref IntPtr attribute, ref uint attributeLength);

        [DllImport(DllName, EntryPoint = "SCardFreeMemory")]
        public static extern SmartCardErrorCode FreeMemory(SmartCardContextSafeHandle context, IntPtr memory);

        /// <summary>
        /// The SCARD_IO_REQUEST headers go by reference (LPCSCARD_IO_REQUEST), so callers may pass
        /// them as plain values.
        /// </summary>
        [DllImport(DllName, EntryPoint = "SCardTransmit")]
        public static extern SmartCardErrorCode Transmit(SmartCardSafeHandle card, in SCARD_IO_REQUEST sendPci, byte[] sendBuffer, int sendLength, in SCARD_IO_REQUEST receivePci, [Out] byte[] receiveBuffer, ref int receiveLength);
    }
}
