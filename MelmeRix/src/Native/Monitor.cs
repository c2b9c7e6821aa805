namespace MelmeRix.Native
{
    /// <summary>
    /// Flags for <see cref="NativeMethods.User32.MonitorFromWindow"/>
    /// </summary>
    // ReSharper disable InconsistentNaming
    // ReSharper disable UnusedMember.Global
    // ReSharper disable UnusedType.Global
    internal enum Monitor : uint
    {
        /// <summary>
        /// Returns NULL.
        /// </summary>
        DefaultToNull = 0x00000000,

        /// <summary>
        /// Returns a handle to the primary display monitor.
        /// </summary>
        DefaultToPrimary = 0x00000001,

        /// <summary>
        /// Returns a handle to the display monitor that is nearest to the window.
        /// </summary>
        DefaultToNearest = 0x00000002,
    }
    // ReSharper restore InconsistentNaming
}
