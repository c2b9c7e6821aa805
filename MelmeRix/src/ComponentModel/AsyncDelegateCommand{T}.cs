using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MelmeRix.Validation;


namespace MelmeRix.ComponentModel
{
    /// <summary>
    /// A command that supports asynchronous execution.
    /// </summary>
    public class AsyncDelegateCommand<T> : ObservableObject, ICommand, IParameteredAsyncCommand<T>
    {
        #region Fields

        // ReSharper disable once ConvertToAutoProperty
        readonly Func<T, Task> _ExecuteDelegateSimple;
        // ReSharper disable once ConvertToAutoProperty
        readonly Func<T, CancellationToken, Task> _ExecuteDelegateCancellable;
        // ReSharper disable once ConvertToAutoProperty
        readonly Func<T, IProgress<double>, Task> _ExecuteDelegateProgress;
        // ReSharper disable once ConvertToAutoProperty
        readonly Func<T, CancellationToken, IProgress<double>, Task> _ExecuteDelegateFull;
        // ReSharper disable once ConvertToAutoProperty
        readonly Func<Boolean> _CanExecuteDelegate;

        readonly IProgress<double> _InternalProgressReporter;


        Boolean _IsExecuting;
        Int32 _RunningCount;
        Double _Progress;
        CancellationTokenSource _LatestCancellationTokenSource;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncDelegateCommand"/> class, which does not supports cancellation nor progress reporting.
        /// </summary>
        /// <param name="executeDelegate">The delegate to be invoked upon execution.</param>
        /// <param name="canExecuteDelegate">(Optional) The delegate to be invoked when checking if the command can be executed.</param>
        public AsyncDelegateCommand(Func<T, Task> executeDelegate, Func<Boolean> canExecuteDelegate = null)
        {

            ArgumentValidation.VerifyNotNull(executeDelegate, nameof(executeDelegate));

            _ExecuteDelegateSimple = executeDelegate;
            _CanExecuteDelegate = canExecuteDelegate;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncDelegateCommand"/> class, which supports cancellation but not progress reporting.
        /// </summary>
        /// <param name="executeDelegate">The delegate to be invoked upon execution.</param>
        /// <param name="canExecuteDelegate">(Optional) The delegate to be invoked when checking if the command can be executed.</param>
        public AsyncDelegateCommand(Func<T, CancellationToken, Task> executeDelegate, Func<Boolean> canExecuteDelegate = null)
        {

            ArgumentValidation.VerifyNotNull(executeDelegate, nameof(executeDelegate));

            _ExecuteDelegateCancellable = executeDelegate;
            _CanExecuteDelegate = canExecuteDelegate;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncDelegateCommand"/> class.
        /// </summary>
        /// <param name="executeDelegate">The delegate to be invoked upon execution.</param>
        /// <param name="canExecuteDelegate">(Optional) The delegate to be invoked when checking if the command can be executed.</param>
        public AsyncDelegateCommand(Func<T, IProgress<Double>, Task> executeDelegate, Func<Boolean> canExecuteDelegate = null)
        {

            ArgumentValidation.VerifyNotNull(executeDelegate, nameof(executeDelegate));

            _ExecuteDelegateProgress = executeDelegate;
            _CanExecuteDelegate = canExecuteDelegate;

            _InternalProgressReporter = new Progress<Double>(x => Progress = x);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncDelegateCommand"/> class.
        /// </summary>
        /// <param name="executeDelegate">The delegate to be invoked upon execution.</param>
        /// <param name="canExecuteDelegate">(Optional) The delegate to be invoked when checking if the command can be executed.</param>
        public AsyncDelegateCommand(Func<T, CancellationToken, IProgress<Double>, Task> executeDelegate, Func<Boolean> canExecuteDelegate = null)
        {

            ArgumentValidation.VerifyNotNull(executeDelegate, nameof(executeDelegate));

            _ExecuteDelegateFull = executeDelegate;
            _CanExecuteDelegate = canExecuteDelegate;

            _InternalProgressReporter = new Progress<Double>(x => Progress = x);
        }

        #endregion

        #region IAsyncCommand Implementation

        /// <summary>
        /// Specifies whether the command is currently executing.
        /// </summary>
        public Boolean IsExecuting
        {
            get { return _IsExecuting; }
            private set
            {
                Set(ref _IsExecuting, value);
                RefreshCanExecute();
            }
        }

        /// <summary>
        /// The current progress of the command, from 0.0 to 1.0.
        /// </summary>
        public Double Progress
        {
            get { return _Progress; }
            set { Set(ref _Progress, value); }
        }

        /// <summary>
        /// Returns <see langword="true" /> if the command supports cancellation.
        /// </summary>
        public Boolean SupportsCancellation
        {
            get { return _ExecuteDelegateFull != null || _ExecuteDelegateCancellable != null; }
        }

        /// <summary>
        /// Returns <see langword="true" /> if the command supports progress reporting.
        /// </summary>
        public Boolean SupportsProgress
        {
            get { return _ExecuteDelegateFull != null || _ExecuteDelegateProgress != null; }
        }

        Task IParameteredAsyncCommand.ExecuteAsync(Object parameter)
        {
            return ExecuteAsync(parameter is T ? (T) parameter : default(T));
        }

        /// <summary>
        /// Executes the command asynchronously.
        /// </summary>
        /// <param name="parameter">The parameter passed to the command.</param>
        /// <returns>A task representing the execution of the command.</returns>
        public async Task ExecuteAsync(T parameter)
        {

            if (!CanExecute)
            {
                return;
            }

            try
            {
                Interlocked.Increment(ref _RunningCount);
                IsExecuting = true;

                if (SupportsCancellation && SupportsProgress)
                {

                    if (_LatestCancellationTokenSource == null || _LatestCancellationTokenSource.IsCancellationRequested)
                    {
                        _LatestCancellationTokenSource = new CancellationTokenSource();
                    }

                    await _ExecuteDelegateFull(parameter, _LatestCancellationTokenSource.Token, _InternalProgressReporter);

                    return;
                }

                if (SupportsCancellation)
                {

                    if (_LatestCancellationTokenSource == null || _LatestCancellationTokenSource.IsCancellationRequested)
                    {
                        _LatestCancellationTokenSource = new CancellationTokenSource();
                    }

                    await _ExecuteDelegateCancellable(parameter, _LatestCancellationTokenSource.Token);

                    return;
                }

                if (SupportsProgress)
                {

                    await _ExecuteDelegateProgress(parameter, _InternalProgressReporter);

                    return;
                }

                await _ExecuteDelegateSimple(parameter);
            }
            finally
            {
                if (Interlocked.Decrement(ref _RunningCount) == 0)
                    IsExecuting = false;
            }
        }

        #endregion

        // This is the actual implementation of ICommand
        #region ICommand Implementation

        async void ICommand.Execute(Object parameter)
        {
            try
            {
                await ExecuteAsync(parameter is T ? (T) parameter : default(T));
            }
            catch (Exception e)
            {
                LastException = e;
            }
        }

        Task IAsyncCommand.ExecuteAsync()
        {
            return ExecuteAsync(default(T));
        }

        /// <summary>
        /// Cancels execution of the command.
        /// </summary>
        public void Cancel()
        {
            if (!IsExecuting || _LatestCancellationTokenSource == null || _LatestCancellationTokenSource.IsCancellationRequested)
            {
                return;
            }

            _LatestCancellationTokenSource.Cancel();
        }

        Boolean _IsConcurrent;

        /// <summary>
        /// Specifies whether the command supports concurrent executions.
        /// </summary>
        public Boolean IsConcurrent
        {
            get { return _IsConcurrent; }
            set
            {
                Set(ref _IsConcurrent, value);
                RefreshCanExecute();

            }
        }

        /// <summary>
        /// Returns <see langword="true" /> if the command can currently be executed.
        /// </summary>
        public Boolean CanExecute
        {
            get { return ((!IsExecuting || IsConcurrent) && (_CanExecuteDelegate == null || _CanExecuteDelegate())); }
        }

        Boolean ICommand.CanExecute(Object parameter)
        {
            return CanExecute;
        }

        /// <summary>
        /// Refreshes the value of the <see cref="CanExecute"/> property.
        /// </summary>
        public void RefreshCanExecute()
        {
            CanExecuteChangedInternal.Raise(this);
            OnPropertyChanged(nameof(CanExecute));
        }


        event EventHandler CanExecuteChangedInternal;

        /// <summary>
        /// Raised when <see cref="RefreshCanExecute"/> is called.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CanExecuteChangedInternal += value;
                CommandManagerEx.CanExecuteRequerySuggested += value;
            }
            remove
            {
                CanExecuteChangedInternal -= value;
                CommandManagerEx.CanExecuteRequerySuggested -= value;
            }
        }

        Exception _LastException;
        
        /// <summary>
        /// Gets or sets the last exception thrown during the last execution of the command.
        /// </summary>
        public Exception LastException
        {
            get { return _LastException; }
                set { Set(ref _LastException, value); }
        }

        #endregion
    }
}
