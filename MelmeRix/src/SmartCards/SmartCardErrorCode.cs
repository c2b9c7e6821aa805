/*
 * The SCARD_* return codes of WinSCard that the smart card classes tell apart. The descriptions
 * become the messages of SmartCardException.
 */
namespace MelmeRix.SmartCards
{
    using System.ComponentModel;

    /// <summary>
    /// The enum is backed by uint because these codes, such as 0x80100008, are larger than
    /// int.MaxValue.
    /// </summary>
    public enum SmartCardErrorCode : uint
    {
        /// <summary>
        /// In Card.TransmitRaw's switch, this is the only code accepted as-is.
        /// </summary>
        [Description("No error was encountered.")]
        Success = 0x00000000,

        /// <summary>
        /// Card.TransmitRaw does not throw on this code. Instead it retries once with a buffer
        /// sized by the length WinSCard reports.
        /// </summary>
        [Description("The data buffer to receive returned data is too small for the returned data.")]
        InsufficientBuffer = 0x80100008,

        [Description("The user-specified timeout value has expired.")]
        Timeout = 0x8010000A,

        [Description("The Smart Card Resource Manager is not running.")]
        NoService = 0x8010001D,

        [Description("The Smart Card Resource Manager has shut down.")]
        ServiceStopped = 0x8010001E,

        [Description("Cannot find a smart card reader.")]
        NoReadersAvailable = 0x8010002E,

        [Description("The smart card has been reset, so any shared state information is invalid.")]
        ResetCard = 0x80100068,

        [Description("The smart card has been removed, so that further communication is not possible.")]
        RemovedCard = 0x80100069
    }
}
