/*
 * Wraps a task supplied by a subclass through TaskCore and turns its completion into
 * PropertyChanged notifications for data binding. Every status property reads through Task, which
 * first forces a lazily built completion hook. That hook is a continuation which, once the task
 * ends, raises Status, IsCompleted and IsNotCompleted, and then exactly one of the canceled,
 * faulted or successful notifications. The hook captures the synchronization context of the thread
 * that first reads Task or Completed, so the events are raised on that thread's context; when
 * binding, that first access should come from the UI thread. Subclasses extend the notifications
 * by overriding the OnX methods and reusing the shared event argument instances.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MelmeRix.Threading
{
    /// <summary>
    ///     A base class for creating a specific asynchronous operations ("tasks", "promises", "futures").
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         This is intended to be data bound to the UI. It provides properties for status notifications and exception
    ///         handling.
    ///     </para>
    /// <para>This is the "non-generic version" - in that there is no type specified for the eventual result upon completion. Use <see cref="AsyncOperationBase{T}"/> if a result type is needed.</para>
    /// </remarks>
    public abstract class AsyncOperationBase : IAsyncOperation, INotifyPropertyChanged
    {
        /// <summary>
        ///     General initialization.
        /// </summary>
        protected AsyncOperationBase()
        {
            // The hook is wrapped in Lazy rather than built here because GenerateCompletionHook
            // reads the abstract TaskCore, which a subclass may not be ready to supply until its
            // own constructor has run. Lazy's default mode runs the factory at most once even when
            // several threads race for Value, so only one continuation is ever attached.
            _Completed = new Lazy<Task>(GenerateCompletionHook);
        }

        /// <summary>
        ///     Task representing the asynchronous operation, once it is started.
        /// </summary>
        /// <value>The task.</value>
        /// <seealso cref="Completed" />
        public Task Task
        {
            get
            {
                // Reading Task is enough to attach the hook, so a binding that only reads Status
                // or IsCompleted still receives change notifications later.
                EnsureCompletionHook();
                return TaskCore;
            }
        }

        /// <summary>
        ///     A <see cref="Task" /> which completes after (a) the <see cref="Task" /> has run to completion; and (b) the
        ///     <see cref="Task.Status" /> has been updated and reported by the <see cref="PropertyChanged" />.
        /// </summary>
        /// <value>The completed.</value>
        /// <remarks>
        ///     <para>
        ///         The completion hook should be generated as soon as the operation starts. The <see cref="Task.Status" />
        ///         should not be checked until the task has been given a chance to complete, which may cause a spurious
        ///         <see cref="INotifyPropertyChanged.PropertyChanged" /> event later. The task can, however, safely await the
        ///         completion hook.
        ///     </para>
        /// </remarks>
        public Task Completed
        {
            // Reading Completed also triggers hook creation, so awaiting it without ever touching
            // Task is enough to get the notifications raised.
            get { return _Completed.Value; }
        }

        /// <summary>
        ///     The status for the <see cref="Task" />. This
        ///     always returns the current value.
        /// </summary>
        public TaskStatus Status
        {
            // Like every status property below, this goes through Task and so requires TaskCore to
            // return a non-null task; with a null task the member access throws
            // NullReferenceException.
            get { return Task.Status; }
        }

        /// <summary>
        ///     Whether the <see cref="Task" /> has completed in one of the following means: successfully, cancelled, or faulted.
        /// </summary>
        /// <value><c>true</c> if this the <see cref="Task" /> has completed in one of the following means: successfully, cancelled, or faulted; otherwise, <c>false</c>.</value>
        public bool IsCompleted
        {
            get { return Task.IsCompleted; }
        }

        /// <summary>
        ///     Whether the <see cref="Task" /> has not completed. This is
        ///     essentially the inverse of <c> IsCompleted</c>.
        /// </summary>
        public bool IsNotCompleted
        {
            get { return !Task.IsCompleted; }
        }

        /// <summary>
        ///     Whether the <see cref="Task" /> has completed run to completion (i.e.,
        ///     it will not be in a state of faulted or cancelled).
        /// </summary>
        public bool IsCompletedSuccessfully
        {
            // Only RanToCompletion counts, so a task that is canceled or faulted reports true for
            // IsCompleted but false here.
            get { return Task.Status == TaskStatus.RanToCompletion; }
        }

        /// <summary>
        ///     Whether the <see cref="Task" /> has been cancelled.
        /// </summary>
        public bool IsCancelled
        {
            get { return Task.IsCanceled; }
        }

        /// <summary>
        ///     Whether <see cref="Task" /> is in the faulted state,
        ///     meaning it completed due to an unhandled exception.
        /// </summary>
        public bool IsFaulted
        {
            get { return Task.IsFaulted; }
        }

        /// <summary>
        ///     If the <see cref="IsFaulted" />, the exceptions that caused the <see cref="Task" /> to end. If the <see cref="Task" />
        ///     is running, cancelled or ended successfully, this will return <see langword="null" />.
        /// </summary>
        /// <value>The exception.</value>
        public AggregateException Exception
        {
            get { return Task.Exception; }
        }

        /// <summary>
        ///     Returns the actual exception from <see cref="Exception" /> by returning its
        ///     <see cref="Exception.InnerException" /> . If none, returns
        ///     <see langword="null" />.
        /// </summary>
        /// <value>The actual exception.</value>
        /// <seealso cref="Exception" />
        public Exception ActualException
        {
            get
            {
                var exception = Exception;
                // AggregateException.InnerException is the first of its InnerExceptions, so for a
                // task faulted by a single thrown exception this yields that exception itself. For
                // example, a work delegate that throws InvalidOperationException gives an
                // AggregateException in Exception and the InvalidOperationException here.
                return exception != null
                    ? exception.InnerException
                    : null;
            }
        }

        /// <summary>
        ///     Called to notify us that <see cref="Task" /> has run to completion, with no indication as to whether this was a
        ///     success, fault, or cancelled. Notifies listeners that <see cref="Status" /> has invalidated.
        /// </summary>
        protected virtual void OnCompleted()
        {
            // Raised first for every outcome, before the outcome-specific notification, because
            // these three properties change whichever way the task ended.
            OnPropertyChanged(this,
                PropertyChangedEventArgsStatus,
                PropertyChangedEventArgsIsCompleted,
                PropertyChangedEventArgsIsNotCompleted);
        }

        /// <summary>
        ///     Called to notify us that <see cref="Task" /> has run to completion in the canceled state. Notifies listeners
        ///     that <see cref="IsCancelled" /> has changed.
        /// </summary>
        protected virtual void OnCanceled()
        {
            OnPropertyChanged(this, PropertyChangedEventArgsIsCancelled);
        }

        /// <summary>
        ///     Called to notify us that <see cref="Task" /> has run to completion in the faulted state. Notifies listeners
        ///     that <see cref="IsFaulted" /> and <see cref="Exception" /> have changed.
        /// </summary>
        protected virtual void OnFaulted()
        {
            // ActualException is notified together with Exception because it is derived from it
            // and changes at the same moment.
            OnPropertyChanged(this,
                PropertyChangedEventArgsIsFaulted,
                PropertyChangedEventArgsException,
                PropertyChangedEventArgsActualException);
        }

        /// <summary>
        ///     Called to notify us that <see cref="Task" /> has run to completion in a successful state. Notifies
        ///     listeners that <see cref="IsCompletedSuccessfully" /> has changed.
        /// </summary>
        protected virtual void OnCompletedSuccessfully()
        {
            OnPropertyChanged(this, PropertyChangedEventArgsIsCompletedSuccessfully);
        }

        /// <summary>
        ///     Forces the hook to exist, if it's the first time we've queried it.  Ensures the hook is initialized - you have to
        ///     reference,
        ///     not just ignore the value.
        /// </summary>
        protected void EnsureCompletionHook()
        {
            // The discard assignment exists only to evaluate Lazy.Value; the resulting task stays
            // inside the Lazy and is not needed here.
            _ = _Completed.Value;
        }

        /// <summary>
        ///     Verifies the <see cref="PropertyChanged" /> is not <see langword="null" /> and raises it with the parameter values.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="PropertyChangedEventArgs" /> instances containing the event data.</param>
        /// <seealso cref="PropertyChanged" />
        protected virtual void OnPropertyChanged(object sender, params PropertyChangedEventArgs[] args)
        {
            // The handler is copied to a local first so that a subscriber removing itself on
            // another thread between the null check and the call cannot turn the delegate null
            // under us.
            var eventHandler = PropertyChanged;
            if (eventHandler == null)
            {
                return;
            }

            // One event is raised per argument, in the order given, so listeners see Status before
            // IsCompleted when OnCompleted passes them in that order; an empty array raises
            // nothing.
            foreach (var e in args)
            {
                // Each listener runs synchronously on the calling thread; an exception from a
                // listener stops the remaining arguments from being raised.
                eventHandler(sender, e);
            }
        }

        #region Property-Changed Notification Arguments for Subclasses

        /// <summary>
        ///     Slot for subclasses to save allocations
        /// </summary>
        protected static readonly PropertyChangedEventArgs PropertyChangedEventArgsValue =
            new PropertyChangedEventArgs("Value");

        /// <summary>
        ///     Slot for subclasses to save allocations
        /// </summary>
        protected static readonly PropertyChangedEventArgs PropertyChangedEventArgsStatus =
            new PropertyChangedEventArgs("Status");

        /// <summary>
        ///     Slot for subclasses to save allocations
        /// </summary>
        protected static readonly PropertyChangedEventArgs PropertyChangedEventArgsIsCompleted =
            new PropertyChangedEventArgs("IsCompleted");

        /// <summary>
        ///     Slot for subclasses to save allocations
        /// </summary>
        protected static readonly PropertyChangedEventArgs PropertyChangedEventArgsIsNotCompleted =
            new PropertyChangedEventArgs("IsNotCompleted");

        /// <summary>
        ///     Slot for subclasses to save allocations
        /// </summary>
        protected static readonly PropertyChangedEventArgs PropertyChangedEventArgsIsCompletedSuccessfully =
            new PropertyChangedEventArgs("IsCompletedSuccessfully");

        /// <summary>
        ///     Slot for subclasses to save allocations
        /// </summary>
        protected static readonly PropertyChangedEventArgs PropertyChangedEventArgsIsCancelled =
            new PropertyChangedEventArgs("IsCancelled");

        /// <summary>
        ///     Slot for subclasses to save allocations
        /// </summary>
        protected static readonly PropertyChangedEventArgs PropertyChangedEventArgsIsFaulted =
            new PropertyChangedEventArgs("IsFaulted");

        /// <summary>
        ///     Slot for subclasses to save allocations
        /// </summary>
        protected static readonly PropertyChangedEventArgs PropertyChangedEventArgsException =
            new PropertyChangedEventArgs("Exception");

        /// <summary>
        ///     Slot for subclasses to save allocations
        /// </summary>
        protected static readonly PropertyChangedEventArgs PropertyChangedEventArgsActualException =
            new PropertyChangedEventArgs("ActualException");

        #endregion Property-Changed Notification Arguments for Subclasses

        /// <summary>
        ///     Returns the <see cref="Task" /> to use for <see cref="Task" />
        ///     .
        /// </summary>
        protected abstract Task TaskCore { get; }

        /// <summary>
        ///     Creates a new task running to initialize the <see cref="Completed" />.
        /// </summary>
        /// <returns>Task.</returns>
        /// <remarks>
        ///     <para>
        ///         The hook is created lazily, the first time <see cref="Task" /> or <see cref="Completed" /> is accessed.
        ///     </para>
        /// </remarks>
        protected virtual Task GenerateCompletionHook()
        {
            // Called once by the Lazy, on whichever thread first reads Task or Completed.
            var innerTask = TaskCore;
            if (innerTask == null || innerTask.IsCompleted)
            {
                // A null or already finished task gets no continuation, because its properties
                // already hold final values when first read and there is nothing to announce.
                // Completed then becomes that same task, or null.
                return innerTask;
            }

            // If the current context exists, the completion hook should run in that context. 
            // Otherwise, the current task scheduler is used.
            var scheduler = SynchronizationContext.Current == null
                ? TaskScheduler.Current
                : TaskScheduler.FromCurrentSynchronizationContext();

            // The continuation is scheduled on the context captured above, so PropertyChanged
            // reaches UI bindings on their own thread. CancellationToken.None keeps the
            // continuation from being canceled, and ExecuteSynchronously lets it run inline on the
            // thread that completes the task when the scheduler allows it. The returned
            // continuation is what Completed exposes, which is why Completed only finishes after
            // all notifications have been raised; if a handler throws, Completed ends faulted
            // instead.
            return innerTask.ContinueWith(t =>
            {
                // OnCompleted invalidates IsCompleted
                OnCompleted();

                // Canceled is tested before faulted, and the final else covers RanToCompletion,
                // since a finished task is in exactly one of these three states.
                if (t.IsCanceled)
                {
                    OnCanceled();
                }
                else if (t.IsFaulted)
                {
                    OnFaulted();
                }
                else
                {
                    OnCompletedSuccessfully();
                }
            },
                CancellationToken.None,
                TaskContinuationOptions.ExecuteSynchronously,
                scheduler);
        }

        /// <summary>
        ///     Occurs when a property value changes.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This notification is triggered by the status of <see cref="Task"/>, but
        /// should not itself be triggered by this instance starting <see cref="Task"/> running upon construction.
        /// </para>
        /// </remarks>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Holds the completion hook; it is created in the constructor and never replaced, so
        /// Completed always returns the same task.
        /// </summary>
        private readonly Lazy<Task> _Completed;
    }
}
