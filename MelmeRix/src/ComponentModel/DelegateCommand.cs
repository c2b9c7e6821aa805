/*
 * Wraps a parameterless action and an optional guard as a WPF ICommand, ignoring any command
 * parameter the view supplies. Execute runs the action only when CanExecute passes, and a null
 * guard means the command can run. A CanExecuteChanged handler is added to a private event and to
 * CommandManagerEx's shared requery event. The private event is raised by RefreshCanExecute or by
 * assigning a new guard, so either source makes bound controls query the command again.
 */
using System;
using System.Windows.Input;
using MelmeRix.Validation;

namespace MelmeRix.ComponentModel
{
    public class DelegateCommand : ICommand
    {
        private Action _ExecuteDelegate;
        private Func<bool> _CanExecuteDelegate;

        public DelegateCommand(Action executeDelegate, Func<bool> canExecuteDelegate = null)
        {
            ArgumentValidation.VerifyNotNull(executeDelegate, nameof(executeDelegate));

            ExecuteDelegate = executeDelegate;
            // Assigning through the property raises the private event, but no handler can be
            // attached yet during construction, so nothing is notified.
            CanExecuteDelegate = canExecuteDelegate;
        }

        public Action ExecuteDelegate
        {
            get { return _ExecuteDelegate; }
            set
            {
                ArgumentValidation.VerifyNotNull(value, nameof(value));

                _ExecuteDelegate = value;
            }
        }

        public void Execute()
        {
            // Because the guard is checked here, calling Execute directly or through ICommand
            // while the guard returns false does nothing and does not throw.
            if (CanExecute())
                ExecuteDelegate();
        }

        void ICommand.Execute(object parameter) => Execute();

        public Func<bool> CanExecuteDelegate
        {
            get { return _CanExecuteDelegate; }
            set
            {
                _CanExecuteDelegate = value;
                RefreshCanExecute();
            }
        }

        public bool CanExecute()
        {
            return _CanExecuteDelegate == null || _CanExecuteDelegate();
        }

        bool ICommand.CanExecute(object parameter) => CanExecute();
        public void RefreshCanExecute() => CanExecuteChangedInternal?.Invoke(this, EventArgs.Empty);

        private event EventHandler CanExecuteChangedInternal;
        /// <summary>
        /// A handler is removed from both events only when the same delegate instance is passed to
        /// remove; otherwise the providers behind CommandManagerEx keep referencing it.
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
