using System;

namespace MelmeRix
{
    /// <summary>
    /// Represents a range of dates, a start and an end.
    /// </summary>
    public struct DateTimeRange : IEquatable<DateTimeRange>
    {
        private readonly DateTime _Start;
        private readonly DateTime _End;

        /// <summary>
        /// Creates a DateTimeRange.
        /// </summary>
        /// <param name="start">Start of the range.</param>
        /// <param name="end">End of the range.</param>
        public DateTimeRange(DateTime start, DateTime end)
        {
            _Start = start;
            _End = end;
        }

        /// <summary>
        /// Gets the start of this range.
        /// </summary>
        public DateTime Start
        {
            get { return _Start; }
        }

        /// <summary>
        /// Gets the end of this range.  A collapsed range is possible (Start == End).
        /// </summary>
        public DateTime End
        {
            get { return _End; }
        }

        /// <summary>
        /// Whether the start of the range equals the end.
        /// </summary>
        public bool IsCollapsed
        {
            get { return _Start == _End; }
        }

        /// <summary>
        /// Represents the difference between the <see cref="End"/> and <see cref="Start"/>, as a <see cref="TimeSpan"/>.
        /// </summary>
        public TimeSpan TimeSpan
        {
            get { return _End - _Start; }
        }

        /// <summary>
        /// Check whether this range contains the given time.
        /// </summary>
        /// <param name="dt">The time to check.</param>
        /// <returns>True if <paramref name="dt"/> is greater than or equal to <see cref="Start"/>, and less than or equal to <see cref="End"/>.</returns>
        public bool Contains(DateTime dt)
        {
            return (Start <= dt) && (dt <= End);
        }

        /// <summary>
        /// Converts a DateTime Range to a TimeSpan.
        /// </summary>
        /// <param name="range">The datetime range.</param>
        public static implicit operator TimeSpan(DateTimeRange range)
        {
            return range.TimeSpan;
        }

        /// <summary>
        /// Instance method for explicit conversion to a <see cref="TimeSpan"/>.
        /// </summary>
        /// <returns></returns>
        public TimeSpan ToTimeSpan()
        {
            return TimeSpan;
        }

        /// <summary>
        /// Static method for explicit conversion to a <see cref="TimeSpan"/>.
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        public static TimeSpan ToTimeSpan(DateTimeRange range)
        {
            return range.TimeSpan;
        }

        /// <summary>
        /// Allow explicit casting of a tuple of <see cref="System.DateTime"/> to a <see cref="DateTimeRange"/>.
        /// </summary>
        /// <param name="tuple"></param>
        /// <returns></returns>
        public static explicit operator DateTimeRange(Tuple<DateTime, DateTime> tuple)
        {
            return new DateTimeRange(tuple.Item1, tuple.Item2);
        }

        /// <summary>
        /// Allow explicit casting of <see cref="DateTimeRange"/> to a tuple of <see cref="System.DateTime"/>.
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        public static explicit operator Tuple<DateTime, DateTime>(DateTimeRange range)
        {
            return new Tuple<DateTime, DateTime>(range.Start, range.End);
        }

        /// <summary>
        /// Instance method for explicit conversion to a <see cref="Tuple{DateTime,DateTime}"/>.
        /// </summary>
        /// <returns></returns>
        public Tuple<DateTime, DateTime> ToTuple()
        {
            return new Tuple<DateTime, DateTime>(Start, End);
        }

        /// <summary>
        /// Static method for explicit conversion to a <see cref="Tuple{DateTime,DateTime}"/>.
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        public static Tuple<DateTime, DateTime> ToTuple(DateTimeRange range)
        {
            return new Tuple<DateTime, DateTime>(range.Start, range.End);
        }

        /// <summary>
        /// Static method for explicit conversion from a <see cref="Tuple{DateTime,DateTime}"/> to a <see cref="DateTimeRange"/>.
        /// </summary>
        /// <param name="tuple"></param>
        /// <returns></returns>
        public static DateTimeRange FromTuple(Tuple<DateTime, DateTime> tuple)
        {
            return new DateTimeRange(tuple.Item1, tuple.Item2);
        }

        /// <summary>
        /// Performs an equality comparison on two <see cref="DateTimeRange"/> structs/instances.
        /// </summary>
        /// <param name="other">Other instance compare to.</param>
        /// <returns>Whether or not the two are equivalent.</returns>
        public bool Equals(DateTimeRange other)
        {
            // ReSharper disable PossibleNullReferenceException
            return _Start.Equals(other._Start) && _End.Equals(other._End);
            // ReSharper restore PossibleNullReferenceException
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>
        /// 	<c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            return !ReferenceEquals(null, obj) && ((obj is DateTimeRange) && Equals((DateTimeRange)obj));
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            unchecked
            {
                return (_Start.GetHashCode() * 397) ^ _End.GetHashCode();
            }
        }

        /// <summary>
        /// Performs an equality check between two <see cref="DateTimeRange"/> instances/structs.
        /// </summary>
        /// <param name="left">Left hand side of the equality operator.</param>
        /// <param name="right">Right hand side of the equality operator.</param>
        public static bool operator ==(DateTimeRange left, DateTimeRange right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Performs an inequality check between two <see cref="DateTimeRange"/> instances/structs.
        /// </summary>
        /// <param name="left">Left hand side of the inequality operator.</param>
        /// <param name="right">Right hand side of the inequality operator.</param>
        public static bool operator !=(DateTimeRange left, DateTimeRange right)
        {
            return !left.Equals(right);
        }
    }
}
