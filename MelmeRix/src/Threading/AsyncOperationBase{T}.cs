/*
 * Adds a typed result to AsyncOperationBase. A subclass supplies a Task<T> through TaskCore2,
 * which also backs the untyped TaskCore, so both views share one task and one completion hook.
 * Value exposes the result without blocking, and a successful finish additionally notifies Value.
 */
using System.Threading.Tasks;

namespace MelmeRix.Threading
{
    /// <summary>
    ///     A base class for creating a specific asynchronous operations ("tasks", "promises", "futures") that
    ///     returns values.
    /// </summary>
    /// <typeparam name="T">The type of the value returned.</typeparam>
    /// <remarks>
    ///     <para>
    ///         This is intended to be data bound to the UI. It provides properties for status notifications and exception
    ///         handling.
    ///     </para>
    ///     <para>This is a strongly typed version that supports the <see cref="Value" /> property.</para>
    /// </remarks>
    public abstract class AsyncOperationBase<T> : AsyncOperationBase, IAsyncOperation<T>
    {
        /// <summary>
        ///     Task representing the asynchronous operation, once it is started.
        /// </summary>
        /// <value>The task.</value>
        /// <seealso cref="AsyncOperationBase.Completed" />
        public new Task<T> Task
        {
            get
            {
                // Hiding the base Task with a typed one keeps the same rule: reading it attaches
                // the completion hook before the task is returned.
                EnsureCompletionHook();
                return TaskCore2;
            }
        }

        /// <summary>
        ///     Returns the <see cref="Task" /> to use for <see cref="Task" />
        ///     .
        /// </summary>
        protected override Task TaskCore
        {
            // Routing the base accessor here means subclasses implement only TaskCore2, and the
            // base class hooks the same task they supply.
            get { return TaskCore2; }
        }

        /// <summary>
        ///     Returns the <see cref="Task" /> to use for <see cref="Task" />
        ///     .
        /// </summary>
        protected abstract Task<T> TaskCore2 { get; }

        /// <summary>
        ///     The resulting value from the asynchronous operation. It will be the default value if it has not completed, or if the
        ///     <see cref="TaskCore" />
        ///     has not completed successfully.
        /// </summary>
        /// <value>The value.</value>
        public T Value
        {
            // Result is read only in RanToCompletion, so this never blocks on a running task or
            // throws for a faulted or canceled one. For example, an unfinished Task<int> yields 0
            // and a faulted Task<string> yields null.
            get { return Task.Status == TaskStatus.RanToCompletion ? Task.Result : default(T); }
        }

        /// <summary>
        ///     Called to notify us that <see cref="AsyncOperationBase.Task" /> has run to completion in a successful state. Notifies
        ///     listeners that <see cref="Value" /> and <see cref="AsyncOperationBase.IsCompletedSuccessfully" /> has changed.
        /// </summary>
        protected override void OnCompletedSuccessfully()
        {
            base.OnCompletedSuccessfully();
            OnPropertyChanged(this, PropertyChangedEventArgsValue);
        }
    }
}
