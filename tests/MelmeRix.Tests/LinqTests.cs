/*
 * Pins down edge cases of the LINQ extensions: element-removing Except, OrDefault overloads that
 * take a fallback, stepped ranges, median, type conversion, chunking and dictionary cloning.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MelmeRix.Linq;
using Xunit;

namespace MelmeRix.Tests
{
    public class LinqTests
    {
        [Fact]
        public void ExceptRemovesTheGivenItems()
        {
            // Every occurrence is removed, and the comparer overload matches "B" against "b"
            // ignoring case.
            Assert.Equal(new[] { 1, 3 }, new[] { 1, 2, 3, 2 }.Except(2));
            Assert.Equal(new[] { "a" }, new[] { "a", "B" }.Except(StringComparer.OrdinalIgnoreCase, "b"));
        }

        [Fact]
        public void OrDefaultReturnsARealDefaultElementAndFallsBackOnlyWhenNothingMatches()
        {
            // The fallback is used only for an empty or unmatched sequence. A real 0 element is
            // returned even though it equals default(int), and two elements still make
            // SingleOrDefault throw.
            Assert.Equal(0, new[] { 0, 5 }.FirstOrDefault(7));
            Assert.Equal(7, new int[0].FirstOrDefault(7));
            Assert.Equal(0, new[] { 1, 0 }.FirstOrDefault(x => x < 1, 7));
            Assert.Equal(7, new[] { 1 }.FirstOrDefault(x => x > 5, 7));
            Assert.Equal(0, new[] { 3, 0 }.LastOrDefault(7));
            Assert.Equal(0, new[] { 0 }.SingleOrDefault(7));
            Assert.Throws<InvalidOperationException>(() => new[] { 0, 0 }.SingleOrDefault(7));
        }

        [Fact]
        public void ThroughStopsBeforeAnExclusiveEndAndReachesAnInclusiveOne()
        {
            // By default the start is included and the end excluded: 9 is reached with an end of
            // 10 but not with an end of 9. The flags flip both sides.
            Assert.Equal(new[] { 0, 3, 6, 9 }, Iterate.Through(0, 10, 3));
            Assert.Equal(new[] { 0, 3, 6 }, Iterate.Through(0, 9, 3));
            Assert.Equal(new[] { 3, 6, 9 }, Iterate.Through(0, 9, 3, isStartInclusive: false, isEndInclusive: true));
        }

        [Fact]
        public void MedianTakesTheMiddleOrTheMeanOfTheTwoMiddlesWithoutOverflow()
        {
            // Values are sorted first: 3, 1, 2 gives 2, and 1, 2, 3, 4 gives the mean of 2 and 3.
            // Two maximum values give the maximum back, where adding them first would overflow.
            Assert.Equal(2m, new[] { 3, 1, 2 }.Median());
            Assert.Equal(2.5m, new[] { 4, 1, 3, 2 }.Median());
            Assert.Equal(int.MaxValue, new[] { int.MaxValue, int.MaxValue }.Median());
            Assert.Equal(long.MaxValue, new[] { long.MaxValue, long.MaxValue }.Median());
        }

        [Fact]
        public void ConvertFallsBackToTheDestinationConverter()
        {
            // Strings convert to int. A plain TypeConverter that cannot convert still succeeds
            // because the destination type's converter is used, while int to Guid has no converter
            // and throws.
            Assert.Equal(new[] { 1, 2 }, new[] { "1", "2" }.Convert<int>());
            Assert.Equal(new[] { 1, 2 }, new[] { "1", "2" }.Convert<int>(new TypeConverter(), false));
            Assert.Throws<NotSupportedException>(() => new[] { 1 }.Convert<Guid>());
        }

        [Fact]
        public void ChunksKeepTheirItemsWhenTheSequenceIsMaterializedFirst()
        {
            // ToList materializes the chunks before they are read; five items in chunks of two
            // give 12, 34 and 5.
            var chunks = Enumerable.Range(1, 5).SplitToChunksOfSize(2).ToList();
            Assert.Equal(new[] { "12", "34", "5" }, chunks.Select(c => string.Concat(c)));
        }

        [Fact]
        public void CloneKeepsTheKeyComparer()
        {
            // A lookup of "A" finds "a" only if the clone kept the case-insensitive comparer; both
            // the concrete and the interface overloads are checked.
            var source = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase) { ["a"] = 1 };
            Assert.Equal(1, source.Clone()["A"]);
            Assert.Equal(1, ((IDictionary<string, int>)source).Clone()["A"]);
        }
    }
}
