/*
 * Runs queued delegates one after another on a single dedicated thread and hands back a task for
 * each. Callers enqueue a work item and set a wake-up event; the thread drains the queue in FIFO
 * order, then blocks on that event until more work or shutdown arrives. Each work item completes
 * its own TaskCompletionSource with the result, the exception or cancellation. Disposing sets a
 * shutdown event, after which queueing throws and every item still waiting is canceled rather than
 * run.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MelmeRix.Threading
{
    /// <summary>
    ///     Represents a thread that processes asynchronous work. It doesn't use <see cref="System.ComponentModel.BackgroundWorker" /> as
    ///     that violates the separation of UI and state. Using <see cref="Dispatcher" /> creates a problem with calling
    ///     <see cref="Task.ContinueWith(Action{Task})" /> with the correct <see cref="TaskScheduler" />.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         This represents a unique thread of control and an associated queue of work to perform. Like an application's main
    ///         <see langword="lock" />, it is easy to accidently cause a deadlock by using synchronous invocation (in
    ///         <see cref="Task.Wait()" />) and a main synchronization context.
    ///     </para>
    ///     <para>
    ///         This thread follows the precepts of the Task-based Asynchronous Pattern, by ensuring that we synchronous
    ///         invocation is not possible.
    ///     </para>
    ///     <para>
    ///         This makes use of <see cref="ConcurrentQueue{T}" />, which is a lock-free queue.
    ///     </para>
    /// </remarks>
    public class AsyncWorkerThread : IDisposable
    {
        /// <summary>
        /// Creates a new <see cref="AsyncWorkerThread"/>.
        /// </summary>
        /// <param name="isSingleThreadedApartment"><see langword="true"/> to be an STA thread.</param>
        public AsyncWorkerThread(bool isSingleThreadedApartment = false)
        {
            // The thread is marked as background so it never keeps the process alive on exit.
            // Field initializers have already created the queue and events by this point, so the
            // thread may start reading them at once.
            _Thread = new Thread(Process) { IsBackground = true };
            if (isSingleThreadedApartment)
            {
                // The apartment state has to be set before Start; setting it on a started thread
                // throws.
                _Thread.SetApartmentState(ApartmentState.STA);
            }

            _Thread.Start();
        }

        private readonly Thread _Thread;

        private void Process()
        {
            for (;;)
            {
                // The shutdown flag is polled with a 1 ms wait at the top of each round and before
                // each item below, so only an item already running is left to complete.
                if (_ShutdownSignal.Wait(1))
                {
                    IWorkItem workItem;
                    while (_Queue.TryDequeue(out workItem))
                    {
                        // Disposing an item that never ran cancels its task, so callers awaiting
                        // it see a canceled task instead of waiting forever.
                        workItem.Dispose();
                    }

                    // Returning ends the thread; nothing restarts it.
                    return;
                }

                IWorkItem newWorkItem;

                // Items run one at a time in the order queued, all on this thread; for example,
                // queueing A then B always runs A until it returns before B starts.
                while (!_ShutdownSignal.IsSet && _Queue.TryDequeue(out newWorkItem))
                {
                    newWorkItem.Run();
                }

                // Wait returns immediately if an enqueue set the event after the queue was last
                // drained, so those items are picked up on the next round. Reset then rearms the
                // event before the queue is drained again.
                _QueueAvailableSignal.Wait();
                _QueueAvailableSignal.Reset();
            }
        }

        private readonly ConcurrentQueue<IWorkItem> _Queue = new ConcurrentQueue<IWorkItem>();
        /// <summary>
        /// Set by every enqueue and by Dispose to wake the worker; reset by the worker after each
        /// wake-up.
        /// </summary>
        private readonly ManualResetEventSlim _QueueAvailableSignal = new ManualResetEventSlim();
        /// <summary>
        /// Set once by Dispose and never reset; checked by the worker and by every QueueWorkItem
        /// overload.
        /// </summary>
        private readonly ManualResetEventSlim _ShutdownSignal = new ManualResetEventSlim();

        /// <summary>
        ///     Queues an action to run on the asynchronous thread.
        /// </summary>
        /// <param name="work">The work to queue onto our <see cref="ConcurrentQueue{T}" />.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>A <see cref="Task" /> representing the action.</returns>
        /// <exception cref="InvalidOperationException">We have already shut-down.</exception>
        public Task QueueWorkItem(Action work, CancellationToken cancellationToken = default)
        {
            // Rejects work after Dispose by throwing InvalidOperationException with an
            // ObjectDisposedException as its inner exception; the same check opens every overload.
            if (_ShutdownSignal.IsSet)
            {
                throw new InvalidOperationException("Queue is no longer active.",
                    new ObjectDisposedException("Async Worker Thread"));
            }

            // The Action is wrapped as a Func<bool> returning true so the same WorkItem type
            // serves both delegate kinds; the Task<bool> it produces is returned as a plain Task.
            var workItem =
                new WorkItem<bool>(() =>
                {
                    work();
                    return true;
                },
                    cancellationToken);

            // The item is enqueued before the event is set, so when the worker wakes it finds the
            // item.
            _Queue.Enqueue(workItem);
            _QueueAvailableSignal.Set();
            return workItem.Task;
        }

        /// <summary>
        ///     Queues a function to run on the asynchronous thread.
        /// </summary>
        /// <typeparam name="TResult">The type of the result from the task</typeparam>
        /// <param name="work">The work to queue onto our <see cref="ConcurrentQueue{T}" />.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>A <see cref="Task" /> representing the function.</returns>
        /// <exception cref="InvalidOperationException">We have already shut-down.</exception>
        public Task<TResult> QueueWorkItem<TResult>(Func<TResult> work, CancellationToken cancellationToken = default)
        {
            if (_ShutdownSignal.IsSet)
            {
                throw new InvalidOperationException("Queue is no longer active.",
                    new ObjectDisposedException("Async Worker Thread"));
            }

            var workItem = new WorkItem<TResult>(work, cancellationToken);

            _Queue.Enqueue(workItem);
            _QueueAvailableSignal.Set();
            return workItem.Task;
        }

        /// <summary>
        ///     Queues a function to run on the asynchronous thread.
        /// </summary>
        /// <param name="work">The work to queue onto our <see cref="ConcurrentQueue{T}" />.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>A <see cref="Task" /> representing the task.</returns>
        /// <exception cref="InvalidOperationException">We have already shut-down.</exception>
        public Task QueueWorkItem(Func<Task> work, CancellationToken cancellationToken = default)
        {
            if (_ShutdownSignal.IsSet)
            {
                throw new InvalidOperationException("Queue is no longer active.",
                    new ObjectDisposedException("Async Worker Thread"));
            }

            // The async lambda lets the same AsyncWorkItem type serve work without a result. The
            // worker only calls the delegate until it returns its task, so after the first
            // incomplete await the worker moves on to the next item while this one is still
            // pending.
            var workItem =
                new AsyncWorkItem<bool>(async () =>
                {
                    await work();
                    return true;
                },
                    cancellationToken);

            _Queue.Enqueue(workItem);
            _QueueAvailableSignal.Set();

            return workItem.Task;
        }

        /// <summary>
        ///     Queues a function to run on the asynchronous thread.
        /// </summary>
        /// <typeparam name="TResult">The type of the result from the task</typeparam>
        /// <param name="work">The work to queue onto our <see cref="ConcurrentQueue{T}" />.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>A <see cref="Task" /> representing the task.</returns>
        /// <exception cref="InvalidOperationException">We have already shut-down.</exception>
        public Task<TResult> QueueWorkItem<TResult>(Func<Task<TResult>> work, CancellationToken cancellationToken = default)
        {
            if (_ShutdownSignal.IsSet)
            {
                throw new InvalidOperationException("Queue is no longer active.",
                    new ObjectDisposedException("Async Worker Thread"));
            }

            var workItem = new AsyncWorkItem<TResult>(work, cancellationToken);

            _Queue.Enqueue(workItem);
            _QueueAvailableSignal.Set();

            return workItem.Task;
        }

        /// <summary>
        /// Finalizes an instance of <see cref="AsyncWorkerThread"/>.
        /// </summary>
        ~AsyncWorkerThread()
        {
            Dispose(false);
        }

        /// <summary>
        ///     This is used to set <see cref="_ShutdownSignal" /> immediately and then allow any current work to finish before
        ///     calling <see cref="IDisposable.Dispose" /> on all of the items.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="isDisposing">
        ///     <c>true</c> to release both managed and unmanaged resources; <c>false</c> to
        ///     release only unmanaged resources.
        /// </param>
        /// <remarks>This is left as overridable for subclasses if more resources need to be cleaned up.</remarks>
        protected virtual void Dispose(bool isDisposing)
        {
            // Shutdown is set before the wake-up event so the woken worker sees it on its next
            // check and cancels what is left, while an item already running is allowed to finish.
            // Both the Dispose method and the finalizer end up here.
            _ShutdownSignal.Set();
            _QueueAvailableSignal.Set();
        }

        private interface IWorkItem : IDisposable
        {
            void Run();
        }

        private sealed class WorkItem<TResult> : IWorkItem
        {
            private readonly Func<TResult> _Work;
            private readonly TaskCompletionSource<TResult> _Tcs;
            private readonly CancellationToken _CancellationToken;

            public WorkItem(Func<TResult> work, CancellationToken cancellationToken)
            {
                _Work = work;
                _CancellationToken = cancellationToken;
                _Tcs = new TaskCompletionSource<TResult>();
            }

            public Task<TResult> Task => _Tcs.Task;

            public void Run()
            {
                try
                {
                    // The token is read only when the item is dequeued. A token canceled
                    // beforehand gives a canceled task without calling the work, while
                    // cancellation after the work starts is not observed.
                    var cancellationToken = _CancellationToken;
                    if (cancellationToken.IsCancellationRequested)
                    {
                        _Tcs.SetCanceled();
                    }
                    else
                    {
                        var result = _Work();
                        _Tcs.SetResult(result);
                    }
                }
                // ReSharper disable once CatchAllClause
                catch (Exception ex)
                {
                    // Any exception from the work faults the returned task instead of escaping to
                    // the worker loop, so one failing item does not stop later ones.
                    _Tcs.SetException(ex);
                }
            }

            public void Dispose()
            {
                // TrySetCanceled does nothing when the item has already completed, so disposing a
                // finished item leaves its outcome intact.
                _Tcs.TrySetCanceled();
            }
        }

        private sealed class AsyncWorkItem<TResult> : IWorkItem
        {
            private readonly Func<Task<TResult>> _Work;
            private readonly TaskCompletionSource<TResult> _Tcs;
            private readonly CancellationToken _CancellationToken;

            public AsyncWorkItem(Func<Task<TResult>> work, CancellationToken cancellationToken)
            {
                _Work = work;
                _CancellationToken = cancellationToken;
                _Tcs = new TaskCompletionSource<TResult>();
            }

            public Task<TResult> Task => _Tcs.Task;

            public void Run()
            {
                try
                {
                    var cancellationToken = _CancellationToken;
                    if (cancellationToken.IsCancellationRequested)
                    {
                        _Tcs.SetCanceled();
                    }
                    else
                    {
                        // Calling the delegate starts the work on the worker thread. If the
                        // delegate throws before returning a task, or returns null so ContinueWith
                        // throws NullReferenceException, the catch below faults the result.
                        var workTask = _Work();
                        // Three continuations filter by final state, so exactly one of them runs
                        // and completes the TaskCompletionSource; the other two are canceled by
                        // their options.
                        workTask
                            .ContinueWith(task =>
                            {
                                _Tcs.SetResult(task.Result);
                            }, TaskContinuationOptions.OnlyOnRanToCompletion);
                        workTask
                            .ContinueWith(task =>
                            {
                                _Tcs.SetCanceled();
                            }, TaskContinuationOptions.OnlyOnCanceled);
                        workTask
                            .ContinueWith(task =>
                            {
                                var aggregateException = task.Exception;
                                // The first inner exception is unwrapped so awaiting the returned
                                // task throws the original exception rather than a nested
                                // AggregateException; the fallbacks apply only when no inner
                                // exception is found.
                                var exception = aggregateException?.InnerExceptions?.FirstOrDefault()
                                    ?? (task.Exception ?? new Exception());
                                _Tcs.SetException(exception);
                            }, TaskContinuationOptions.OnlyOnFaulted);
                    }
                }
                // ReSharper disable once CatchAllClause
                catch (Exception ex)
                {
                    _Tcs.SetException(ex);
                }
            }

            public void Dispose()
            {
                _Tcs.TrySetCanceled();
            }
        }
    }
}
