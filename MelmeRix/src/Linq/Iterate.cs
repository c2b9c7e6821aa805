/*
 * Generates arithmetic sequences of int, long, decimal, double and float values, one overload per
 * type with identical logic. Each begins at start, or at start + step when the start is exclusive,
 * adds step after every value and continues while the value is below end, or at most end when end
 * is inclusive. Values are produced lazily as the result is enumerated.
 */
namespace MelmeRix.Linq
{
    using System.Collections.Generic;

    public static class Iterate
    {
        #region Through

        public static IEnumerable<int> Through(int start, int end, int step = 1,
                                      bool isStartInclusive = true, bool isEndInclusive = false)
        {
            // Example: start 0, end 6, step 2 with defaults yields 0, 2, 4; isStartInclusive false
            // yields 2, 4; adding isEndInclusive also yields 6.
            var imaginaryStart = isStartInclusive ? start : start + step;

            // The end test runs before each yield, so start 5, end 5 with exclusive end yields
            // nothing.
            for (var i = imaginaryStart; isEndInclusive ? i <= end : i < end; i += step)
            {
                yield return i;
            }
        }

        public static IEnumerable<long> Through(long start, long end, long step = 1L,
                                       bool isStartInclusive = true, bool isEndInclusive = false)
        {
            var imaginaryStart = isStartInclusive ? start : start + step;

            for (var i = imaginaryStart; isEndInclusive ? i <= end : i < end; i += step)
            {
                yield return i;
            }
        }

        public static IEnumerable<decimal> Through(decimal start, decimal end, decimal step = 1,
                                          bool isStartInclusive = true, bool isEndInclusive = false)
        {
            var imaginaryStart = isStartInclusive ? start : start + step;

            for (var i = imaginaryStart; isEndInclusive ? i <= end : i < end; i += step)
            {
                yield return i;
            }
        }

        public static IEnumerable<double> Through(double start, double end, double step = 1,
                                         bool isStartInclusive = true, bool isEndInclusive = false)
        {
            var imaginaryStart = isStartInclusive ? start : start + step;

            for (var i = imaginaryStart; isEndInclusive ? i <= end : i < end; i += step)
            {
                yield return i;
            }
        }

        public static IEnumerable<float> Through(float start, float end, float step = 1,
                                        bool isStartInclusive = true, bool isEndInclusive = false)
        {
            var imaginaryStart = isStartInclusive ? start : start + step;

            for (var i = imaginaryStart; isEndInclusive ? i <= end : i < end; i += step)
            {
                yield return i;
            }
        }

        #endregion Through
    }
}
