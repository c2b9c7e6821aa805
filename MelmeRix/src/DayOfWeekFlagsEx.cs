/*
 * Builds one DayOfWeekFlags set by OR-ing the flags of the given days.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelmeRix {
public static class DayOfWeekFlagsEx {
    public static DayOfWeekFlags Create(params DayOfWeek[] days)
    {
        return Create(days.AsEnumerable<DayOfWeek>());
    }

    public static DayOfWeekFlags Create(IEnumerable<DayOfWeek> days)
    {
        // Starting from None, no days give None, duplicates add nothing, and an undefined day
        // throws.
        return days.Aggregate(DayOfWeekFlags.None, (agg, x) => agg | x.ToDayOfWeekFlags());
    }    
}
}
