/*
 * Checks the date helper extensions against a fixed reference moment at 10:00 on a Sunday, so
 * friendly strings, ages and day-of-week moves never depend on the real clock. The friendly-string
 * helpers take that moment as their "now".
 */
using System;
using System.Globalization;
using System.Linq;
using Xunit;

namespace MelmeRix.Tests
{
	public class DateTests
	{
		private static readonly DateTime Now = new DateTime(2024, 3, 10, 10, 0, 0);

		[Fact]
		public void FriendlyStringsRelativeToAFixedTime()
		{
			// Recent moments read as elapsed time: under a minute they are given in seconds, then
			// in rounded "About" wording for a minute or an hour.
			Assert.Equal("30 seconds ago", Now.AddSeconds(-30).ToFriendlyStringLegacy(Now));
			Assert.Equal("About 1 minute ago", Now.AddSeconds(-60).ToFriendlyStringLegacy(Now));
			Assert.Equal("About 1 hour ago", Now.AddHours(-1).ToFriendlyStringLegacy(Now));
			// With DateTimeFriendlyStringOptions.None the relative wording is dropped and the
			// clock time is shown with seconds cut off, so 09:59:30 gives 09:59.
			Assert.Equal("Today at 09:59", Now.AddSeconds(-30).ToFriendlyStringLegacy(Now, DateTimeFriendlyStringOptions.None));
			Assert.Equal("Yesterday at 21:00", new DateTime(2024, 3, 9, 21, 0, 0).ToFriendlyStringLegacy(Now));
			// A moment two days back gets the full weekday date; only its start is checked.
			Assert.StartsWith("Friday, 08 March, 2024", new DateTime(2024, 3, 8, 23, 0, 0).ToFriendlyStringLegacy(Now));
		}

		[Fact]
		public void MovesAgesRangesDaysAndSpans()
		{
			// The day-of-month builders validate the day: 29 exists in a leap-year February, while
			// 31 never exists in April.
			Assert.Equal(new DateTime(2024, 2, 29), 2024.February(29));
			Assert.Throws<ArgumentOutOfRangeException>(() => 2024.April(31));
			// Age counts whole years. A birthday falling on the reference day gives 24; one day
			// later gives 23, since that birthday has not yet come. A birth date after the
			// reference throws.
			Assert.Equal(24, new DateTime(2000, 3, 10).GetAge(Now));
			Assert.Equal(23, new DateTime(2000, 3, 11).GetAge(Now));
			Assert.Throws<ArgumentException>(() => Now.AddDays(1).GetAge(Now));

			// The end of a month is its last millisecond, with or without an explicit calendar.
			Assert.Equal(new DateTime(2024, 3, 31, 23, 59, 59, 999), Now.MoveToEndOfMonth());
			Assert.Equal(new DateTime(2024, 3, 31, 23, 59, 59, 999), Now.MoveToEndOfMonth(new GregorianCalendar()));
			// Three days on is a Wednesday, and the next Monday is five days after it. Looking
			// into the past from the Sunday gives the Monday six days back. The time of day is
			// kept in both cases.
			Assert.Equal(new DateTime(2024, 3, 18, 10, 0, 0), Now.AddDays(3).MoveToDayOfWeek(DayOfWeek.Monday));
			Assert.Equal(new DateTime(2024, 3, 4, 10, 0, 0), Now.MoveToDayOfWeek(DayOfWeek.Monday, TimeDirection.Past));

			var range = Now.Until(Now.AddHours(2));
			Assert.True(range.Contains(Now.AddHours(1)));
			Assert.False(range.Contains(Now.AddHours(3)));
			Assert.Equal(TimeSpan.FromHours(2), (TimeSpan)range);
			Assert.Equal(range, Tuple.Create(Now, Now.AddHours(2)).ToDateTimeRange());

			// Flags come back in week order, Monday before Friday, whatever order they were given;
			// 7 is not a DayOfWeek value and throws.
			Assert.Equal(new[] { DayOfWeek.Monday, DayOfWeek.Friday }, DayOfWeekFlagsEx.Create(DayOfWeek.Friday, DayOfWeek.Monday).ToDayOfWeek().ToArray());
			Assert.Throws<ArgumentOutOfRangeException>(() => ((DayOfWeek)7).ToDayOfWeekFlags());
			// 2.5 hours is 150 minutes.
			Assert.Equal(TimeSpan.FromMinutes(150), 2.5.Hours());
			Assert.Equal(TimeSpan.FromDays(3), 3.Days());
		}
	}
}
