using System;
using MelmeRix.Validation;

namespace MelmeRix
{
    /// <summary>
    /// Explicitly puts additional convenience methods on the <see cref="Tuple{DateTime,DateTime}"/> class to convert between tuples synonymous with date ranges
    /// and the <see cref="DateTimeRange"/> struct.
    /// </summary>
    public static class DateTimeRangeExtensions
    {
        /// <summary>
        /// Converts a Tuple{DateTime,DateTime} to a DateTimeRange.
        /// </summary>
        /// <param name="tuple"></param>
        public static DateTimeRange ToDateTimeRange(this Tuple<DateTime, DateTime> tuple)
        {
            tuple.VerifyNotNull(nameof(tuple));
            return (DateTimeRange)tuple;
        }
    }
}
