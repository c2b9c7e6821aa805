/*
 * Flags returned for Wm.NcCalcSize to say which part of the client area stays valid; align bits
 * can be combined with redraw bits.
 */
namespace MelmeRix.Native
{
    /// <summary>
    /// Indicates the valid area of the client area of destination window.
    /// </summary>
    // ReSharper disable InconsistentNaming
    // ReSharper disable UnusedMember.Global
    // ReSharper disable UnusedType.Global
    internal enum Wvr : int
    {
        WVR_ALIGNTOP = 0x0010,
        WVR_ALIGNRIGHT = 0x0080,
        WVR_ALIGNLEFT = 0x0020,
        WVR_ALIGNBOTTOM = 0x0040,
        WVR_HREDRAW = 0x0100,
        WVR_VREDRAW = 0x0200,
        /// <summary>
        /// Both redraw bits together: 0x0100 | 0x0200 = 0x0300.
        /// </summary>
        WVR_REDRAW = WVR_HREDRAW | WVR_VREDRAW,
        WVR_VALIDRECTS = 0x0400,
    }
    // ReSharper restore InconsistentNaming
}
