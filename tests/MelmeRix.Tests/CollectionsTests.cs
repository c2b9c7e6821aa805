/*
 * Tests the collection types, several of them for the thread their change events arrive on.
 * SingleThreadContext gives one background thread with its own SynchronizationContext that runs
 * posted callbacks in queue order. A collection is created on it through Run, changed from
 * Task.Run workers, and Drain waits for everything posted so far before events and thread ids are
 * asserted. The other tests cover master-detail fixup, flags, the dynamic bag, weak collections,
 * delegate comparers, keyed collections and the observable concurrent dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using MelmeRix.Collections;
using MelmeRix.Collections.Specialized;
using Xunit;

namespace MelmeRix.Tests.Collections
{
    /// <summary>Stands in for a UI thread: one thread running posted callbacks in order.</summary>
    internal sealed class SingleThreadContext : SynchronizationContext, IDisposable
    {
        /// <summary>
        /// Posted callbacks wait here until the context's thread takes them, in the order they were
        /// added.
        /// </summary>
        private readonly BlockingCollection<Action> _Queue = new BlockingCollection<Action>();
        private readonly Thread _Thread;

        public SingleThreadContext()
        {
            // The thread installs this context as its own current one, so code on it finds it as
            // SynchronizationContext.Current; it then runs queued actions until adding is
            // completed.
            _Thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var action in _Queue.GetConsumingEnumerable()) action();
            }) { IsBackground = true };
            _Thread.Start();
        }

        public int ThreadId => _Thread.ManagedThreadId;

        public override void Post(SendOrPostCallback d, object state) => _Queue.Add(() => d(state));

        public Task<T> Run<T>(Func<T> func)
        {
            var tcs = new TaskCompletionSource<T>();
            // Runs func on the context thread and hands its result or exception to the returned
            // task, so objects can be created there and awaited from the test.
            Post(_ => { try { tcs.SetResult(func()); } catch (Exception e) { tcs.SetException(e); } }, null);
            return tcs.Task;
        }

        /// <summary>Completes once everything posted before it has run.</summary>
        public Task Drain() => Run(() => 0);

        /// <summary>
        /// Completing the queue ends the thread's loop once the queued actions have run.
        /// </summary>
        public void Dispose() => _Queue.CompleteAdding();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CollectGarbage()
        {
            // Collect, wait for finalizers, then collect again so objects released by finalizers
            // are reclaimed too.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }

    public class CollectionsTests
    {
        private class Order
        {
        }

        private class Line : INotifyPropertyChanged
        {
            public Order Order { get; set; }
            public event PropertyChangedEventHandler PropertyChanged;
            public void Touch() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Qty"));
        }

        [Fact]
        public async Task ChangesFromAWorkerReachListenersOnTheUiThread()
        {
            using (var ui = new SingleThreadContext())
            {
                var order = new Order();
                // Created on the context thread, which is where the test expects its events to
                // arrive.
                var lines = await ui.Run(() => new MasterDetailFixupCollection<Order, Line>(order, x => x.Order));
                var view = lines.DefaultReadOnlyInstance;
                var seen = new List<Tuple<NotifyCollectionChangedAction, int>>();
                ((INotifyCollectionChanged)view).CollectionChanged += (s, e) => seen.Add(Tuple.Create(e.Action, Thread.CurrentThread.ManagedThreadId));

                var line = new Line();
                // All three changes come from a worker thread; removing index 1 drops the second
                // line and leaves only line.
                await Task.Run(() => { lines.Add(line); lines.Add(new Line()); lines.RemoveAt(1); });
                await ui.Drain();

                // Adding the line set its Order to the collection's master.
                Assert.Same(order, line.Order);
                Assert.Equal(new[] { line }, view);
                Assert.Equal("Add Add Remove", string.Join(" ", seen.Select(x => x.Item1)));
                Assert.All(seen, x => Assert.Equal(ui.ThreadId, x.Item2));
            }
        }

        [Fact]
        public async Task DeferredNotificationsEndInOneResetOnTheUiThread()
        {
            using (var ui = new SingleThreadContext())
            {
                var col = await ui.Run(() => new ThreadAwareObservableCollection<int>());
                var seen = new List<Tuple<NotifyCollectionChangedAction, int>>();
                col.CollectionChanged += (s, e) => seen.Add(Tuple.Create(e.Action, Thread.CurrentThread.ManagedThreadId));

                await Task.Run(() =>
                {
                    // Changes inside the scope are not reported one by one; disposing it yields a
                    // single Reset, still delivered on the context thread.
                    using (col.DeferNotifications())
                    {
                        col.Add(1);
                        col.Add(2);
                    }
                });
                await ui.Drain();

                Assert.Equal(new[] { Tuple.Create(NotifyCollectionChangedAction.Reset, ui.ThreadId) }, seen);

                // With this flag the event is raised on the calling thread, so the result is
                // checked at once without Drain.
                col.RaiseCollectionChangedOnCurrentThread = true;
                col.Add(3);
                Assert.Equal(Thread.CurrentThread.ManagedThreadId, seen.Last().Item2);
            }
        }

        [Fact]
        public async Task ChangesReachListenersOnAThreadWithoutAContext()
        {
            var seen = new TaskCompletionSource<NotifyCollectionChangedAction>();
            var seenOld = new TaskCompletionSource<NotifyCollectionChangedAction>();
            // A plain new thread has no SynchronizationContext, and both collection types must
            // still raise Add there. Any exception fails both awaited tasks instead of leaving
            // them waiting.
            new Thread(() =>
            {
                try
                {
                    var old = new SynchronizationContextAwareObservableCollection<int>();
                    old.CollectionChanged += (s, e) => seenOld.TrySetResult(e.Action);
                    old.Add(1);
                    var col = new ThreadAwareObservableCollection<int>();
                    col.CollectionChanged += (s, e) => seen.TrySetResult(e.Action);
                    col.Add(1);
                }
                catch (Exception e) { seen.TrySetException(e); seenOld.TrySetException(e); }
            }).Start();

            Assert.Equal(NotifyCollectionChangedAction.Add, await seenOld.Task);
            Assert.Equal(NotifyCollectionChangedAction.Add, await seen.Task);
        }

        [Fact]
        public void MasterDetailFixupKeepsTheMasterThroughMoveAndReplace()
        {
            var order = new Order();
            var a = new Line();
            var b = new Line();
            var c = new Line { Order = new Order() };
            var lines = new MasterDetailFixupCollection<Order, Line>(order, x => x.Order, new[] { a, b });
            var fixups = 0;
            // The handler requires every fixup to report the master as its value; four are counted
            // by the end.
            lines.AfterFixup += (s, e) => { Assert.Same(order, e.Value); fixups++; };
            var touched = 0;
            lines.ItemPropertyChanged += (s, e) => touched++;

            // After the move the list is b, a.
            lines.Move(0, 1);
            Assert.Same(order, a.Order);

            // Replacing b with a leaves a in both slots and takes b out, which clears b.Order as
            // checked below.
            lines[0] = a;
            Assert.Same(order, a.Order);

            // c replaces the first a and takes the master over its other Order; a keeps it because
            // it is still in slot 1.
            lines[0] = c;
            Assert.Null(b.Order);
            Assert.Same(order, c.Order);

            lines.Remove(a);
            Assert.Null(a.Order);
            Assert.Equal(4, fixups);

            // a was removed, so its change is no longer relayed; only c's counts.
            a.Touch();
            c.Touch();
            Assert.Equal(1, touched);
        }

        [Fact]
        public void FlagsReadFalseUntilSetAndTheReadOnlyViewFollows()
        {
            IFlags<string> flags = new Flags<string>();
            // The read-only view reads through to the same flags, so later sets and ResetAll show
            // in it, and AsReadOnly returns that same view each time.
            var view = ((Flags<string>)flags).AsReadOnly();

            Assert.False(view["inject"]);
            flags["inject"] = true;
            Assert.True(flags["inject"]);
            Assert.True(view["inject"]);
            Assert.Same(view, ((Flags<string>)flags).AsReadOnly());

            ((Flags<string>)flags).ResetAll();
            Assert.False(view["inject"]);
            Assert.Throws<ArgumentNullException>(() => new ReadOnlyFlags<string>(null));
        }

        [Fact]
        public void DynamicBagExposesKeysAsMembersAndReportsChanges()
        {
            // Keys are read and written as dynamic members, and a missing one reads as null
            // instead of throwing.
            dynamic bag = Bag.With("Name", "Ali");
            var changed = new List<string>();
            ((DynamicBag)bag).PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            Assert.Equal("Ali", (string)bag.Name);
            Assert.Null(bag.Missing);
            bag.Age = 30;
            ((DynamicBag)bag).Remove("Name");
            ((DynamicBag)bag).Clear();

            // Creation is not reported because the handler is attached afterwards. Setting Age,
            // removing Name and Clear each raise one change, with Clear reporting an empty name.
            Assert.Equal(new[] { "Age", "Name", "" }, changed);
            Assert.Empty((DynamicBag)bag);
        }

        [Fact]
        public void WeakCollectionsLetGoOfCollectedItems()
        {
            // Both hold their items weakly; only kept stays reachable from this method.
            var set = new WeakSet<object>();
            var dict = new WeakKeyDictionary<object, int>();
            var kept = new object();
            set.Add(kept);
            dict[kept] = 7;
            AddGarbage(set, dict);

            SingleThreadContext.CollectGarbage();

            // After collection only kept remains in Items, and its dictionary value survives.
            Assert.Equal(new[] { kept }, set.Items);
            Assert.Equal(7, dict[kept]);
            Assert.True(set.Remove(kept));
            Assert.False(set.Remove(kept));
            Assert.Empty(set.Items);
            Assert.False(dict.TryGetValue(new object(), out _));
            Assert.Throws<ArgumentNullException>(() => set.Add(null));
        }

        /// <summary>
        /// Kept out of line so its items are referenced only from this frame, which has returned
        /// before the collection runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void AddGarbage(WeakSet<object> set, WeakKeyDictionary<object, int> dict)
        {
            for (var i = 0; i < 3; i++)
            {
                var item = new object();
                set.Add(item);
                dict[item] = i;
            }
        }

        [Fact]
        public void ComparersAndKeyedCollectionsUseTheirDelegates()
        {
            // Ordering by length through a comparison delegate turns aaa, b, cc into b, cc, aaa.
            Func<string, string, int> byLength = (x, y) => x.Length.CompareTo(y.Length);
            Assert.Equal(new[] { "b", "cc", "aaa" }, new[] { "aaa", "b", "cc" }.OrderBy(x => x, byLength.ToComparer()));
            Assert.Throws<ArgumentNullException>(() => new DelegateComparer<int>(null));

            Func<string, string, bool> ignoreCase = (x, y) => string.Equals(x, y, StringComparison.OrdinalIgnoreCase);
            // The hash agrees with the case-insensitive equality, so Distinct keeps the first of
            // each pair: a and B.
            var comparer = ignoreCase.ToEqualityComparer(x => x.ToUpperInvariant().GetHashCode());
            Assert.Equal(new[] { "a", "B" }, new[] { "a", "A", "B", "b" }.Distinct(comparer));
            Assert.Equal(new[] { "a", "B" }, new[] { "a", "A", "B", "b" }.Distinct(ignoreCase.ToEqualityComparer()));
            // With a key delegate, values compare by key: 3 % 10 and 13 % 10 are both 3.
            Assert.True(new DelegateEqualityComparer<int>(x => x % 10).Equals(3, 13));

            var s1 = "x";
            // Built at run time, so it equals the literal by value but is a separate object.
            var s2 = new string('x', 1);
            Assert.True(EqualityComparer<string>.Default.Equals(s1, s2));
            Assert.False(ReferenceEqualityComparer<string>.Default.Equals(s1, s2));

            // The key comes from the delegate, so a Line with no Order is filed under none; a
            // missing key gives null and a null key throws.
            var keyed = new DelegateKeyedCollection<string, Line>(x => x.Order == null ? "none" : "some") { new Line() };
            Assert.True(keyed.TryGetValue("none", out var found));
            Assert.Same(keyed[0], found);
            Assert.Null(keyed.GetValueOrDefault("some"));
            Assert.Throws<ArgumentNullException>(() => keyed.TryGetValue(null, out found));
        }

        [Fact]
        public async Task ConcurrentDictionaryPostsItsChangesToTheContext()
        {
            using (var ui = new SingleThreadContext())
            {
                // Created on the context thread so its events are posted there.
                var dict = await ui.Run(() => new ObservableConcurrentDictionary<string, int>());
                var seen = new List<Tuple<NotifyCollectionChangedAction, int>>();
                dict.CollectionChanged += (s, e) => seen.Add(Tuple.Create(e.Action, Thread.CurrentThread.ManagedThreadId));

                await Task.Run(() =>
                {
                    dict.Add("a", 1);
                    // A second Add of a present key raises no event and does not fail the worker,
                    // as the four-event sequence below shows.
                    dict.Add("a", 5);
                    // Setting a present key is a Replace; setting a new key is an Add.
                    dict["a"] = 2;
                    dict["b"] = 3;
                    dict.Remove("b");
                    // Removing a pair whose value does not match the stored 2 fails and raises
                    // nothing.
                    Assert.False(((ICollection<KeyValuePair<string, int>>)dict).Remove(new KeyValuePair<string, int>("a", 9)));
                });
                await ui.Drain();

                Assert.Equal("Add Replace Add Remove", string.Join(" ", seen.Select(x => x.Item1)));
                Assert.All(seen, x => Assert.Equal(ui.ThreadId, x.Item2));
                Assert.Equal(2, dict["a"]);
                Assert.Equal(new[] { 2 }, dict.ObservableValues);
            }
        }

        [Fact]
        public void ConcurrentSetsOfOneKeyLeaveItsValueInTheValues()
        {
            var dict = new ObservableConcurrentDictionary<int, int>();
            // Many threads race to set one key; ObservableValues must then hold one entry equal to
            // the final value, with no leftovers from the race.
            Parallel.For(0, 100000, i => dict[0] = i);
            Assert.Equal(new[] { dict[0] }, dict.ObservableValues);
        }
    }
}
