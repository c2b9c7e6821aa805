/*
 * Wraps an action and an optional predicate as an ICommand. Execute runs the action only when the
 * predicate passes. Untyped ICommand calls turn any parameter that is not a T, null included, into
 * default(T). Listeners subscribe both to a private event raised by RefreshCanExecute and to
 * CommandManagerEx.CanExecuteRequerySuggested.
 */
using System;
using System.Windows.Input;
using MelmeRix.Validation;

namespace MelmeRix.ComponentModel
{
    public class DelegateCommand<T> : ICommand
    {
        private Action<T> _ExecuteDelegate;
        private Func<T, bool> _CanExecuteDelegate;

        public DelegateCommand(Action<T> executeDelegate, Func<T, bool> canExecuteDelegate = null)
        {
            ArgumentValidation.VerifyNotNull(executeDelegate, nameof(executeDelegate));

            ExecuteDelegate = executeDelegate;
            CanExecuteDelegate = canExecuteDelegate;
        }

        public Action<T> ExecuteDelegate
        {
            get { return _ExecuteDelegate; }
            set
            {
                // The constructor assigns through this setter, so the same null check guards both
                // construction and later replacement.
                ArgumentValidation.VerifyNotNull(value, nameof(value));

                _ExecuteDelegate = value;
            }
        }

        public void Execute(T parameter)
        {
            if (CanExecute(parameter))
                ExecuteDelegate(parameter);
        }

        void ICommand.Execute(object parameter) => Execute(parameter is T ? (T)parameter : default(T));

        public Func<T, bool> CanExecuteDelegate
        {
            get { return _CanExecuteDelegate; }
            set
            {
                _CanExecuteDelegate = value;
                // Replacing the predicate raises CanExecuteChanged so that listeners query again.
                RefreshCanExecute();
            }
        }

        public bool CanExecute(T parameter)
        {
            // A null predicate means the command can always run.
            return _CanExecuteDelegate == null || _CanExecuteDelegate(parameter);
        }

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter is T ? (T)parameter : default(T));
        public void RefreshCanExecute() => CanExecuteChangedInternal?.Invoke(this, EventArgs.Empty);

        private event EventHandler CanExecuteChangedInternal;
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CanExecuteChangedInternal += value;
                // The same handler goes to both events, and removal mirrors this so the handler
                // detaches from both.
                CommandManagerEx.CanExecuteRequerySuggested += value;
            }
            remove
            {
                CanExecuteChangedInternal -= value;
                CommandManagerEx.CanExecuteRequerySuggested -= value;
            }
        }
    }
}
