/*
 * A TaskScheduler that runs every task it is given on one dedicated background thread, started in
 * the constructor with an optional apartment state. QueueTask appends to a linked list under a
 * lock and sets a ManualResetEventSlim. The worker loop drains the list front to back, executes
 * each task, then waits on the event and resets it. Inline execution is allowed only on that
 * worker thread, and a queued task is taken out of the list first. Stop only raises a flag that
 * the loop reads at the top of each pass.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace MelmeRix.Threading
{
    /// <summary>A TaskScheduler that bases the threads where tasks are scheduled and excuted to a dedicated background thread</summary>
    public class SingleBackgroundThreadBoundTaskScheduler : TaskScheduler
    {
        [NotNull] private readonly Thread _Thread;

        /// <summary>
        /// Read by the worker only at the top of its loop. The worker is usually parked on the
        /// signal, so after Stop it exits when the next QueueTask wakes it, without running that
        /// task.
        /// </summary>
        private bool _IsStoppRequested;
        /// <summary>
        /// Shared by the caller threads and the worker. Every read or change happens under a lock
        /// on this list, which also serves as the monitor object.
        /// </summary>
        [NotNull] private readonly LinkedList<Task> _Queue = new LinkedList<Task>();
        [NotNull] private readonly ManualResetEventSlim _QueueAvailableSignal = new ManualResetEventSlim(false);

        /// <summary>
        /// IsBackground is set so this thread does not keep the process alive. The apartment state
        /// must be set before Start, which is why it comes first.
        /// </summary>
        public SingleBackgroundThreadBoundTaskScheduler([CanBeNull] ApartmentState? apartmentState = null)
        {
            _Thread = new Thread(Process) { IsBackground = true };
            if (apartmentState.HasValue)
                _Thread.SetApartmentState(apartmentState.Value);

            _Thread.Start();
        }

        /// <summary>
        /// Tells the TPL that at most one task from this scheduler runs at a time, matching the
        /// single worker thread.
        /// </summary>
        public override int MaximumConcurrencyLevel { get { return 1; } }

        /// <summary> Stopps the background thread that is handleing tasks queued to the scheduler</summary>
        /// <remarks>
        /// WARNING: 
        /// Once this flag is raised the thread will stop execution after its current pass over the queue.
        /// Any tasks that will be added THEREAFTER!!!! (basically - everything you've ever tied it to) will be STUCK!!!!
        /// </remarks>
        [Obsolete("This will leave all queued tasks in limbo! Do not use unless you really know what you're doing.")]
        public void Stop()
        {
            _IsStoppRequested = true;
        }

        private void Process()
        {
            while (true)
            {
                // quit the thread if stop was ordered. 
                if (_IsStoppRequested)
                    break;

                // The lock is held only to read the front task, not while it runs, so other
                // threads calling QueueTask never wait for a task, and the Count check picks up
                // tasks queued meanwhile in the same pass.
                while (true)
                {
                    Task task;
                    lock (_Queue)
                    {
                        if (_Queue.Count == 0)
                            break;
                        task = _Queue.First.Value;
                    }
                    // TryDequeue removes the front task before it runs, so a task is never
                    // executed twice and the loop always moves forward.
                    if (TryDequeue(task))
                        TryExecuteTask(task);
                }

                // Reset comes before the next drain, so a task queued between Wait returning and
                // Reset is still found on the following pass.
                _QueueAvailableSignal.Wait();
                _QueueAvailableSignal.Reset();
            }
        }

        protected override void QueueTask(Task task)
        {
            lock (_Queue)
            {
                _Queue.AddLast(task);
            }

            // Set is called outside the lock, which lets the worker wake even while another pass
            // is in progress.
            _QueueAvailableSignal.Set();
        }

        protected override bool TryDequeue(Task task)
        {
            lock (_Queue)
            {
                return _Queue.Remove(task);
            }
        }

        /// <summary>
        /// Returning false on any other thread makes the TPL queue the task instead, so every task
        /// runs on the worker thread.
        /// </summary>
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            if (Thread.CurrentThread != _Thread)
                return false;

            // A task that was already queued must be removed first, otherwise the worker loop
            // would run it again. If another thread already took it out, inline execution is
            // refused.
            if (taskWasPreviouslyQueued)
            {
                if (!TryDequeue(task))
                    return false;
            }

            return TryExecuteTask(task);
        }

        /// <summary>
        /// The lock is released in the finally block before the caller enumerates. The returned
        /// object is the live _Queue list itself, not a copy.
        /// </summary>
        protected override IEnumerable<Task> GetScheduledTasks()
        {
            var lockTaken = false;
            try
            {
                Monitor.Enter(_Queue, ref lockTaken);
                if (lockTaken)
                    return _Queue;
                else throw new InvalidOperationException();
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_Queue);
            }
        }
    }
}
