/*
 * Indexes passed to GetSystemMetrics, listed roughly by name rather than by value. The Cx and Cy
 * pairs give horizontal and vertical sizes; the rest are counts or flags. Several names share one
 * value, so converting a number back to Sm for display may show either name.
 */
namespace MelmeRix.Native
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Flags for <see cref="NativeMethods.User32.GetSystemMetrics"/>
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    internal enum Sm
    {
        /// <summary>
        /// Values are not in numeric order, so add new members by name and check that the number is
        /// not already taken.
        /// </summary>
        Arrange = 56,
        Cleanboot = 67,
        CMonitors = 80,
        CMouseButtons = 43,
        CxBorder = 5,
        CxCursor = 13,
        CxDlgFrame = 7,
        CxDoubleClk = 36,
        CxDrag = 68,
        CxEdge = 45,
        /// <summary>
        /// CxFixedFrame repeats CxDlgFrame's 7, and CyFixedFrame likewise repeats CyDlgFrame's 8.
        /// </summary>
        CxFixedFrame = 7,
        CxFocusBorder = 83,
        /// <summary>
        /// CxFrame and CxSizeFrame are both 32, just as CyFrame and CySizeFrame are both 33.
        /// </summary>
        CxFrame = 32,
        CxFullScreen = 16,
        CxHScroll = 21,
        CxHThumb = 10,
        CxIcon = 11,
        CxIconSpacing = 38,
        CxMaximized = 61,
        CxMaxTrack = 59,
        CxMenuCheck = 71,
        CxMenuSize = 54,
        CxMin = 28,
        CxMinimized = 57,
        CxMinSpacing = 47,
        CxMinTrack = 34,
        CxPaddedBorder = 92,
        CxScreen = 0,
        Cxsize = 30,
        CxSizeFrame = 32,
        CxSmIcon = 49,
        CxSmSize = 52,
        CxVirtualScreen = 78,
        CxVScroll = 2,
        CyBorder = 6,
        CyCaption = 4,
        CyCursor = 14,
        CyDlgFrame = 8,
        CyDoubleClk = 37,
        CyDrag = 69,
        CyEdge = 46,
        CyFixedFrame = 8,
        CyFocusBorder = 84,
        CyFrame = 33,
        CyFullScreen = 17,
        CyHScroll = 3,
        CyIcon = 12,
        CyIconSpacing = 39,
        CyKanjiWindow = 18,
        CyMaximized = 62,
        CyMaxTrack = 60,
        CyMenu = 15,
        CyMenuCheck = 72,
        CyMenuSize = 55,
        CyMin = 29,
        CyMinimized = 58,
        CyMinSpacing = 48,
        CyMinTrack = 35,
        Cyscreen = 1,
        CySize = 31,
        CySizeFrame = 33,
        CySmCaption = 51,
        CySmIcon = 50,
        CySmSize = 53,
        CyVirtualScreen = 79,
        CyVScroll = 20,
        CyVThumb = 9,
        DbcsEnabled = 42,
        Debug = 22,
        Digitizer = 94,
        ImmEnabled = 82,
        MaximumTouches = 95,
        MediaCenter = 87,
        MenuDropAlignment = 40,
        MideastEnabled = 74,
        MousePresent = 19,
        MouseHorizontalWheelPresent = 91,
        MouseWheelPresent = 75,
        Network = 63,
        Penwindows = 41,
        /// <summary>
        /// RemoteControl, RemoteSession and ShuttingDown lie at 0x1000 and above, far past the
        /// other indexes, so code that walks a small contiguous range of values never reaches them.
        /// </summary>
        RemoteControl = 0x2001,
        RemoteSession = 0x1000,
        SameDisplayFormat = 81,
        Secure = 44,
        ServerR2 = 89,
        ShowSounds = 70,
        ShuttingDown = 0x2000,
        SlowMachine = 73,
        Starter = 88,
        SwapButton = 23,
        TabletPc = 86,
        XVirtualScreen = 76,
        YVirtualScreen = 77,
    }
}
