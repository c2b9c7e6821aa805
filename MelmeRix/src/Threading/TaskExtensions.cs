/*
 * Attaches callbacks to a task without the caller awaiting it, and wraps tasks through
 * AsyncOperation.Create. Then checks that at least one callback is given and starts an async void
 * helper. The helper awaits the task, then calls onCompleted, or calls onFaulted with whatever was
 * thrown. Because the helper uses a plain await, the callbacks resume on the
 * SynchronizationContext current when Then was called, if there is one.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using MelmeRix.Validation;

namespace MelmeRix.Threading
{
    [PublicAPI]
    public static class TaskExtensions
    {
        [NotNull]
        public static IAsyncOperation ToAsyncOperation([NotNull] this Task task)
        {
            return AsyncOperation.Create(task);
        }

        [NotNull]
        public static IAsyncOperation<T> ToAsyncOperation<T>([NotNull] this Task<T> task)
        {
            return AsyncOperation.Create(task);
        }

        public static void Then([NotNull] this Task task, [CanBeNull] Action onCompleted, [CanBeNull] Action<Exception> onFaulted = null)
        {
            task.VerifyNotNull("task");
            // Both callbacks null is rejected here, before the helper starts, so the caller gets
            // the exception synchronously.
            if (onCompleted == null && onFaulted == null)
                throw new ArgumentNullException("onCompleted", "At least one of the delegate actions has to be supplied (not null).");

            ThenActual(task, onCompleted, onFaulted);
        }

        /// <summary>
        /// Then returns as soon as this async void method reaches its first incomplete await. The
        /// caller gets no handle to the callbacks' completion.
        /// </summary>
        private static async void ThenActual([NotNull] Task task, [CanBeNull] Action onCompleted, [CanBeNull] Action<Exception> onFaulted)
        {
            try
            {
                // Awaiting a faulted task rethrows its first inner exception rather than an
                // AggregateException. A cancelled task throws an OperationCanceledException, which
                // also goes to onFaulted.
                await task;

                onCompleted?.Invoke();
            }
            catch (Exception ex)
            {
                // An exception thrown by onCompleted is caught here too and reported through
                // onFaulted. With onFaulted null, any exception ends here unreported.
                onFaulted?.Invoke(ex);
            }
        }

        public static void Then<T>([NotNull] this Task<T> task, [CanBeNull] Action<T> onCompleted, [CanBeNull] Action<Exception> onFaulted = null)
        {
            task.VerifyNotNull("task");
            if (onCompleted == null && onFaulted == null)
                throw new ArgumentNullException("onCompleted", "At least one of the delegate actions has to be supplied (not null).");

            ThenActual(task, onCompleted, onFaulted);
        }

        private static async void ThenActual<T>([NotNull] Task<T> task, [CanBeNull] Action<T> onCompleted, [CanBeNull] Action<Exception> onFaulted)
        {
            try
            {
                // The task's result is handed to onCompleted only when the await succeeds. A
                // faulted or cancelled task takes the same catch path as the non-generic helper.
                var result = await task;

                onCompleted?.Invoke(result);
            }
            catch (Exception ex)
            {
                onFaulted?.Invoke(ex);
            }
        }
    }
}
