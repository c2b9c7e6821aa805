/*
 * Flag bits for SetWindowPos, combined with | to choose what a call leaves alone or does. For
 * example, NOSIZE | NOMOVE | NOZORDER is 0x0007, which keeps size, position and z-order while
 * other bits still apply.
 */
namespace MelmeRix.Native
{
    using System;

    [Flags]
    internal enum Swp : uint
    {
        /// <summary>
        /// Retains the current size of the window (ignores the cx and cy parameters).
        /// </summary>
        NOSIZE = 0x0001u,

        /// <summary>
        /// Retains the current position of the window (ignores the x and y parameters).
        /// </summary>
        NOMOVE = 0x0002u,

        /// <summary>
        /// Retains the current ordering, (ignores the hwndInsertAfter parameter).
        /// </summary>
        NOZORDER = 0x0004u,

        /// <summary>
        /// Does not redraw occurs.
        /// </summary>
        NOREDRAW = 0x0008u,

        /// <summary>
        /// Does not activate the window. If this flag is not set, the window is activated and 
        /// moved to the top of either the topmost or non-topmost group (depending on the setting of the hwndInsertAfter parameter.
        /// </summary>
        NOACTIVATE = 0x0010u,
        
        /// <summary>
        /// FRAMECHANGED and DRAWFRAME are the same bit, 0x0020, so HasFlag on either is true when
        /// the other is set.
        /// </summary>
        FRAMECHANGED = 0x0020u,

        /// <summary>
        /// Draws the frame.
        /// </summary>
        DRAWFRAME = 0x0020u,

        SHOWWINDOW = 0x0040u,

        HIDEWINDOW = 0x0080u,

        /// <summary>
        /// No copy bits
        /// </summary>
        NOCOPYBITS = 0x0100u,
        
        /// <summary>
        /// NOOWNERZORDER and NOREPOSITION likewise share the bit 0x0200.
        /// </summary>
        NOOWNERZORDER = 0x0200u,

        NOREPOSITION = 0x0200u,
        
        /// <summary>
        /// Does not send WM_WINDOWPOSCHANGING
        /// </summary>
        NOSENDCHANGING = 0x0400u,

        /// <summary>
        /// These two are written as int literals; they convert to the uint base because they are
        /// positive constants.
        /// </summary>
        DEFERERASE = 0x2000,

        ASYNCWINDOWPOS = 0x4000,
    }
}
