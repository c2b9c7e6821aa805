/*
 * Both less-than tests build on one closeness test whose tolerance grows with the sizes of both
 * values.
 */
using System;
using JetBrains.Annotations;

namespace MelmeRix.Numeric
{
    /// <summary>
    /// Comparisons of doubles that treat values within a few units of rounding error as equal.
    /// </summary>
    public static class DoubleExtensions
    {
        /// <summary>
        /// Ten times the double machine epsilon.
        /// </summary>
        private const double _RelativeTolerance = 2.2204460492503131e-016 * 10;

        private static bool IsCloseTo(double value, double other)
        {
            if (value == other)
                return true;

            // The added 10 keeps the tolerance from shrinking to zero near zero; for 1.0 and 1.0 +
            // 1e-15 the tolerance is (1 + 1 + 10) × 2.22e-15 ≈ 2.7e-14, so they count as close.
            var tolerance = (Math.Abs(value) + Math.Abs(other) + 10.0) * _RelativeTolerance;
            var delta = value - other;
            return -tolerance < delta && delta < tolerance;
        }

        [Pure]
        public static bool IsEffectivelyLessThan(this double value, double other)
        {
            // Less means neither greater nor close, so two values within tolerance are never less
            // than each other.
            return !IsEffectivelyGreaterThanOrCloseTo(value, other);
        }

        [Pure]
        public static bool IsEffectivelyGreaterThanOrCloseTo(this double value, double other)
        {
            return value > other || IsCloseTo(value, other);
        }

        [Pure]
        public static bool IsEffectivelyLessThanOrCloseTo(this double value, double other)
        {
            return value < other || IsCloseTo(value, other);
        }
    }
}
