/*
 * Abstraction over a view that view models call into. It reports load and error state, lets
 * callers await loading, and runs delegates through SynchronizeExecuteAsync. Those overloads hand
 * the delegate this view delegate plus up to two extra arguments, passed in as given. As<T> asks
 * for the delegate as a reference type T.
 */
namespace MelmeRix.Mvvm.Infrastructure
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IViewDelegate
    {
        bool HasErrors { get; }

        bool IsLoaded { get; }

        Task EnsureLoadedAsync(CancellationToken cancellationToken = default(CancellationToken));

        [Obsolete("Use Task.Yield instead. Do not use this unless you are 100% certain you need this. Remember Application.DoEvents()... I hope we've moved past that!")]
        Task BarrierAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task SynchronizeExecuteAsync(Action<IViewDelegate> @delegate, CancellationToken cancellationToken = default(CancellationToken));

        Task SynchronizeExecuteAsync<T>(Action<IViewDelegate, T> @delegate, T arg, CancellationToken cancellationToken = default(CancellationToken));

        Task SynchronizeExecuteAsync<T1, T2>(Action<IViewDelegate, T1, T2> @delegate, T1 arg1, T2 arg2, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Unlike the other overloads, the delegate here receives no view delegate, and its result
        /// comes back through the task.
        /// </summary>
        Task<T> SynchronizeExecuteAsync<T>(Func<T> @delegate, CancellationToken cancellationToken = default(CancellationToken));

        T As<T>()
            where T : class;
    }
}
