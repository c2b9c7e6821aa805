/*
 * DPI kinds for monitor queries; Default aliases EffectiveDpi, both 0.
 */
namespace MelmeRix.Native
{
    internal enum MonitorDpiType
    {
        EffectiveDpi = 0,
        AngularDpi = 1,
        RawDpi = 2,

        Default = EffectiveDpi,
    }
}
