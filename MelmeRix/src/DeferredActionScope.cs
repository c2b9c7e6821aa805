/*
 * Gathers actions while a piece of work runs and runs them when the scope is disposed, the last
 * queued first, like nested finally blocks. An asynchronous action is started on disposal and not
 * waited for: it may need the very thread that disposes the scope (a card's worker thread ends a
 * transaction that way). A second Dispose runs nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelmeRix.Validation;

namespace MelmeRix
{
    /// <summary>
    /// Runs the queued actions when disposed, in reverse order of queueing.
    /// </summary>
    public sealed class DeferredActionScope : IDisposable
    {
        private readonly Stack<Action> _Actions = new Stack<Action>();

        /// <summary>
        /// Queues an action to run on disposal.
        /// </summary>
        public void Queue(Action action)
        {
            action.VerifyNotNull(nameof(action));
            lock (_Actions)
                _Actions.Push(action);
        }

        /// <summary>
        /// Queues an asynchronous action to start on disposal. Its task is not awaited.
        /// </summary>
        public void Queue(Func<Task> action)
        {
            action.VerifyNotNull(nameof(action));
            Queue(() => { action(); });
        }

        /// <summary>
        /// Runs the queued actions, the last queued first.
        /// </summary>
        public void Dispose()
        {
            while (true)
            {
                Action action;
                lock (_Actions)
                {
                    if (_Actions.Count == 0)
                        return;
                    action = _Actions.Pop();
                }
                action();
            }
        }
    }
}
