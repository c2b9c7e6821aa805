/*
 * Provides shared, pre-built tasks in fixed states (completed, never completing, cancelled) plus
 * helpers that build faulted tasks or stand in a completed task for a null one. The non-generic
 * TaskEx covers plain Task and Task<bool>. TaskEx<T> keeps a separate set of static tasks for each
 * type argument. Each faulted or cancelled task is made by creating a TaskCompletionSource and
 * setting its final state at once.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using MelmeRix.Validation;

// ReSharper disable once CheckNamespace
namespace MelmeRix.Threading
{
    [PublicAPI]
    public static class TaskEx
    {
        /// <summary>
        /// Must be a method because a field initializer cannot call SetCanceled. It runs when the
        /// statics are initialized, in declaration order with Empty and Never.
        /// </summary>
        private static Task CreateCancelled()
        {
            var tcs = new TaskCompletionSource<object>();
            tcs.SetCanceled();

            return tcs.Task;
        }
        /// <summary>
        /// Task.Delay(0) returns a task that has already completed, so awaiting Empty continues
        /// without waiting.
        /// </summary>
        public static readonly Task Empty = Task.Delay(0);
        /// <summary>
        /// Nothing ever completes this source, so anything awaiting Never waits for good. The
        /// single instance is shared by every caller.
        /// </summary>
        public static readonly Task Never = new TaskCompletionSource<object>().Task;
        public static readonly Task Cancelled = CreateCancelled();

        /// <summary>
        /// A fresh faulted task is built on each call. Awaiting it rethrows the given exception.
        /// </summary>
        public static Task FromException([NotNull] Exception exception)
        {
            var tcs = new TaskCompletionSource<object>();
            tcs.SetException(exception);

            return tcs.Task;
        }

        public static Task<T> FromException<T>([NotNull] Exception exception)
        {
            var tcs = new TaskCompletionSource<T>();
            tcs.SetException(exception);

            return tcs.Task;
        }

        [NotNull, ContractAnnotation("=> NotNull")]
        public static Task Coalesced([CanBeNull] Task task)
        {
            return task ?? Empty;
        }

        /// <summary>
        /// Unlike the non-generic Coalesced, this allocates a new completed task each time task is
        /// null, carrying defaultValue as its result.
        /// </summary>
        [NotNull, ContractAnnotation("=> NotNull")]
        public static Task<T> Coalesced<T>([CanBeNull] Task<T> task, T defaultValue = default(T))
        {
            return task ?? Task.FromResult(defaultValue);
        }

        public static readonly Task<bool> True = Task.FromResult(true);
        public static readonly Task<bool> False = Task.FromResult(false);
    }

    [PublicAPI]
    public static class TaskEx<T>
    {
        private static Task<T> CreateCancelled()
        {
            var tcs = new TaskCompletionSource<T>();
            tcs.SetCanceled();

            return tcs.Task;
        }

        /// <summary>
        /// Each closed type gets its own statics: TaskEx&lt;int&gt;.Empty yields 0 and
        /// TaskEx&lt;string&gt;.Empty yields null.
        /// </summary>
        public static readonly Task<T> Empty = Task.FromResult(default(T));

        public static readonly Task<T> Never = new TaskCompletionSource<T>().Task;
        public static readonly Task<T> Cancelled = CreateCancelled();
    }
}
