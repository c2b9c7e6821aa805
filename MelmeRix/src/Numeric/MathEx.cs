/*
 * Small numeric helpers: Min and Max over argument lists that return default(T) instead of
 * throwing when nothing is left to compare, and RoundToNearestInSet, which snaps a double or int
 * to the nearest member of a set. The array and enumerable overloads copy their input into a
 * SortedSet, which drops duplicates and orders it, then defer to the SortedSet overload. That
 * overload clamps values outside the set's range and otherwise chooses between the two members
 * bracketing the value, sending exact midpoints upward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using MelmeRix.Linq;
using MelmeRix.Validation;

namespace MelmeRix.Numeric
{
    public static class MathEx
    {
        /// <summary>
        /// The golden ratio, (1 + √5) / 2, to double precision.
        /// </summary>
        public const double Phi = 1.618033988749895;

        [Pure]
        [CanBeNull]
        public static T Min<T>(params T[] items)
            where T : IComparable<T>
        {
            // Empty input returns default(T), null for reference types and zero for numbers;
            // otherwise LINQ's Min is used, which for reference types skips null elements.
            return items.Length > 0 ? items.Min() : default(T);
        }

        [Pure]
        [CanBeNull]
        public static T Min<T>(params T?[] items)
            where T : struct, IComparable<T>
        {
            // Entries go through WhereNotNull before comparing, so for null, 3 and 1 the result is
            // 1, and input with only nulls returns default(T), e.g. 0 for int.
            var filtered = items.WhereNotNull().ToArray();
            return filtered.Length > 0 ? filtered.Min() : default(T);
        }

        [Pure]
        [CanBeNull]
        public static T Max<T>(params T[] items)
            where T : IComparable<T>
        {
            return items.Length > 0 ? items.Max() : default(T);
        }

        [Pure]
        [CanBeNull]
        public static T Max<T>(params T?[] items)
            where T : struct, IComparable<T>
        {
            var filtered = items.WhereNotNull().ToArray();
            return filtered.Length > 0 ? filtered.Max() : default(T);
        }

        [Pure]
        public static double RoundToNearestInSet(this double numberToRound, [NotNull] params double[] set)
        {
            ArgumentValidation.VerifyNotNull(set, nameof(set));

            return RoundToNearestInSet(numberToRound, new SortedSet<double>(set));
        }


        [Pure]
        public static double RoundToNearestInSet(this double numberToRound, [NotNull] IEnumerable<double> set)
        {
            ArgumentValidation.VerifyNotNull(set, nameof(set));

            return RoundToNearestInSet(numberToRound, new SortedSet<double>(set));
        }


        [Pure]
        public static double RoundToNearestInSet(this double numberToRound, [NotNull] SortedSet<double> set)
        {
            ArgumentValidation.VerifyNotNull(set, nameof(set));

            var array = set.ToList();

            // An empty set has no nearest member and is rejected; a single member is the answer
            // for every input.
            if (array.Count == 0)
            {
                throw new ArgumentException("Set must not be empty.", nameof(set));
            }

            if (array.Count == 1)
            {
                return set.First();
            }

            // Values at or below the smallest member, or at or above the largest, clamp to that
            // end; after both checks the value lies inside the range, so the scan below finds a
            // bracketing pair.
            if (numberToRound.IsEffectivelyLessThanOrCloseTo(array[0]))
            {
                return array[0];
            }

            var last = array.Last();
            if (numberToRound.IsEffectivelyGreaterThanOrCloseTo(last))
            {
                return last;
            }

            var lowerIndex = 0;
            // Stops at the first adjacent pair whose range holds the value. A value equal to an
            // interior member matches the pair where it is the upper bound: for {1, 5, 10} and 5
            // the pair is 1 and 5, the midpoint 3, the result 5.
            for (; lowerIndex < array.Count - 1; lowerIndex++)
            {
                if (numberToRound.IsEffectivelyGreaterThanOrCloseTo(array[lowerIndex]) && numberToRound.IsEffectivelyLessThanOrCloseTo(array[lowerIndex + 1]))
                {
                    break;
                }
            }


            var midPoint = (array[lowerIndex] + array[lowerIndex + 1]) / 2.0;


            // Below the midpoint rounds down; the midpoint and above round up: for {1, 5, 10}, 7
            // gives 5 and 7.5 gives 10.
            if (numberToRound.IsEffectivelyLessThan(midPoint))
            {
                return array[lowerIndex];
            }

            if (numberToRound.IsEffectivelyGreaterThanOrCloseTo(midPoint))
            {
                return array[lowerIndex + 1];
            }

            // Reached only if the helper comparisons call the value neither below nor at-or-above
            // the midpoint.
            throw new NotSupportedException("Unknown outcome.");
        }


        [Pure]
        public static int RoundToNearestInSet(this int numberToRound, [NotNull] params int[] set)
        {
            ArgumentValidation.VerifyNotNull(set, nameof(set));

            return RoundToNearestInSet(numberToRound, new SortedSet<int>(set));
        }


        [Pure]
        public static int RoundToNearestInSet(this int numberToRound, [NotNull] IEnumerable<int> set)
        {
            ArgumentValidation.VerifyNotNull(set, nameof(set));

            return RoundToNearestInSet(numberToRound, new SortedSet<int>(set));
        }


        [Pure]
        public static int RoundToNearestInSet(this int numberToRound, [NotNull] SortedSet<int> set)
        {
            ArgumentValidation.VerifyNotNull(set, nameof(set));

            var array = set.ToList();

            if (array.Count == 0)
            {
                throw new ArgumentException("Set must not be empty.", nameof(set));
            }

            if (array.Count == 1)
            {
                return set.First();
            }

            // Plain integer comparisons replace the helpers of the double version; the steps are
            // otherwise the same.
            if (numberToRound <= array[0])
            {
                return array[0];
            }

            var last = array.Last();
            if (numberToRound >= last)
            {
                return last;
            }

            var lowerIndex = 0;
            for (; lowerIndex < array.Count - 1; lowerIndex++)
            {
                if (numberToRound >= array[lowerIndex] && numberToRound <= array[lowerIndex + 1])
                {
                    break;
                }
            }

            // The midpoint is a double so an odd gap keeps its half: for {0, 3} the midpoint is
            // 1.5, so 1 rounds to 0 and 2 rounds to 3.
            var midPoint = (array[lowerIndex] + array[lowerIndex + 1]) / 2.0;


            if (numberToRound < midPoint)
            {
                return array[lowerIndex];
            }

            // This test is the complement of the one above, so for ints the throw below is not
            // reached.
            if (numberToRound >= midPoint)
            {
                return array[lowerIndex + 1];
            }

            throw new NotSupportedException("Unknown outcome.");
        }
    }
}
