/*
 * Command whose action and optional guard both receive the parameter the view binds to it, so one
 * instance can act on whichever item is passed. CanExecuteChanged handlers go both to a private
 * event and to CommandManagerEx's shared requery event. The private event is raised by
 * RefreshCanExecute or by assigning a new guard, so bound WPF controls query the command again
 * when either source fires.
 */
using System;
using System.Windows.Input;
using MelmeRix.Validation;

namespace MelmeRix.ComponentModel
{
    /// <summary>
    /// Command taking a generic paramter.
    /// For use in MVVM situations where commands are bound from the view to the view model.
    /// </summary>
    public class UntypedDelegateCommand : ICommand
    {
        private Func<object, bool> _CanExecuteDelegate;
        private Action<object> _ExecuteDelegate;

        public UntypedDelegateCommand(Action<object> executeDelegate,
            Func<object, bool> canExecuteDelegate = null)
        {
            ArgumentValidation.VerifyNotNull(executeDelegate, nameof(executeDelegate));

            ExecuteDelegate = executeDelegate;
            // A null guard is allowed, and CanExecute then returns true for any parameter.
            CanExecuteDelegate = canExecuteDelegate;
        }

        public Func<object, bool> CanExecuteDelegate
        {
            get { return _CanExecuteDelegate; }
            set
            {
                _CanExecuteDelegate = value;
                // Replacing the guard notifies current subscribers at once, so bound controls
                // re-evaluate their enabled state for their own parameter.
                RefreshCanExecute();
            }
        }

        /// <summary>
        /// Executes the command.
        /// Checks CanExecute() first and doesn't execute if false, but doesn't throw.
        /// </summary>
        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
                ExecuteDelegate(parameter);
        }

        public Action<object> ExecuteDelegate
        {
            get { return _ExecuteDelegate; }
            set
            {
                ArgumentValidation.VerifyNotNull(value, nameof(value));

                _ExecuteDelegate = value;
            }
        }

        public bool CanExecute(object parameter)
        {
            // The guard decides per parameter, so the same command can be enabled for one bound
            // item and disabled for another.
            return _CanExecuteDelegate == null || _CanExecuteDelegate(parameter);
        }

        public void RefreshCanExecute() => CanExecuteChangedInternal?.Invoke(this, EventArgs.Empty);

        private event EventHandler CanExecuteChangedInternal;
        /// <summary>
        /// A handler leaves both events only when remove gets the same delegate instance that was
        /// added.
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
    }
}
