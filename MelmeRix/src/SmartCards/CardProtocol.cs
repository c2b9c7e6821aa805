/*
 * Flag enum of card protocols. The uint base is needed because Default sets the top bit,
 * 0x80000000, and that base is why the enum is marked CLSCompliant(false).
 */
namespace MelmeRix.SmartCards
{
    using System;

    [Flags]
    [CLSCompliant(false)]
    public enum CardProtocol : uint
    {
        Default = 0x80000000,

        /// <summary>
        /// Zero means no protocol bits, so HasFlag(ForDirectMode) is true for every value.
        /// </summary>
        ForDirectMode = 0,

        // ReSharper disable InconsistentNaming
        T0 = 0x01,
        T1 = 0x02,
        Tx = T0 | T1,
        Raw = 0x00010000,
        // ReSharper restore InconsistentNaming
    }
}
