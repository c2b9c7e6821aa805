/*
 * A connection to a card (SCARDHANDLE) from SCardConnect, closed with SCardDisconnect leaving the
 * card as it is.
 */
namespace MelmeRix.Native.Handles
{
    using Microsoft.Win32.SafeHandles;
    using MelmeRix.Native.NativeMethods;
    using MelmeRix.SmartCards;

    internal sealed class SmartCardSafeHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        private SmartCardSafeHandle()
            : base(true)
        {
        }

        protected override bool ReleaseHandle()
        {
            return WinSCard.Disconnect(handle, WinSCard.CardPosition.Leave) == SmartCardErrorCode.Success;
        }
    }
}
