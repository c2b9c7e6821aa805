/*
 * Runs the async LINQ operators over Seq, a small in-memory IAsyncEnumerable. Its enumerator
 * yields before every step, checks the token and counts disposals on its owning sequence. The
 * tests cover ordering, indexed predicates, flattening, cancellation in the middle of enumeration,
 * disposal of each enumerator, and folds over empty, null-holding or overflowing input.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MelmeRix.Linq.Async;
using Xunit;

namespace MelmeRix.Tests
{
    public class AsyncLinqTests
    {
        private sealed class Seq<T> : IAsyncEnumerable<T>
        {
            private readonly T[] _Items;
            public int Disposed;

            public Seq(params T[] items) { _Items = items; }

            public IAsyncEnumerator<T> GetEnumerator() { return new Enu(this); }

            private sealed class Enu : AsyncEnumeratorBase<T>
            {
                private readonly Seq<T> _Seq;
                /// <summary>
                /// Starts at -1 so the first MoveNext lands on index 0, and a false result means
                /// the index has passed the end.
                /// </summary>
                private int _Index = -1;

                /// <summary>
                /// The base receives a dispose action, and each disposal of an enumerator
                /// increments its sequence's Disposed count, which the tests assert.
                /// </summary>
                public Enu(Seq<T> seq) : base(() => seq.Disposed++) { _Seq = seq; }

                public override T Current { get { return _Seq._Items[_Index]; } }

                protected override async Task<bool> MoveNextOverride(CancellationToken cancellationToken)
                {
                    await Task.Yield();
                    // The token is checked after the yield, so a token that is already cancelled
                    // throws on the very first MoveNext.
                    cancellationToken.ThrowIfCancellationRequested();
                    return ++_Index < _Seq._Items.Length;
                }
            }
        }

        [Fact]
        public async Task QueryFiltersProjectsConcatenatesAndSums()
        {
            var first = new Seq<int>(1, 2, 3, 4, 5);
            var second = new Seq<int>(7, 8);
            // Traced: odd 1,3,5 map to 10,30,50. Concat adds 7,8. Skip(1) drops 10. Take(3) keeps
            // 30,50,7.
            var query = first.Where(x => x % 2 == 1).Select(x => x * 10).Concat(second).Skip(1).Take(3);

            Assert.Equal(new[] { 30, 50, 7 }, await query.ToList());
            // second counts one disposal even though Take stopped before reading its 8.
            Assert.Equal(1, first.Disposed);
            Assert.Equal(1, second.Disposed);
            // 1+2+3+4+5+7+8 = 30.
            Assert.Equal(30, await first.Concat(second).Sum());
        }

        [Fact]
        public async Task IndexedWherePassesEachItemsPosition()
        {
            var source = new Seq<string>("a", "b", "c", "d");
            Assert.Equal(new[] { "a", "c", "d" }, await source.Where((x, i) => i != 1).ToList());
            // The async predicate keeps the even positions 0 and 2.
            Assert.Equal(new[] { "a", "c" }, await source.Where((x, i) => Task.FromResult(i % 2 == 0)).ToList());
        }

        [Fact]
        public async Task SelectManyFlattensInOrderAndHonoursTheToken()
        {
            var inner = new[] { new Seq<int>(), new Seq<int>(7), new Seq<int>(8, 9) };
            var outer = new Seq<int>(0, 1, 2);
            // The outer items 0,1,2 pick an empty sequence, then [7], then [8,9].
            Assert.Equal(new[] { 7, 8, 9 }, await outer.SelectMany(i => inner[i]).ToList());
            Assert.All(inner, x => Assert.Equal(1, x.Disposed));

            var cancelled = new CancellationToken(true);
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => outer.SelectMany(i => inner[i]).ToList(cancelled));

            var cts = new CancellationTokenSource();
            var enu = outer.SelectMany(i => inner[i]).GetEnumerator();
            // The loop stops with Current at 8, so the cancellation lands between the two items of
            // the last inner sequence.
            while (await enu.MoveNext(cts.Token) && enu.Current != 8) { }
            cts.Cancel();
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => enu.MoveNext(cts.Token));
        }

        [Fact]
        public async Task FoldsRejectEmptySourcesAndOverflow()
        {
            // An empty int source makes Sum and Aggregate throw InvalidOperationException rather
            // than return zero.
            await Assert.ThrowsAsync<InvalidOperationException>(() => new Seq<int>().Sum());
            await Assert.ThrowsAsync<InvalidOperationException>(() => new Seq<int>().Aggregate((a, b) => a + b));
            // int.MaxValue + 1 throws, so the sum is computed with overflow checking.
            await Assert.ThrowsAsync<OverflowException>(() => new Seq<int>(int.MaxValue, 1).Sum());
            // Nulls are skipped, so the sum is 2+3=5. The average is (2+4)/2=3.0, with the null
            // left out of the divisor.
            Assert.Equal(5, await new Seq<int?>(2, null, 3).Sum());
            Assert.Equal(3.0, await new Seq<int?>(2, null, 4).Average());
        }
    }
}
