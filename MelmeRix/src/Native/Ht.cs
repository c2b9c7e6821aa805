/*
 * Values a window procedure returns for Wm.NcHitTest to tell the system which part of the window
 * lies under the cursor, such as caption, button, border or resize edge. The resize codes run from
 * LeftResize at 10 to BottomRightResize at 17.
 */
namespace MelmeRix.Native
{
    /// <summary>
    /// Mouse position codes for <see cref="Wm.NcHitTest"/>
    /// </summary>
    // ReSharper disable InconsistentNaming
    // ReSharper disable UnusedMember.Global
    // ReSharper disable UnusedType.Global
    internal enum Ht : int
    {
        /// <summary>
        /// The int base allows these two negative codes; every other code is zero or positive.
        /// </summary>
        ErrorAndBeep = -2,
        Transparent = -1,
        Nowhere = 0,
        Client = 1,
        Caption = 2,
        SysMenu = 3,
        ResizeBox = 4,
        Menu = 5,
        HorizontalScrollBar = 6,
        VerticalScrollBar = 7,
        MinimizeButton = 8,
        MaximizeButton = 9,
        LeftResize = 10,
        RightResize = 11,
        TopResize = 12,
        TopLeftResize = 13,
        TopRightResize = 14,
        BottomResize = 15,
        BottomLeftResize = 16,
        BottomRightResize = 17,
        Border = 18,
        CloseButton = 20,
        HelpButton = 21,
    }
    // ReSharper restore InconsistentNaming
}
