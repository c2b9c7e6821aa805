/*
 * A resource manager context (SCARDCONTEXT) from SCardEstablishContext, released with
 * SCardReleaseContext.
 */
namespace MelmeRix.Native.Handles
{
    using Microsoft.Win32.SafeHandles;
    using MelmeRix.Native.NativeMethods;
    using MelmeRix.SmartCards;

    internal sealed class SmartCardContextSafeHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Private and parameterless because the interop marshaller creates the instance when
        /// EstablishContext returns the handle through its out parameter.
        /// </summary>
        private SmartCardContextSafeHandle()
            : base(true)
        {
        }

        /// <summary>
        /// Returning false when SCardReleaseContext reports an error tells the runtime the release
        /// failed.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return WinSCard.ReleaseContext(handle) == SmartCardErrorCode.Success;
        }
    }
}
