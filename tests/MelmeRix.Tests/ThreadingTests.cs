/*
 * Exercises the library's threading helpers with xUnit facts: timed delays that report progress, a
 * replaceable delay provider, delayed invocation, task wrappers that raise property changes, a
 * worker thread and a single-thread scheduler, lazy initializers, merged progress, disposal
 * helpers and event raising. Small private doubles record what the library hands them. One stores
 * every progress report and can run a callback, one notes the duration a delay asked for, and one
 * counts how often its dispose hook ran. The fact that installs the recording provider restores
 * the default in a finally block, so later delays in other facts use the real timer again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MelmeRix.Threading;
using Xunit;

namespace MelmeRix.Tests
{
    public class ThreadingTests
    {
        /// <summary>
        /// Stores each report synchronously on the reporting thread, unlike Progress&lt;T&gt;,
        /// which invokes its handler later. The lock covers reports that arrive from more than one
        /// thread. OnReport runs after the value is stored, so a fact can react to the very first
        /// report, for example by cancelling.
        /// </summary>
        private sealed class InlineProgress<T> : IProgress<T>
        {
            public readonly List<T> Values = new List<T>();
            public Action OnReport;
            public void Report(T value) { lock (Values) Values.Add(value); OnReport?.Invoke(); }
        }

        /// <summary>
        /// Completes every delay at once and keeps the duration last passed to For. A fact can then
        /// check what Delay.For forwarded without waiting for it.
        /// </summary>
        private sealed class RecordingDelayProvider : IDelayProvider
        {
            public TimeSpan Requested;
            public Task Until(DateTime datetime, IProgress<TimeSpan> progress, TimeSpan? every, CancellationToken token) => TaskEx.Empty;
            public Task For(TimeSpan duration, IProgress<TimeSpan> progress, TimeSpan? every, CancellationToken token) { Requested = duration; return TaskEx.Empty; }
        }

        /// <summary>
        /// Counts the runs of the dispose hook with isDisposing true. The spin inside widens the
        /// window in which concurrent Dispose calls overlap, so a count above one would show that
        /// two callers reached the hook. Use calls ThrowIfDisposed so a fact can observe the
        /// disposed state.
        /// </summary>
        private sealed class CountingDisposable : DisposableBase
        {
            public int Count;
            protected override void Dispose(bool isDisposing) { if (isDisposing) { Interlocked.Increment(ref Count); Thread.SpinWait(2000); } }
            public void Use() => ThrowIfDisposed();
        }

        [Fact]
        public async Task DelaysWithProgressEndWhenThePlainDelayEnds()
        {
            // Awaiting a TimeSpan directly goes through a GetAwaiter extension in scope and gives
            // a baseline for this machine. The later delays are judged as ratios to it, so a slow
            // runner shifts both sides alike.
            var sw = Stopwatch.StartNew();
            await TimeSpan.FromMilliseconds(300);
            var plain = sw.Elapsed.TotalMilliseconds;

            // The same sink is reused for the Until delay, so that delay's reports are whatever
            // the list gains after forReports is read.
            var progress = new InlineProgress<TimeSpan>();
            sw.Restart();
            await Delay.For(TimeSpan.FromMilliseconds(300), progress, TimeSpan.FromMilliseconds(100));
            var forElapsed = sw.Elapsed.TotalMilliseconds;
            var forReports = progress.Values.Count;
            sw.Restart();
            await Delay.Until(DateTime.Now.AddMilliseconds(300), progress, TimeSpan.FromMilliseconds(100));
            var untilElapsed = sw.Elapsed.TotalMilliseconds;

            // Each delay must take between 0.6 and 1.5 times the baseline, roughly 180 to 450 ms
            // for 300 ms, so reporting every 100 ms must not stretch the delay.
            Assert.InRange(forElapsed / plain, 0.6, 1.5);
            Assert.InRange(untilElapsed / plain, 0.6, 1.5);
            // one report each interval and one at the end, with room for a timer that fires a little early
            Assert.InRange(forReports, 2, 300 / 100 + 3);
            // Both bounds work out to 2 and 300 / 100 + 3 = 6, counting only the entries added
            // during the Until delay.
            Assert.InRange(progress.Values.Count - forReports, 2, 300 / 100 + 3);
            // The first two reports come from the For delay, and the reported span must grow from
            // one report to the next.
            Assert.True(progress.Values[1] > progress.Values[0]);

            // an interval longer than what is left ends the delay at its end
            sw.Restart();
            await Delay.For(TimeSpan.FromMilliseconds(300), new InlineProgress<TimeSpan>(), TimeSpan.FromMilliseconds(250));
            // With a 250 ms interval and a 300 ms delay, one report at 250 ms leaves 50 ms. The
            // delay must still end near the baseline, not at a second full interval of 500 ms.
            Assert.InRange(sw.Elapsed.TotalMilliseconds / plain, 0.6, 1.5);
        }

        [Fact]
        public async Task DelayProviderIsReplaceableAndDelaysCancel()
        {
            // Setting Current swaps the provider behind Delay.For. The finally block brings back
            // the default even if an assertion here fails.
            var provider = new RecordingDelayProvider();
            Delay.Provider.Current = provider;
            try
            {
                // The one-day delay returns at once because the recording provider completes it
                // immediately. The fact then checks that the duration arrived unchanged.
                await Delay.For(TimeSpan.FromDays(1));
                Assert.Equal(TimeSpan.FromDays(1), provider.Requested);
                // The setter refuses null with ArgumentNullException, so a null provider cannot be
                // installed this way.
                Assert.Throws<ArgumentNullException>(() => Delay.Provider.Current = null);
            }
            finally
            {
                Delay.Provider.UseDefault();
            }

            // After UseDefault, the current provider is a DefaultDelayProvider again.
            Assert.IsType<DefaultDelayProvider>(Delay.Provider.Current);
            var cts = new CancellationTokenSource();
            // The first progress report cancels the token, so the 30-second delay must end with
            // OperationCanceledException. Even though every is null here, the fact relies on at
            // least one report arriving; without one, the delay would run the full 30 seconds.
            var cancelOnReport = new InlineProgress<TimeSpan> { OnReport = cts.Cancel };
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => Delay.For(TimeSpan.FromSeconds(30), cancelOnReport, null, cts.Token));
        }

        [Fact]
        public async Task DelayedExecutionRunsLaterAndCanBeCancelled()
        {
            var ran = new ManualResetEventSlim();
            var cancelledRan = false;
            // InvokeOn aims at a wall-clock moment 150 ms ahead, and InvokeAfter aims at a span of
            // 50 ms. Disposing the returned handle before it fires must keep that action from
            // running.
            var later = Threading.DelayedExecutionExtensions.InvokeOn(() => ran.Set(), DateTime.Now.AddMilliseconds(150));
            var earlier = Threading.DelayedExecutionExtensions.InvokeAfter(() => cancelledRan = true, TimeSpan.FromMilliseconds(50));
            earlier.Dispose();
            // Waiting up to 5 s for the later action also gives the cancelled 50 ms action ample
            // time to run. So cancelledRan staying false shows that the dispose took effect.
            Assert.True(ran.Wait(5000));
            Assert.False(cancelledRan);
            later.Dispose();

            Func<int, int, int> add = (a, b) => a + b;
            // The Func overloads return a task that carries the result: add(2, 3) gives 5 after 20
            // ms, and it also gives 5 right away for a moment one second in the past.
            Assert.Equal(5, await add.InvokeAfter(TimeSpan.FromMilliseconds(20), 2, 3));
            // a moment already past runs at once
            Assert.Equal(5, await add.InvokeOn(DateTime.Now.AddSeconds(-1), 2, 3));
            var pastRan = new ManualResetEventSlim();
            // The Action overload also runs at once for a moment that has already passed.
            Threading.DelayedExecutionExtensions.InvokeOn(() => pastRan.Set(), DateTime.Now.AddSeconds(-1));
            Assert.True(pastRan.Wait(5000));
            // The source cancels itself after 50 ms, long before the 30 s delay ends. So the call
            // must end with OperationCanceledException, and the action must never run.
            var cts = new CancellationTokenSource(50);
            var called = false;
            Action action = () => called = true;
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => action.InvokeAfter(TimeSpan.FromSeconds(30), cts.Token));
            Assert.False(called);
        }

        [Fact]
        public async Task AsyncOperationAndAsyncLazyReportTheirTasks()
        {
            var tcs = new TaskCompletionSource<int>();
            // Wraps a pending task as an operation whose PropertyChanged events are recorded by
            // name.
            var op = tcs.Task.ToAsyncOperation();
            var changed = new List<string>();
            op.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            Assert.True(op.IsNotCompleted);
            tcs.SetResult(7);
            await op.Completed;
            Assert.Equal(7, op.Value);
            Assert.True(op.IsCompletedSuccessfully);
            // Completion raises exactly these five changes in this order, with Value after the
            // status flags.
            Assert.Equal(new[] { "Status", "IsCompleted", "IsNotCompleted", "IsCompletedSuccessfully", "Value" }, changed);

            var calls = 0;
            // The factory counts its calls atomically. Awaiting the lazy value twice must call the
            // factory once and give the cached 42 both times.
            var lazy = new AsyncLazy<int>(() => { Interlocked.Increment(ref calls); return 42; });
            Assert.False(lazy.IsValueCreated);
            Assert.Equal(42, await lazy);
            Assert.Equal(42, await lazy);
            Assert.Equal(1, calls);
            Assert.True(lazy.IsValueCreated);

            var then = new TaskCompletionSource<int>();
            // Then passes the completed task's result, 5, to the callback.
            Task.FromResult(5).Then(v => then.SetResult(v));
            Assert.Equal(5, await then.Task);
            var cts = new CancellationTokenSource();
            // AsTask on a live token gives a task that stays pending. The check right after
            // Cancel, with no await between, requires that the task is already cancelled, not
            // faulted, by the time Cancel returns.
            var tokenTask = cts.Token.AsTask();
            Assert.False(tokenTask.IsCompleted);
            cts.Cancel();
            Assert.True(tokenTask.IsCanceled);
        }

        [Fact]
        public async Task FaultsAndCancellationReachTheCallers()
        {
            // A faulted task wrapped as an operation exposes the original
            // InvalidOperationException, not an AggregateException, and Value falls back to
            // default(int), which is 0.
            var faulted = TaskEx.FromException<int>(new InvalidOperationException("bad")).ToAsyncOperation();
            Assert.True(faulted.IsFaulted);
            Assert.IsType<InvalidOperationException>(faulted.ActualException);
            Assert.Equal(0, faulted.Value);

            var seen = new TaskCompletionSource<Exception>();
            // When a failure callback is given, Then routes the exception to it instead of running
            // the success action.
            TaskEx.FromException(new InvalidOperationException("x")).Then(() => { }, ex => seen.SetResult(ex));
            Assert.IsType<InvalidOperationException>(await seen.Task);
            // A null success action is rejected at the call, before any continuation runs.
            Assert.Throws<ArgumentNullException>(() => TaskEx.Empty.Then(null));
            // CancellationToken.None can never be cancelled, so its task must be the very instance
            // TaskEx.Never, compared by reference. A token that is already cancelled gives a task
            // that is already cancelled.
            Assert.True(CancellationToken.None.AsTask() == TaskEx.Never && CancellationTokenEx.Cancelled.AsTask().IsCanceled);

            // A factory that returns a faulted task makes awaiting the lazy value rethrow
            // TimeoutException itself, and IsFaulted then reports true.
            var lazy = new AsyncLazy<int>(() => Task.FromException<int>(new TimeoutException()));
            await Assert.ThrowsAsync<TimeoutException>(async () => await lazy);
            Assert.True(lazy.IsFaulted);
        }

        [Fact]
        public async Task WorkRunsInOrderOnOneDedicatedThread()
        {
            var threads = new ConcurrentQueue<int>();
            using (var worker = new AsyncWorkerThread())
            {
                // Five items are queued in order. They must return their indexes in the same
                // order, and each records the thread it ran on.
                var tasks = Enumerable.Range(0, 5).Select(i => worker.QueueWorkItem(() => { threads.Enqueue(Thread.CurrentThread.ManagedThreadId); return i; })).ToArray();
                Assert.Equal(new[] { 0, 1, 2, 3, 4 }, await Task.WhenAll(tasks));
                // An async work item that yields partway still completes with its result, 9.
                Assert.Equal(9, await worker.QueueWorkItem(async () => { await Task.Yield(); return 9; }));
            }
            // The recorded ids must collapse to a single thread that is not the test's own thread.
            Assert.Single(threads.Distinct());
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, threads.First());

            // Two tasks started on this scheduler must report the same thread id.
            var scheduler = new SingleBackgroundThreadBoundTaskScheduler();
            Func<Task<int>> threadOnScheduler = () => Task.Factory.StartNew(() => Thread.CurrentThread.ManagedThreadId, CancellationToken.None, TaskCreationOptions.None, scheduler);
            var first = await threadOnScheduler();
            Assert.Equal(first, await threadOnScheduler());
            // another thread can queue while a task on the scheduler runs and waits for it
            Func<bool> queueFromAnotherThread = () => { var other = new Thread(() => threadOnScheduler()); other.Start(); return other.Join(5000); };
            // The task on the scheduler starts a new thread that queues another task to the same
            // scheduler, then joins that thread for up to 5 s. Join must succeed, so queuing must
            // return without waiting on the scheduler's thread while it is busy.
            Assert.True(await Task.Factory.StartNew(queueFromAnotherThread, CancellationToken.None, TaskCreationOptions.None, scheduler));

            // On a plain SynchronizationContext, SendEx runs the callback before returning, so
            // sent is set on the next line. PostEx runs it later, which is why the fact awaits
            // posted.
            var context = new SynchronizationContext();
            string sent = null;
            context.SendEx((a, b) => sent = a + b, "x", 1);
            Assert.Equal("x1", sent);
            var posted = new TaskCompletionSource<string>();
            context.PostEx((a, b, c) => posted.SetResult(a + b + c), "p", 2, 'z');
            Assert.Equal("p2z", await posted.Task);
            var pooled = new TaskCompletionSource<int>();
            // QueueUserWorkItem must return true and pass 6 and 7 to the callback, giving 42.
            Assert.True(ThreadPoolEx.QueueUserWorkItem((a, b) => pooled.SetResult(a * b), 6, 7));
            Assert.Equal(42, await pooled.Task);
        }

        [Fact]
        public async Task WorkerFaultsOneItemAndCancelsWorkLeftAtDispose()
        {
            // The worker is disposed by hand, with no using block, so the fact controls which
            // items are finished, running and waiting at that moment.
            var worker = new AsyncWorkerThread();
            // The throwing item faults only its own task with FormatException; the items after it
            // still run.
            var failing = worker.QueueWorkItem(() => throw new FormatException());
            // An already cancelled token makes the item's task cancelled without the item running.
            var cancelledBefore = worker.QueueWorkItem(() => 1, new CancellationToken(true));
            var gate = new ManualResetEventSlim();
            var started = new ManualResetEventSlim();
            // started confirms that the worker thread is inside this item. gate holds it there, so
            // behind gets queued and Dispose gets called while this item runs.
            var running = worker.QueueWorkItem(() => { started.Set(); gate.Wait(); });
            Assert.True(started.Wait(5000));
            var behind = worker.QueueWorkItem(() => 2);
            // Dispose must return while the running item is still blocked, because gate only opens
            // afterwards. Running then completes normally, and behind, still queued, ends
            // cancelled.
            worker.Dispose();
            gate.Set();

            await Assert.ThrowsAsync<FormatException>(() => failing);
            Assert.True(cancelledBefore.IsCanceled);
            await running;
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => behind);
            // Queuing after disposal throws InvalidOperationException synchronously.
            // Record.Exception captures it because the returned task is discarded.
            Assert.IsType<InvalidOperationException>(Record.Exception(() => { worker.QueueWorkItem(() => 3); }));
        }

        [Fact]
        public async Task LazyValuesAreBuiltOnceAndProgressMerges()
        {
            List<int> field = null;
            object lockObject = null;
            var built = 0;
            // Eight tasks race to build the field, and the factory sleeps 20 ms to keep the race
            // open. The factory must be built exactly once, and every caller must get that same
            // list.
            var results = await Task.WhenAll(Enumerable.Range(0, 8).Select(_ => Task.Run(() =>
                LazyInitializerEx.EnsureInitialized(ref field, ref lockObject, () => { Interlocked.Increment(ref built); Thread.Sleep(20); return new List<int>(); }))));
            Assert.Equal(1, built);
            Assert.All(results, r => Assert.Same(field, r));
            // lockObject ends up null, so no lock object is left in the slot once the value
            // exists.
            Assert.Null(lockObject);
            // two threads that meet on each field: one clears the lock slot while the other takes the lock
            var fields = new object[2000000];
            var locks = new object[fields.Length];
            // Two million slot pairs make it likely that both walkers reach the same slot at the
            // same moment. The fact passes if neither walk throws.
            Action walk = () => { for (var i = 0; i < fields.Length; i++) LazyInitializerEx.EnsureInitialized(ref fields[i], ref locks[i]); };
            await Task.WhenAll(Task.Run(walk), Task.Run(walk));

            var made = 0;
            // The factory counts its calls. Value builds 1 once, Reset clears it, and the next
            // read builds 2.
            var locked = new ResettableLockedValue<int>(() => ++made);
            Assert.Equal(1, locked.Value);
            Assert.Equal(1, locked.Value);
            locked.Reset();
            Assert.False(locked.IsValueCreated);
            Assert.Equal(2, locked.Value);

            // The two-from query compiles to SelectMany over Lazy<int>. It stays unevaluated until
            // Value, which multiplies 2 by 3.
            var product = from a in new Lazy<int>(() => 2) from b in new Lazy<int>(() => 3) select a * b;
            Assert.False(product.IsValueCreated);
            Assert.Equal(6, product.Value);

            var first = new InlineProgress<int>();
            var second = new TaskCompletionSource<int>();
            // Merge forwards one Report to both sinks. The inline sink stores 4 at once, while
            // Progress<int> invokes its handler later, hence the await on second.
            ProgressEx.Merge(first, new Progress<int>(v => second.TrySetResult(v))).Report(4);
            Assert.Equal(4, await second.Task);
            Assert.Equal(new[] { 4 }, first.Values);
        }

        [Fact]
        public void DisposablesDisposeOnceAndRaiseCarriesValues()
        {
            // Two Dispose calls run the hook once, and any later use throws
            // ObjectDisposedException.
            var single = new CountingDisposable();
            single.Dispose();
            single.Dispose();
            Assert.Equal(1, single.Count);
            Assert.Throws<ObjectDisposedException>(() => single.Use());

            var a = new CountingDisposable();
            var b = new CountingDisposable();
            // FromAll must dispose every member even after one throws, and the null entry adds no
            // error. The single failure comes back inside an AggregateException with one inner
            // exception, and a and b each ran their hook once.
            var all = Disposable.FromAll(a, new DeferredThrow(), null, b);
            var error = Assert.Throws<AggregateException>(() => all.Dispose());
            Assert.IsType<InvalidOperationException>(Assert.Single(error.InnerExceptions));
            Assert.Equal(1, a.Count);
            Assert.Equal(1, b.Count);
            // a composite refused at construction is finalized without a fault (which would end a program)
            for (var i = 0; i < 10; i++)
                Assert.Throws<ArgumentNullException>(() => new RefusedComposite());
            // Forcing a collection and waiting for finalizers finalizes the ten refused instances.
            // Faults staying 0 shows that base disposal met no NullReferenceException on them.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.Equal(0, RefusedComposite.Faults);

            string got = null;
            EventHandler<EventArgs<string>> handler = (s, e) => got = e.Value;
            // Raise wraps the value in EventArgs<string>, so the handler sees "v".
            handler.Raise(this, "v");
            Assert.Equal("v", got);
            handler = null;
            // Raise is an extension call, so it can be made on a null handler; it must return
            // without throwing.
            handler.Raise(this, "w");
            var pair = new EventArgs<int, string>(1, "x");
            // The two-value args keep both values in order.
            Assert.Equal((1, "x"), (pair.Value1, pair.Value2));
        }

        /// <summary>
        /// The base constructor throws on the null array, but the object is already allocated and
        /// can still be finalized. Any NullReferenceException from the base Dispose is caught and
        /// counted, so the fact can assert zero without a fault escaping the finalizer.
        /// </summary>
        private sealed class RefusedComposite : CompositeDisposable
        {
            /// <summary>
            /// A static counter, because the instances are unreachable by the time they are
            /// finalized.
            /// </summary>
            public static int Faults;
            public RefusedComposite() : base((IDisposable[])null) { }
            protected override void Dispose(bool isDisposing)
            {
                try { base.Dispose(isDisposing); }
                catch (NullReferenceException) { Interlocked.Increment(ref Faults); }
            }
        }

        /// <summary>
        /// Throws from Dispose so the composite's error collection can be observed.
        /// </summary>
        private sealed class DeferredThrow : IDisposable
        {
            public void Dispose() => throw new InvalidOperationException();
        }

        [Fact]
        public void ConcurrentDisposeRunsTheHookOnce()
        {
            // Runs 300 rounds of four parallel Dispose calls. The count must be 1 in every round,
            // whatever the interleaving.
            for (var round = 0; round < 300; round++)
            {
                var disposable = new CountingDisposable();
                Parallel.For(0, 4, _ => disposable.Dispose());
                Assert.Equal(1, disposable.Count);
            }
        }
    }
}
