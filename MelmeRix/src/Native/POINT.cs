/*
 * An x, y pair of 32-bit integers, fields laid out in order for native calls.
 */
namespace MelmeRix.Native
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    internal struct POINT
    {
        public int x;
        public int y;
    }
}
