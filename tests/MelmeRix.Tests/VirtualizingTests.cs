/*
 * Tests collections that fetch items a page at a time, the key-sourced cache collections with
 * their live All view, a loader driven by continuation tokens, and query pagination. Page builds a
 * DataPage for any requested window of a list with a given total and cuts the last page short. A
 * fact can therefore change the total between loads and watch the collection catch up. Facts that
 * need a UI-like context create and read their collections inside SingleThreadContext.Run, and
 * WaitFor polls a condition there.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MelmeRix.Collections;
using MelmeRix.Data;
using MelmeRix.Data.Caching;
using Xunit;

namespace MelmeRix.Tests.Collections
{
    public class VirtualizingTests
    {
        /// <summary>
        /// For a total of 25 and a page at 20 of length 10, Math.Min(10, 5) yields items 20 to 24.
        /// Length.Value is read, so the page must carry a length.
        /// </summary>
        private static DataPage<string> Page(PageDescription page, int total) =>
            new DataPage<string>(total, Enumerable.Range(page.StartOffset, Math.Min(page.Length.Value, total - page.StartOffset)).Select(i => "item " + i));

        private static async Task WaitFor(SingleThreadContext ui, Func<bool> condition)
        {
            // 500 tries 10 ms apart give about five seconds. On timeout the loop returns silently
            // and leaves the next assertion to fail.
            for (var i = 0; i < 500 && !await ui.Run(condition); i++)
            {
                await Task.Delay(10);
            }
        }

        [Fact]
        public void VirtualizingCollectionLoadsThePageOfTheItemAsked()
        {
            var total = 25;
            var pages = new List<int>();
            var col = new VirtualizingCollection<string>(p => { pages.Add(p.StartOffset); return Page(p, total); });
            var replaced = new List<object>();
            // When item 17 loads, the collection raises a change at index 17; the handler records
            // its new item and its old item.
            col.CollectionChanged += (s, e) => { if (e.NewStartingIndex == 17) replaced.AddRange(new[] { e.NewItems[0], e.OldItems[0] }); };

            Assert.Equal(25, col.Count);
            Assert.False(col[17].IsLoaded);
            Assert.Equal("item 17", col[17].Item);
            // The new and old items are both the same object as col[17], so the placeholder fills
            // in place and is raised as replacing itself.
            Assert.Equal(new object[] { col[17], col[17] }, replaced);
            Assert.True(col[17].IsLoaded);
            Assert.Equal("item 3", col.First(x => x.Index == 3).Item);
            // Only the pages at 0 and 10 were fetched. Reading item 3 through enumeration fetched
            // nothing new, because the first page was already held.
            Assert.Equal(new[] { 0, 10 }, pages);

            IList<IVirtualItem<string>> list = col;
            Assert.Equal(17, list.IndexOf(col[17]));
            // IndexOf gives -1 for null, and Add is refused with NotSupportedException.
            Assert.Equal(-1, list.IndexOf(null));
            Assert.Throws<NotSupportedException>(() => list.Add(null));
        }

        [Fact]
        public void VirtualizingCollectionReportsACountChangeItemByItem()
        {
            var total = 25;
            var strategy = new SizedStrategy(5);
            var col = new VirtualizingCollection<string>(p => Page(p, total), strategy);
            var added = new List<int>();
            var removed = new List<int>();
            col.CollectionChanged += (s, e) => { if (e.Action == NotifyCollectionChangedAction.Add) added.Add(e.NewStartingIndex); };
            col.CollectionChanged += (s, e) => { if (e.Action == NotifyCollectionChangedAction.Remove) removed.Add(e.OldStartingIndex); };

            // The source grows to 28 after Count was read as 25. Loading index 21, on the page at
            // 20 with size 5, brings the new total, and the collection raises one Add for each of
            // 25, 26 and 27.
            total = 28;
            Assert.Equal("item 21", col[21].Item);
            Assert.Equal(new[] { 25, 26, 27 }, added);
            Assert.Equal(28, col.Count);
            // Totals logs TotalCount on every partition request: 0 when the first page was
            // requested, then 25 when index 21 was placed.
            Assert.Equal(new[] { 0, 25 }, strategy.Totals);

            // Shrinking to 18 while loading index 12 raises removes for 27 down to 18, highest
            // first.
            total = 18;
            Assert.Equal("item 12", col[12].Item);
            Assert.Equal(Enumerable.Range(18, 10).Reverse(), removed);
        }

        /// <summary>
        /// Aligns pages to multiples of the size. For example, index 21 with size 5 gives a page at
        /// 20 of length 5.
        /// </summary>
        private class SizedStrategy : PartitioningStrategy
        {
            private readonly int _Size;
            public readonly List<int> Totals = new List<int>();
            public SizedStrategy(int size) { _Size = size; }
            public override PageDescription GetPartitionInfo(int index) { Totals.Add(TotalCount); return new PageDescription(index / _Size * _Size, _Size); }
        }

        [Fact]
        public async Task AsyncVirtualizingCollectionHandsOutTheItemOnceItsPageArrives()
        {
            using (var ui = new SingleThreadContext())
            {
                var pages = new List<int>();
                var release = new TaskCompletionSource<bool>();
                var strategy = new SizedStrategy(10);
                // The collection is built on the context's thread. Page 0 returns at once with a
                // total of 25, while any other page waits for release and then reports 28 items.
                var col = await ui.Run(() => new AsyncVirtualizingCollection<string>(p =>
                {
                    pages.Add(p.StartOffset);
                    return p.StartOffset == 0 ? Task.FromResult(Page(p, 25)) : release.Task.ContinueWith(_ => Page(p, 28));
                }, strategy));
                Assert.Equal(25, await ui.Run(() => col.Count));

                var item = await ui.Run(() => col[17]);
                // Before its page arrives, the item gives null and the collection reports
                // IsLoading.
                Assert.Null(await ui.Run(() => item.Item));
                Assert.True(await ui.Run(() => col.IsLoading));
                release.SetResult(true);
                // After release the page arrives asynchronously, so the item is polled until it
                // has loaded. Count then follows the new total of 28.
                await WaitFor(ui, () => item.IsLoaded);

                Assert.Equal("item 17", await ui.Run(() => item.Item));
                Assert.Equal(28, await ui.Run(() => col.Count));
                Assert.Equal(new[] { 0, 10 }, await ui.Run(() => pages.ToArray()));
                Assert.Equal(new[] { 0, 25 }, await ui.Run(() => strategy.Totals.ToArray()));
                Assert.Equal(17, await ui.Run(() => ((IList<IVirtualItem<string>>)col).IndexOf(item)));
            }
        }

        [Fact]
        public async Task VirtualizingCollectionsLoadAPageAgainAfterItsLoadFailed()
        {
            var failures = 1;
            // failures-- > 0 makes only the first request for page 10 throw. The second read
            // refetches and returns item 17, and IsLoading is left false.
            var col = new VirtualizingCollection<string>(p => p.StartOffset == 10 && failures-- > 0 ? throw new TimeoutException() : Page(p, 25));
            Assert.Throws<TimeoutException>(() => col[17].Item);
            Assert.Equal("item 17", col[17].Item);
            Assert.False(col.IsLoading);

            using (var ui = new SingleThreadContext())
            {
                failures = 1;
                // In the async collection the failed load shows as a null item rather than a
                // throw, and the next read fetches the page again.
                var async = await ui.Run(() => new AsyncVirtualizingCollection<string>(p =>
                    p.StartOffset == 10 && failures-- > 0 ? Task.FromException<DataPage<string>>(new TimeoutException()) : Task.FromResult(Page(p, 25))));
                Assert.Null(await ui.Run(() => async[17].Item));
                Assert.False(await ui.Run(() => async.IsLoading));
                Assert.Equal("item 17", await ui.Run(() => async[17].Item));
            }
        }

        [Fact]
        public async Task CacheCollectionAllHoldsWhatGetReturned()
        {
            using (var ui = new SingleThreadContext())
            {
                var calls = new List<int>();
                // The source records each key it is asked for. All is read once and then observed
                // as a live view.
                var cache = await ui.Run(() => new AsyncSourcedCacheCollection<int, string>((k, ct) => { calls.Add(k); return Task.FromResult("v" + k); }));
                var all = cache.All;

                Assert.Equal("v1", await cache.Get(1));
                Assert.Equal("v1", await cache.Get(1));
                Assert.Equal("v2", await cache.Get(2));
                // All holds both values in load order. The repeated Get(1) came from the cache, so
                // calls is [1, 2].
                Assert.Equal(new[] { "v1", "v2" }, all);
                Assert.Equal(new[] { 1, 2 }, calls);

                // Invalidate returns true only while the key is held.
                Assert.True(cache.Invalidate(1));
                Assert.False(cache.Invalidate(1));
                Assert.Equal(new[] { "v2" }, all);
                Assert.Equal("v1", await cache.Get(1));
                Assert.Equal(new[] { 1, 2, 1 }, calls);

                // Reset empties the live view, and Drain is awaited before the context is
                // disposed.
                cache.Reset();
                Assert.Empty(all);
                await ui.Drain();
            }
        }

        [Fact]
        public async Task BulkCacheLoadsOnceAndFallsBackToSingleLoads()
        {
            using (var ui = new SingleThreadContext())
            {
                var bulkLoads = 0;
                // The bulk loader covers keys 1 and 2. Keys it misses, such as 3, come from the
                // single-key loader.
                var cache = await ui.Run(() => new BulkLoadableAsyncSourcedCacheCollection<int, string>(
                    ct => { bulkLoads++; return Task.FromResult(new[] { 1, 2 }.Select(k => new KeyValuePair<int, string>(k, "bulk" + k))); },
                    (k, ct) => Task.FromResult("single" + k)));

                // Two Require calls run the bulk loader once, and key 2 is then served from that
                // load.
                await cache.Require();
                await cache.Require();
                Assert.Equal("bulk2", await cache.Get(2));
                Assert.Equal("single3", await cache.Get(3));
                Assert.Equal(new[] { "bulk1", "bulk2", "single3" }, cache.All);
                Assert.Equal(1, bulkLoads);

                // Invalidating the single-loaded key 3 leaves only the bulk entries.
                cache.Invalidate(3);
                Assert.Equal(new[] { "bulk1", "bulk2" }, cache.All);

                // After Reset, Require runs the bulk load again, making bulkLoads 2. A Reset
                // followed by Require with a cancelled token must end in cancellation.
                cache.Reset();
                await cache.Require();
                Assert.Equal(2, bulkLoads);
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => { cache.Reset(); return cache.Require(new CancellationToken(true)); });
                await ui.Drain();
            }
        }

        /// <summary>
        /// The same single-key source serves both cache kinds.
        /// </summary>
        [Theory, InlineData(false), InlineData(true)]
        public async Task CacheAllHoldsOnlyTheLoadThatGetHandsOutForAHeldKey(bool bulk)
        {
            var calls = new ConcurrentDictionary<string, int>();
            var raced = new ManualResetEventSlim();
            var slow = new TaskCompletionSource<bool>();
            Func<string, CancellationToken, Task<string>> source = (k, ct) =>
            {
                // Each call appends a running count for its key, so values read like "race#1" or
                // "race#2" and show which load produced them.
                var item = k + "#" + calls.AddOrUpdate(k, 1, (_, n) => n + 1);
                if (item == "race#1") raced.Wait();
                if (item == "fail#1") return Task.FromException<string>(new TimeoutException());
                return item == "slow#1" ? slow.Task.ContinueWith(_ => item) : Task.FromResult(item);
            };
            var cache = bulk ? new BulkLoadableAsyncSourcedCacheCollection<string, string>(ct => null, source)
                : (ICacheCollection<string, string>)new AsyncSourcedCacheCollection<string, string>(source);
            var all = cache.All;

            // The first Get runs on another thread and blocks inside the source until raced is
            // set, and the second Get starts while that load is still in flight. Both must give
            // the same string instance, and All must hold only that one value.
            var first = Task.Run(() => cache.Get("race"));
            SpinWait.SpinUntil(() => calls.ContainsKey("race"));
            var second = cache.Get("race");
            raced.Set();
            Assert.Same(await second, await first);
            Assert.Equal(new[] { await second }, all);

            // A failed load is not kept, so the next Get loads again and returns "fail#2".
            await Assert.ThrowsAsync<TimeoutException>(() => cache.Get("fail"));
            Assert.Equal("fail#2", await cache.Get("fail"));

            // A load still pending during Reset must not land in the cache. After it finishes, the
            // next Get loads anew as "slow#2", and All holds only that value.
            var pending = cache.Get("slow");
            cache.Reset();
            slow.SetResult(true);
            await pending;
            Assert.Equal("slow#2", await cache.Get("slow"));
            Assert.Equal(new[] { "slow#2" }, all);
        }

        /// <summary>
        /// Two-page source: with no token it gives 1 to 3 and the token "p2", and with any token it
        /// gives 4 and 5 with no further token.
        /// </summary>
        private static Task<Tuple<IEnumerable<int>, string>> NextPage(string token) =>
            Task.FromResult(token == null ? Tuple.Create<IEnumerable<int>, string>(new[] { 1, 2, 3 }, "p2") : Tuple.Create<IEnumerable<int>, string>(new[] { 4, 5 }, null));

        [Fact]
        public async Task CollectionWithContinuationLoadsPageAfterPageUntilNoTokenIsLeft()
        {
            using (var ui = new SingleThreadContext())
            {
                var col = await ui.Run(() => new CollectionWithContinuation<int>(NextPage));
                var changed = new List<string>();
                col.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

                // Each Load fetches the next page and appends it to Current, and the collection
                // completes once no token is returned.
                await ui.Run(() => { col.Loader.Load(); return 0; });
                Assert.Equal(new[] { 1, 2, 3 }, col.Current);
                Assert.False(col.IsCompleted);

                await ui.Run(() => { col.Loader.Load(); return 0; });
                Assert.Equal(new[] { 1, 2, 3, 4, 5 }, ((ICollectionWithContinuation)col).Current.Cast<int>());
                Assert.True(col.IsCompleted);
                Assert.False(col.IsEmpty);
                Assert.Contains("IsCompleted", await ui.Run(() => changed.ToArray()));

                // Reset("p2") starts from that token, so one load gives 4 and 5 and completes.
                await ui.Run(() => { col.Reset("p2"); col.Loader.Load(); return 0; });
                Assert.Equal(new[] { 4, 5 }, col.Current);
                Assert.True(col.IsCompleted);

                // The source returns tasks of items, and Current holds their results, 7 and 8.
                var tasks = await ui.Run(() => new CollectionWithContinuation<int>(t => Task.FromResult(Tuple.Create(new[] { 7, 8 }.Select(Task.FromResult), (string)null))));
                await ui.Run(() => { tasks.Loader.Load(); return 0; });
                Assert.Equal(new[] { 7, 8 }, tasks.Current);
                Assert.True(tasks.IsCompleted);
            }
        }

        [Fact]
        public void PaginateReturnsTheTotalAndThePageAsked()
        {
            // With a page at 20 of length 10 over 25 items, the total is 25 and the data is the 5
            // remaining items, 20 to 24. With no length set, the page also runs to the end.
            var page = Enumerable.Range(0, 25).AsQueryable().Paginate(new PageDescription(20, 10), true);
            Assert.Equal(25, page.TotalCount);
            Assert.Equal(new[] { 20, 21, 22, 23, 24 }, page.Data);
            Assert.Equal(5, Enumerable.Range(0, 25).AsQueryable().Paginate(new PageDescription { StartOffset = 20 }).Data.Count());
        }
    }
}
