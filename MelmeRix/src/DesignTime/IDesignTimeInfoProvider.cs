/*
 * Reports, through IsInDesignMode, whether code is running in design mode.
 */
namespace MelmeRix.DesignTime
{
    public interface IDesignTimeInfoProvider
    {
        bool IsInDesignMode { get; }
    }
}
