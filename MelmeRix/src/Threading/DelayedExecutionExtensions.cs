/*
 * Runs an action once after a delay, on a thread-pool timer callback, and returns a handle whose
 * Dispose cancels the run if it has not fired yet. InvokeOn converts an absolute local time to a
 * delay and defers to InvokeAfter.
 */
using System;
using System.Threading;
using MelmeRix.Validation;

namespace MelmeRix.Threading
{
    /// <summary>
    ///     Provides support for delayed execution. It queues an <see cref="Action" />
    ///     to execute after a certain amount of time has elapsed. The queued operation can be cancelled with the returned
    ///     <see cref="IDelayedExecution" />, an <see cref="IDisposable" />
    ///     object.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         This will run the method on a free threadpool <see cref="Thread" />.
    ///     </para>
    /// </remarks>
    [Obsolete("Use async and Task.Delay(...)")]
    public static class DelayedExecutionExtensions
    {
        /// <summary>
        ///     Executes an <see cref="Action" /> after a specified amount of time, and returns a <see cref="IDelayedExecution" />
        ///     that can be used to cancel the execution.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="delay">The delay.</param>
        /// <returns>
        ///     A <see cref="IDelayedExecution" /> object which can be used to cancel this operation, by calling it's
        ///     <see cref="IDisposable.Dispose" /> method.
        /// </returns>
        /// <seealso cref="InvokeOn(Action, DateTime)" />
        public static IDelayedExecution InvokeAfter(this Action action, TimeSpan delay)
        {
            ArgumentValidation.VerifyNotNull(action, nameof(action));

            var de = new DelayedExecution();
            // Timeout.InfiniteTimeSpan as the period makes the timer fire only once. The timer is
            // stored on the handle so that Dispose on the returned object can stop it.
            de.Timer = new Timer(_ =>
            {
                action();
                // Halt disposes the timer after the action returns, releasing it without the
                // caller having to dispose the handle.
                de.Halt();
            }, null, delay, Timeout.InfiniteTimeSpan);

            return de;
        }

        /// <summary>
        ///     Executes an <see cref="Action" /> after a specified moment, and returns a <see cref="IDelayedExecution" /> that can
        ///     be
        ///     used to cancel the execution.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="targetMoment">The time.</param>
        /// <returns>
        ///     A <see cref="IDelayedExecution" /> object which can be used to cancel this operation, by calling it's
        ///     <see cref="IDisposable.Dispose" /> method.
        /// </returns>
        /// <seealso cref="InvokeAfter(Action, TimeSpan)" />
        public static IDelayedExecution InvokeOn(this Action action, DateTime targetMoment)
        {
            // The delay is measured against DateTime.Now, and subtraction ignores DateTime.Kind,
            // so targetMoment should be local time; for example, a moment 30 seconds ahead becomes
            // a 30-second delay, and a moment already past runs the action at once.
            return InvokeAfter(action, (targetMoment - DateTime.Now).EnsureGreaterThanOrEquals(TimeSpan.Zero));
        }

        private sealed class DelayedExecution : IDelayedExecution
        {
            internal Timer Timer;

            /// <summary>
            /// Finalizes an instance of <see cref="DelayedExecution"/>.
            /// </summary>
            ~DelayedExecution()
            {
                Dispose(false);
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// The timer is disposed whether this is called from Dispose or from the finalizer; the
            /// flag is not consulted.
            /// </summary>
            private void Dispose(bool isDisposing)
            {
                // Timer is null-checked because the handle exists before the timer is assigned to
                // it.
                Timer?.Dispose();
            }

            public void Halt()
            {
                Dispose();
            }
        }
    }
}
