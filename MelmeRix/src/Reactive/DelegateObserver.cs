/*
 * Adapts up to three optional delegates to IObserver<T>; a missing OnNext or OnCompleted handler
 * makes that notification a no-op.
 */
using System;

namespace MelmeRix.Reactive
{
    public class DelegateObserver<T> : IObserver<T>
    {
        private readonly Action<T> _OnNext;
        private readonly Action<Exception> _OnError;
        private readonly Action _OnCompleted;

        /// <summary>
        /// Any of the delegates may be null.
        /// </summary>
        public DelegateObserver(Action<T> onNext = null, Action<Exception> onError = null, Action onCompleted = null)
        {
            _OnNext = onNext;
            _OnError = onError;
            _OnCompleted = onCompleted;
        }

        public void OnNext(T value)
        {
            // ReSharper disable once UseNullPropagation
            if (_OnNext != null)
            {
                _OnNext(value);
            }
        }

        /// <summary>
        /// Without an error handler the error is not swallowed: the exception passed in is thrown
        /// to the caller of OnError.
        /// </summary>
        public void OnError(Exception error)
        {
            if (_OnError != null)
            {
                _OnError(error);
            }
            else
            {
                throw error;
            }
        }

        public void OnCompleted()
        {
            // ReSharper disable once UseNullPropagation
            if (_OnCompleted != null)
            {
                _OnCompleted();
            }
        }
    }
}
