using System;

namespace MelmeRix
{
    /// <summary>
    /// Which "... ago" forms a friendly date string may use; the others fall back to today, yesterday or the full date.
    /// </summary>
    [Flags]
    public enum DateTimeFriendlyStringOptions
    {
        None = 0,
        WriteSecondsIfDifferenceLessThan1Minute = 1 << 0,
        WriteMinutesIfDifferenceLessThan1Hour = 1 << 1,
        WriteHoursIfDifferenceLessThan12Hours = 1 << 2,

        Default = WriteSecondsIfDifferenceLessThan1Minute | WriteMinutesIfDifferenceLessThan1Hour | WriteHoursIfDifferenceLessThan12Hours
    }
}
