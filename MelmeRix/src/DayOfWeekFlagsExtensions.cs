/*
 * Converts in both directions between a DayOfWeekFlags set and System.DayOfWeek values: a set
 * expands lazily into its days, and a single day maps to its one-bit flag.
 */
using System;
using System.Collections.Generic;

namespace MelmeRix {
public static class DayOfWeekFlagsExtensions {
    /// <summary>
    /// Runs only when enumerated, and yields days in Sunday-to-Saturday order however the set was
    /// built; e.g. Monday|Friday (0x22) yields Monday then Friday, and None yields nothing.
    /// </summary>
    public static IEnumerable<DayOfWeek> ToDayOfWeek(this DayOfWeekFlags days) {
        if (days.HasFlag(DayOfWeekFlags.Sunday)) yield return DayOfWeek.Sunday;
        if (days.HasFlag(DayOfWeekFlags.Monday)) yield return DayOfWeek.Monday;
        if (days.HasFlag(DayOfWeekFlags.Tuesday)) yield return DayOfWeek.Tuesday;
        if (days.HasFlag(DayOfWeekFlags.Wednesday)) yield return DayOfWeek.Wednesday;
        if (days.HasFlag(DayOfWeekFlags.Thursday)) yield return DayOfWeek.Thursday;
        if (days.HasFlag(DayOfWeekFlags.Friday)) yield return DayOfWeek.Friday;
        if (days.HasFlag(DayOfWeekFlags.Saturday)) yield return DayOfWeek.Saturday;
        yield break;
    }

    public static DayOfWeekFlags ToDayOfWeekFlags(this DayOfWeek days) {
        switch (days) {
            case DayOfWeek.Sunday: return DayOfWeekFlags.Sunday;
            case DayOfWeek.Monday: return DayOfWeekFlags.Monday;
            case DayOfWeek.Tuesday: return DayOfWeekFlags.Tuesday;
            case DayOfWeek.Wednesday: return DayOfWeekFlags.Wednesday;
            case DayOfWeek.Thursday: return DayOfWeekFlags.Thursday;
            case DayOfWeek.Friday: return DayOfWeekFlags.Friday;
            case DayOfWeek.Saturday: return DayOfWeekFlags.Saturday;
            // A value outside the seven defined days, such as (DayOfWeek)7, throws instead of
            // mapping to None.
            default: throw new ArgumentOutOfRangeException("days", days, null);
        }
    }
}
}
