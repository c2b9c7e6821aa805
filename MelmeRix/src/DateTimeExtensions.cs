using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using MelmeRix.Validation;

namespace MelmeRix
{
    /// <summary>
    /// Contains extension methods for the <see cref="DateTime"/> type. 
    /// </summary>
    public static class DateTimeExtensions
    {

        #region Date Extensions

        // ReSharper disable InconsistentNaming

        /// <summary>
        /// Creates a date in the month of January.
        /// </summary>
        /// <param name="year"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public static DateTime January(this int year, int day)
        {
            ArgumentValidation.VerifyBetween(year, DateTime.MinValue.Year, DateTime.MaxValue.Year,
                nameof(year),
                $"Year must be between {DateTime.MinValue.Year} and {DateTime.MaxValue.Year}.");
            ArgumentValidation.VerifyBetween(day, 1, 31, nameof(day), "Day must be between 1 and 31.");
            return new DateTime(year, 1, day);
        }
        /// <summary>
        /// Creates a date in the month of February.
        /// </summary>
        /// <param name="year"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public static DateTime February(this int year, int day)
        {
            ArgumentValidation.VerifyBetween(year, DateTime.MinValue.Year, DateTime.MaxValue.Year,
                nameof(year),
                $"Year must be between {DateTime.MinValue.Year} and {DateTime.MaxValue.Year}.");
            ArgumentValidation.VerifyBetween(day, 1, 29, nameof(day), "Day must be between 1 and 29.");
            return new DateTime(year, 2, day);
        }
        /// <summary>
        /// Creates a date in the month of March.
        /// </summary>
        /// <param name="year"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public static DateTime March(this int year, int day)
        {
            ArgumentValidation.VerifyBetween(year, DateTime.MinValue.Year, DateTime.MaxValue.Year,
                nameof(year),
                $"Year must be between {DateTime.MinValue.Year} and {DateTime.MaxValue.Year}.");
            ArgumentValidation.VerifyBetween(day, 1, 31, nameof(day), "Day must be between 1 and 31.");
            return new DateTime(year, 3, day);
        }
        /// <summary>
        /// Creates a date in the month of April.
        /// </summary>
        /// <param name="year"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public static DateTime April(this int year, int day)
        {
            ArgumentValidation.VerifyBetween(year, DateTime.MinValue.Year, DateTime.MaxValue.Year,
                nameof(year),
                $"Year must be between {DateTime.MinValue.Year} and {DateTime.MaxValue.Year}.");
            ArgumentValidation.VerifyBetween(day, 1, 30, nameof(day), "Day must be between 1 and 30.");
            return new DateTime(year, 4, day);
        }
        /// <summary>
        /// Creates a date in the month of May.
        /// </summary>
        /// <param name="year"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public static DateTime May(this int year, int day)
        {
            ArgumentValidation.VerifyBetween(year, DateTime.MinValue.Year, DateTime.MaxValue.Year,
                nameof(year),
                $"Year must be between {DateTime.MinValue.Year} and {DateTime.MaxValue.Year}.");
            ArgumentValidation.VerifyBetween(day, 1, 31, nameof(day), "Day must be between 1 and 31.");
            return new DateTime(year, 5, day);
        }
        /// <summary>
        /// Creates a date in the month of June.
        /// </summary>
        /// <param name="year"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public static DateTime June(this int year, int day)
        {
            ArgumentValidation.VerifyBetween(year, DateTime.MinValue.Year, DateTime.MaxValue.Year,
                nameof(year),
                $"Year must be between {DateTime.MinValue.Year} and {DateTime.MaxValue.Year}.");
            ArgumentValidation.VerifyBetween(day, 1, 30, nameof(day), "Day must be between 1 and 30.");
            return new DateTime(year, 6, day);
        }
        /// <summary>
        /// Creates a date in the month of July.
        /// </summary>
        /// <param name="year"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public static DateTime July(this int year, int day)
        {
            ArgumentValidation.VerifyBetween(year, DateTime.MinValue.Year, DateTime.MaxValue.Year,
                nameof(year),
                $"Year must be between {DateTime.MinValue.Year} and {DateTime.MaxValue.Year}.");
            ArgumentValidation.VerifyBetween(day, 1, 31, nameof(day), "Day must be between 1 and 31.");
            return new DateTime(year, 7, day);
        }
        /// <summary>
        /// Creates a date in the month of August.
        /// </summary>
        /// <param name="year"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public static DateTime August(this int year, int day)
        {
            ArgumentValidation.VerifyBetween(year, DateTime.MinValue.Year, DateTime.MaxValue.Year,
                nameof(year),
                $"Year must be between {DateTime.MinValue.Year} and {DateTime.MaxValue.Year}.");
            ArgumentValidation.VerifyBetween(day, 1, 31, nameof(day), "Day must be between 1 and 31.");
            return new DateTime(year, 8, day);
        }
        /// <summary>
        /// Creates a date in the month of September.
        /// </summary>
        /// <param name="year"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public static DateTime September(this int year, int day)
        {
            ArgumentValidation.VerifyBetween(year, DateTime.MinValue.Year, DateTime.MaxValue.Year,
                nameof(year),
                $"Year must be between {DateTime.MinValue.Year} and {DateTime.MaxValue.Year}.");
            ArgumentValidation.VerifyBetween(day, 1, 30, nameof(day), "Day must be between 1 and 30.");
            return new DateTime(year, 9, day);
        }
        /// <summary>
        /// Creates a date in the month of October.
        /// </summary>
        /// <param name="year"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public static DateTime October(this int year, int day)
        {
            ArgumentValidation.VerifyBetween(year, DateTime.MinValue.Year, DateTime.MaxValue.Year,
                nameof(year),
                $"Year must be between {DateTime.MinValue.Year} and {DateTime.MaxValue.Year}.");
            ArgumentValidation.VerifyBetween(day, 1, 31, nameof(day), "Day must be between 1 and 31.");
            return new DateTime(year, 10, day);
        }
        /// <summary>
        /// Creates a date in the month of November.
        /// </summary>
        /// <param name="year"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public static DateTime November(this int year, int day)
        {
            ArgumentValidation.VerifyBetween(year, DateTime.MinValue.Year, DateTime.MaxValue.Year,
                nameof(year),
                $"Year must be between {DateTime.MinValue.Year} and {DateTime.MaxValue.Year}.");
            ArgumentValidation.VerifyBetween(day, 1, 30, nameof(day), "Day must be between 1 and 30.");
            return new DateTime(year, 11, day);
        }
        /// <summary>
        /// Creates a date in the month of December.
        /// </summary>
        /// <param name="year"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        public static DateTime December(this int year, int day)
        {
            ArgumentValidation.VerifyBetween(year, DateTime.MinValue.Year, DateTime.MaxValue.Year,
                nameof(year),
                $"Year must be between {DateTime.MinValue.Year} and {DateTime.MaxValue.Year}.");
            ArgumentValidation.VerifyBetween(day, 1, 31, nameof(day), "Day must be between 1 and 31.");
            return new DateTime(year, 12, day);
        }

        /// <summary>
        /// Gets the age of the person with this date as their birthday.
        /// </summary>
        /// <param name="birthDate">Date of birth.</param>
        /// <returns>Number of whole years between <paramref name="birthDate"/> and <see cref="DateTime.Today"/>. (Ex, 3/7/1990 => 24).</returns>
        [ExcludeFromCodeCoverage]
        public static int GetAge(this DateTime birthDate)
        {
            return GetAge(birthDate, DateTime.Today);
        }

        /// <summary>
        /// Gets the age of the person with this date as their birthday.
        /// </summary>
        /// <param name="birthDate">Date of birth.</param>
        /// <param name="onDate">The date to compare <paramref name="birthDate"/> to.</param>
        /// <returns>Number of whole years between <paramref name="birthDate"/> and <paramref name="onDate"/>. (Ex, 3/7/1990 => 24).</returns>
        public static int GetAge(this DateTime birthDate, DateTime onDate)
        {
            if (birthDate > onDate)
            {
                throw new ArgumentException("Birthday must be less than or equal to the specified date.", nameof(birthDate));
            }
            var age = onDate.Year - birthDate.Year;
            return age > 0
                ? age - Convert.ToInt32(onDate.Date < birthDate.Date.AddYears(age))
                : 0;
        }

        /// <summary>
        /// Moves or sets this value to the beginning of the month.
        /// </summary>
        /// <param name="dt">Value to move or set.</param>
        /// <returns>A new DateTime set to midnight on the first day of the month.</returns>
        public static DateTime MoveToStartOfMonth(this DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, 1);
        }

        /// <summary>
        /// Moves or sets this value to the beginning of the month.
        /// </summary>
        /// <param name="dt">Value to move or set.</param>
        /// <param name="calendar"><see cref="Calendar"/> to use for resolution. e.g., <code><![CDATA[DateTime.Now.MoveToStartOfMonth(new HebrewCalendar());]]></code></param>
        /// <returns>A new DateTime set to midnight on the first day of the month.</returns>
        public static DateTime MoveToStartOfMonth(this DateTime dt, Calendar calendar)
        {
            calendar.VerifyNotNull(nameof(calendar));
            return calendar.ToDateTime(calendar.GetYear(dt), calendar.GetMonth(dt), 1, 0, 0, 0, 0);
        }

        /// <summary>
        /// Moves or sets this value to the end of the month.
        /// </summary>
        /// <param name="dt">Value to move or set.</param>
        /// <returns>A new DateTime set to the last millisecond of the last day of the month.</returns>
        public static DateTime MoveToEndOfMonth(this DateTime dt)
        {
            var result = dt.Date;
            result = result.AddDays(-dt.Day + 1);
            result = result.AddMonths(1);
            result = result.AddMilliseconds(-1);

            return result;
        }

        /// <summary>
        /// Moves or sets this value to the end of the month.
        /// </summary>
        /// <param name="dt">Value to move or set.</param>
        /// <param name="calendar"><see cref="Calendar"/> to use for resolution. e.g., <code><![CDATA[DateTime.Now.MoveToEndOfMonth(new HebrewCalendar());]]></code></param>
        /// <returns>A new DateTime set to the last millisecond of the last day of the month.</returns>
        public static DateTime MoveToEndOfMonth(this DateTime dt, Calendar calendar)
        {
            calendar.VerifyNotNull(nameof(calendar));
            return calendar.AddMilliseconds(calendar.AddMonths(
                calendar.ToDateTime(calendar.GetYear(dt), calendar.GetMonth(dt), 1, 0, 0, 0, 0), 1), -1);
        }

        /// <summary>
        /// Moves or sets this value to the specified day of week.
        /// </summary>
        /// <param name="dt">Value to move or set.</param>
        /// <param name="dayOfWeek">Day of the week.</param>
        /// <param name="timeDirection">Whether we should look back or ahead for the day of week. e.g., if you're starting on a Wednesday and you want to get to Monday, do you expect Monday to be in past or future?</param>
        /// <returns>A new DatTime set to the given day of the week, but with the same time as the passed in value.</returns>
        public static DateTime MoveToDayOfWeek(this DateTime dt, DayOfWeek dayOfWeek, TimeDirection timeDirection = TimeDirection.Future)
        {
            ArgumentValidation.VerifyValidEnumValue(dayOfWeek, nameof(dayOfWeek));
            ArgumentValidation.VerifyValidEnumValue(timeDirection, nameof(timeDirection));

            var diff = dayOfWeek - dt.DayOfWeek;

            if (diff == 0)
            {
                return dt;
            }

            //If we need to move forward, but due to TimeDirection have to move backward, loop around..
            if (diff > 0 && timeDirection == TimeDirection.Past)
            {
                diff -= 7;
            }

            //If we need to move backward, but due to TimeDirection have to move forward, loop around..
            if (diff < 0 && timeDirection == TimeDirection.Future)
            {
                diff += 7;
            }

            return dt.AddDays(diff);
        }

        /// <summary>
        /// Moves or sets this value to the beginning of the day.
        /// </summary>
        /// <param name="dt">Value to move or set.</param>
        /// <returns>A new DateTime set to the first time of the day.</returns>
        public static DateTime MoveToStartOfDay(this DateTime dt)
        {
            return dt.Date;
        }

        /// <summary>
        /// Moves or sets this value to the beginning of the day.
        /// </summary>
        /// <param name="dt">Value to move or set.</param>
        /// <param name="calendar"><see cref="Calendar"/> to use for resolution. e.g., <code><![CDATA[DateTime.Now.MoveToStartOfDay(new HebrewCalendar());]]></code></param>
        /// <returns>A new DateTime set to the first time of the day.</returns>
        public static DateTime MoveToStartOfDay(this DateTime dt, Calendar calendar)
        {
            calendar.VerifyNotNull(nameof(calendar));
            return calendar.ToDateTime(calendar.GetYear(dt), calendar.GetMonth(dt), calendar.GetDayOfMonth(dt), 0, 0, 0, 0);
        }

        /// <summary>
        /// Moves or sets this value to the end of the day.
        /// </summary>
        /// <param name="dt">Value to move or set.</param>
        /// <returns>A new DateTime set to the last time of the day.</returns>
        public static DateTime MoveToEndOfDay(this DateTime dt)
        {
            var result = dt.Date;
            result = result.AddDays(1);
            result = result.AddMilliseconds(-1);

            return result;
        }

        /// <summary>
        /// Moves or sets this value to the end of the day.
        /// </summary>
        /// <param name="dt">Value to move or set.</param>
        /// <param name="calendar"><see cref="Calendar"/> to use for resolution. e.g., <code><![CDATA[DateTime.Now.MoveToEndOfDay(new HebrewCalendar());]]></code></param>
        /// <returns>A new DateTime set to the last time of the day.</returns>
        public static DateTime MoveToEndOfDay(this DateTime dt, Calendar calendar)
        {
            calendar.VerifyNotNull(nameof(calendar));
            return calendar.AddMilliseconds(calendar.AddDays(
                calendar.ToDateTime(calendar.GetYear(dt), calendar.GetMonth(dt), calendar.GetDayOfMonth(dt), 0, 0, 0, 0), 1), -1);
        }

        /// <summary>
        /// Check if this DateTime is resolved to the same month and year as the target DateTime.
        /// </summary>
        /// <param name="source">The source DateTime.</param>
        /// <param name="target">The target DateTime.</param>
        /// <returns>Whether this DateTime falls within the same month as the target DateTime.</returns>
        public static bool IsWithinSameMonthAs(this DateTime source, DateTime target)
        {
            return source.Year == target.Year && source.Month == target.Month;
        }

        /// <summary>
        /// Check if this DateTime is resolved to the current month and year.
        /// </summary>
        /// <param name="source">The source DateTime.</param>
        /// <returns>Whether this DateTime falls within the current month.</returns>
        public static bool IsWithinCurrentMonth(this DateTime source)
        {
            return IsWithinSameMonthAs(source, DateTime.Today);
        }

        /// <summary>
        /// Check if this DateTime is resolved to the same year as the target DateTime.
        /// </summary>
        /// <param name="source">The source DateTime.</param>
        /// <param name="target">The target DateTime.</param>
        /// <returns>Whether this DateTime falls within the same year as the target DateTime.</returns>
        public static bool IsWithinSameYearAs(this DateTime source, DateTime target)
        {
            return source.Year == target.Year;
        }

        /// <summary>
        /// Check if this DateTime is resolved to the current year.
        /// </summary>
        /// <param name="source">The source DateTime.</param>
        /// <returns>Whether this DateTime falls within the current year.</returns>
        public static bool IsWithinCurrentYear(this DateTime source)
        {
            return IsWithinSameYearAs(source, DateTime.Today);
        }

        /// <summary>
        /// Create a range from the start <see cref="DateTime"/> to the end <see cref="DateTime"/>.  Can be converted from <see cref="DateTimeRange"/> to <see cref="TimeSpan"/> implicitly or via
        /// <seealso cref="MelmeRix.DateTimeRange.ToTimeSpan"/>.
        /// </summary>
        /// <param name="start">The starting <see cref="DateTime"/>.</param>
        /// <param name="end">The ending <see cref="DateTime"/>.</param>
        /// <returns>An instance of <see cref="MelmeRix.DateTimeRange"/>.</returns>
        public static DateTimeRange Until(this DateTime start, DateTime end)
        {
            return new DateTimeRange(start, end);
        }

        /// <summary>
        /// Do an approximate modified iso round-trip format (between seconds and days) of the datetime, relative to right now.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="relativeTo">The <see cref="DateTime"/> to compare <paramref name="target"/> against.  If omitted or null <see cref="DateTime.Now"/> is used.</param>
        /// <param name="options"><see cref="DateTimeFriendlyStringOptions"/> on how strings should be rendered.</param>
        /// <param name="secondsFormat"></param>
        /// <param name="oneSecondFormat"></param>
        /// <param name="zeroSecondsFormat"></param>
        /// <param name="minutesFormat"></param>
        /// <param name="oneMinuteFormat"></param>
        /// <param name="hoursFormat"></param>
        /// <param name="oneHourFormat"></param>
        /// <param name="todayFormat"></param>
        /// <param name="yesterdayFormat"></param>
        /// <param name="defaultFormat"></param>
        /// <returns>Seconds/Minutes/Hours ago if far enough removed from the current time, otherwise formatted for the current culture.</returns>
        public static string ToFriendlyStringLegacy(this DateTime target, DateTime? relativeTo = null,
            DateTimeFriendlyStringOptions options = DateTimeFriendlyStringOptions.Default,
            string secondsFormat = "{0} seconds ago",
            string oneSecondFormat = "1 second ago",
            string zeroSecondsFormat = "Just now",
            string minutesFormat = "About {0} minutes ago",
            string oneMinuteFormat = "About 1 minute ago",
            string hoursFormat = "About {0} hours ago",
            string oneHourFormat = "About 1 hour ago",
            string todayFormat = "Today at {0:HH:mm}",
            string yesterdayFormat = "Yesterday at {0:HH:mm}",
            string defaultFormat = "dddd, dd MMMM, yyyy HH:mm")
        {
            var now = relativeTo ?? DateTime.Now;
            TimeSpan dtDifference = now - target;

            if ((dtDifference.TotalMinutes < 1) && options.HasFlag(DateTimeFriendlyStringOptions.WriteSecondsIfDifferenceLessThan1Minute))
            {
                if (dtDifference.Seconds == 0)
                {
                    return string.Format(zeroSecondsFormat, dtDifference.Seconds);
                }
                if (dtDifference.Seconds == 1)
                {
                    return string.Format(oneSecondFormat, dtDifference.Seconds);
                }

                return string.Format(secondsFormat, dtDifference.Seconds);
            }

            if ((dtDifference.TotalHours < 1) && options.HasFlag(DateTimeFriendlyStringOptions.WriteMinutesIfDifferenceLessThan1Hour))
            {
                if (1 == dtDifference.Minutes)
                {
                    return string.Format(oneMinuteFormat, dtDifference.Minutes);
                }

                return string.Format(minutesFormat, dtDifference.Minutes);
            }

            if ((dtDifference.TotalHours < 12) && options.HasFlag(DateTimeFriendlyStringOptions.WriteHoursIfDifferenceLessThan12Hours))
            {
                if (1 == dtDifference.Hours)
                {
                    return string.Format(oneHourFormat, dtDifference.Hours);
                }

                return string.Format(hoursFormat, dtDifference.Hours);
            }
            if (target.Date == now.Date)
            {
                return string.Format(todayFormat, target);
            }
            if (target.Date == now.Date.AddDays(-1))
            {
                return string.Format(yesterdayFormat, target);
            }

            return target.ToString(defaultFormat);
        }

        #endregion //Date Extensions
    }
}
