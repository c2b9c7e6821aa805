/*
 * Turns a CancellationToken into a task that ends in the canceled state when the token is
 * canceled, so cancellation can be combined with other tasks, for instance through Task.WhenAny.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MelmeRix.Threading
{
    /// <summary>
    ///     Extensions for <see cref="CancellationToken" />
    /// </summary>
    public static class CancellationTokenExtensions
    {
        /// <summary>
        ///     Converts the cancellation token into either <see cref="TaskEx.Never" /> or a task that is cancelled when
        ///     the <see cref="CancellationToken" /> is cancelled.
        /// </summary>
        /// <param name="cancellationToken">The <see cref="CancellationToken" /> to convert.</param>
        /// <returns>
        ///     Either <see cref="TaskEx.Never" /> if the cancellation token cannot be cancelled (<see cref="CancellationToken.CanBeCanceled" /> is <see langword="false" />), or a <see cref="Task" />
        ///     that is cancelled once the token is cancelled
        ///     if the token has not yet been canceled [i.e., its <see cref="CancellationToken.CanBeCanceled" /> is <see langword="true" />  but its <see cref="CancellationToken.IsCancellationRequested" /> is <see langword="false" /> ],
        ///     else the <see cref="TaskEx.Cancelled" />
        ///     if already cancelled.
        /// </returns>
        /// <remarks>
        /// Task semaphores don't have waits with cancellation tokens, but a normal
        /// <see cref="SemaphoreSlim.WaitAsync(CancellationToken)" /> can be paired with the task returned here.
        /// </remarks>
        public static Task AsTask(this CancellationToken cancellationToken)
        {
            // A token that can never be canceled, such as default(CancellationToken), maps to
            // TaskEx.Never without registering anything.
            if (!cancellationToken.CanBeCanceled)
            {
                return TaskEx.Never;
            }

            // An already canceled token maps straight to TaskEx.Cancelled, since a callback
            // registered now would run immediately anyway.
            if (cancellationToken.IsCancellationRequested)
            {
                return TaskEx.Cancelled;
            }

            // The registered callback uses TrySetCanceled and runs without the synchronization
            // context (false), on the thread that cancels the token. For example, cts.Cancel() on
            // any thread moves the returned task to Canceled right away.
            var tcs = new TaskCompletionSource<bool>();

            // ReSharper disable once ImplicitlyCapturedClosure
            cancellationToken.Register(() => tcs.TrySetCanceled(), false);

            return tcs.Task;
        }
    }
}
