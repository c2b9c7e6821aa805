using System;
using System.Linq;

namespace MelmeRix
{
    /// <summary>
    /// Provides extensions methods for TimeSpans, mostly for conversion from doubles to TimeSpans and anchoring TimeSpans on DateTimes.
    /// </summary>
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// converts <paramref name="num" /> to days
        /// </summary>
        /// <param name="num"> Number of days. </param>
        /// <returns> <see cref="TimeSpan"/> that represents <paramref name="num" /> days </returns>
        public static TimeSpan Days(this double num)
        {
            return TimeSpan.FromDays(num);
        }

        /// <summary>
        /// converts <paramref name="num" /> to days
        /// </summary>
        /// <param name="num"> Number of days. </param>
        /// <returns> <see cref="TimeSpan"/> that represents <paramref name="num" /> days </returns>
        public static TimeSpan Days(this long num)
        {
            return TimeSpan.FromDays(num);
        }

        /// <summary>
        /// converts <paramref name="num" /> to days
        /// </summary>
        /// <param name="num"> Number of days. </param>
        /// <returns> <see cref="TimeSpan"/> that represents <paramref name="num" /> days </returns>
        public static TimeSpan Days(this int num)
        {
            return TimeSpan.FromDays(num);
        }

        /// <summary>
        /// converts <paramref name="num" /> to hours
        /// </summary>
        /// <param name="num"> Number of hours. </param>
        /// <returns> <see cref="TimeSpan"/> that represents <paramref name="num" /> hours </returns>
        public static TimeSpan Hours(this double num)
        {
            return TimeSpan.FromHours(num);
        }

        /// <summary>
        /// converts <paramref name="num" /> to hours
        /// </summary>
        /// <param name="num"> Number of hours. </param>
        /// <returns> <see cref="TimeSpan"/> that represents <paramref name="num" /> hours </returns>
        public static TimeSpan Hours(this long num)
        {
            return TimeSpan.FromHours(num);
        }

        /// <summary>
        /// converts <paramref name="num" /> to hours
        /// </summary>
        /// <param name="num"> Number of hours. </param>
        /// <returns> <see cref="TimeSpan"/> that represents <paramref name="num" /> hours </returns>
        public static TimeSpan Hours(this int num)
        {
            return TimeSpan.FromHours(num);
        }

        /// <summary>
        /// converts <paramref name="num" /> to milliseconds
        /// </summary>
        /// <param name="num"> Number of milliseconds. </param>
        /// <returns> <see cref="TimeSpan"/> that represents <paramref name="num" /> milliseconds </returns>
        public static TimeSpan Milliseconds(this double num)
        {
            return TimeSpan.FromMilliseconds(num);
        }

        /// <summary>
        /// converts <paramref name="num" /> to milliseconds
        /// </summary>
        /// <param name="num"> Number of milliseconds. </param>
        /// <returns> <see cref="TimeSpan"/> that represents <paramref name="num" /> milliseconds </returns>
        public static TimeSpan Milliseconds(this long num)
        {
            return TimeSpan.FromMilliseconds(num);
        }

        /// <summary>
        /// converts <paramref name="num" /> to milliseconds
        /// </summary>
        /// <param name="num"> Number of milliseconds. </param>
        /// <returns> <see cref="TimeSpan"/> that represents <paramref name="num" /> milliseconds </returns>
        public static TimeSpan Milliseconds(this int num)
        {
            return TimeSpan.FromMilliseconds(num);
        }

        /// <summary>
        /// converts <paramref name="num" /> to minutes
        /// </summary>
        /// <param name="num"> Number of minutes. </param>
        /// <returns> <see cref="TimeSpan"/> that represents <paramref name="num" /> minutes </returns>
        public static TimeSpan Minutes(this double num)
        {
            return TimeSpan.FromMinutes(num);
        }

        /// <summary>
        /// converts <paramref name="num" /> to minutes
        /// </summary>
        /// <param name="num"> Number of minutes. </param>
        /// <returns> <see cref="TimeSpan"/> that represents <paramref name="num" /> minutes </returns>
        public static TimeSpan Minutes(this long num)
        {
            return TimeSpan.FromMinutes(num);
        }

        /// <summary>
        /// converts <paramref name="num" /> to minutes
        /// </summary>
        /// <param name="num"> Number of minutes. </param>
        /// <returns> <see cref="TimeSpan"/> that represents <paramref name="num" /> minutes </returns>
        public static TimeSpan Minutes(this int num)
        {
            return TimeSpan.FromMinutes(num);
        }

        /// <summary>
        /// converts <paramref name="num" /> to seconds
        /// </summary>
        /// <param name="num"> Number of seconds. </param>
        /// <returns> <see cref="TimeSpan"/> that represents <paramref name="num" /> seconds </returns>
        public static TimeSpan Seconds(this double num)
        {
            return TimeSpan.FromSeconds(num);
        }

        /// <summary>
        /// converts <paramref name="num" /> to seconds
        /// </summary>
        /// <param name="num"> Number of seconds. </param>
        /// <returns> <see cref="TimeSpan"/> that represents <paramref name="num" /> seconds </returns>
        public static TimeSpan Seconds(this long num)
        {
            return TimeSpan.FromSeconds(num);
        }

        /// <summary>
        /// converts <paramref name="num" /> to seconds
        /// </summary>
        /// <param name="num"> Number of seconds. </param>
        /// <returns> <see cref="TimeSpan"/> that represents <paramref name="num" /> seconds </returns>
        public static TimeSpan Seconds(this int num)
        {
            return TimeSpan.FromSeconds(num);
        }

        /// <summary>
        /// converts <paramref name="num" /> to ticks
        /// </summary>
        /// <param name="num"> Number of ticks. </param>
        /// <returns> <see cref="TimeSpan"/> that represents <paramref name="num" /> ticks </returns>
        public static TimeSpan Ticks(this long num)
        {
            return TimeSpan.FromTicks(num);
        }

        /// <summary>
        /// returns the current date time deducting <see cref="TimeSpan"/>
        /// </summary>
        /// <param name="timeSpan">Timespan to subtract. </param>
        /// <returns> <see cref="DateTime"/>Now() - TIme span </returns>
        public static DateTime Ago(this TimeSpan timeSpan)
        {
            return DateTime.Now - timeSpan;
        }

        /// <summary>
        /// returns the current date time adding <see cref="TimeSpan"/>
        /// </summary>
        /// <param name="timeSpan">Timespan to add. </param>
        /// <returns> <see cref="DateTime"/>Now() + TIme span </returns>
        public static DateTime Later(this TimeSpan timeSpan)
        {
            return DateTime.Now + timeSpan;
        }

        /// <summary>
        /// Subtracts the given <paramref name="timeSpan"/> from the <paramref name="fromDate"/> and returns a newly created <see cref="System.DateTime"/> from the result.
        /// </summary>
        /// <param name="timeSpan">The <see cref="TimeSpan"/> to subtract.</param>
        /// <param name="fromDate">The DateTime to subtract the timespan from.</param>
        public static DateTime Before(this TimeSpan timeSpan, DateTime fromDate)
        {
            return fromDate - timeSpan;
        }

        /// <summary>
        /// Adds the given <paramref name="timeSpan"/> to the <paramref name="fromDate"/> and returns a newly created <see cref="System.DateTime"/> from the result.
        /// </summary>
        /// <param name="timeSpan">The <see cref="TimeSpan"/> to add.</param>
        /// <param name="fromDate">The DateTime to add the timespan to.</param>
        public static DateTime After(this TimeSpan timeSpan, DateTime fromDate)
        {
            return fromDate + timeSpan;
        }

    }
}
