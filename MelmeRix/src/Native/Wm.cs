/*
 * Message codes compared with the message argument of a window procedure. NcHitTest goes with Ht
 * results, NcCalcSize with Wvr, GetMinMaxInfo with MINMAXINFO, and WtsSessionChange with Wts
 * codes.
 */
namespace MelmeRix.Native
{
    /// <summary>
    /// Window messages for WndProc
    /// </summary>
    internal static class Wm
    {
        /// <summary>
        ///  Notifies applications that the session state has changed.
        /// </summary>
        public const int WtsSessionChange = 0x02B1;
        public const int DpiChanged = 0x02E0;
        public const int NcCalcSize = 0x0083;
        public const int NcHitTest = 0x0084;
        public const int NcPaint = 0x85;
        public const int NcActivate = 0x0086;
        public const int GetMinMaxInfo = 0x0024;
    }
}
