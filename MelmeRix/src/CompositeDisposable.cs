/*
 * Holds a list of disposables and disposes each in order, carrying on past failures and then
 * throwing one AggregateException that holds all of them. A finalizer, on by default, runs the
 * same loop without collecting errors. Dispose suppresses that finalizer. No disposed flag is
 * kept, so each call walks the list again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelmeRix.Validation;

namespace MelmeRix
{
    /// <summary>
    /// A disposable class which disposes multiple IDisposables.
    /// </summary>
    public class CompositeDisposable : IDisposable
    {
        /// <summary>
        /// An array or IList passed in is kept by reference, so later changes the caller makes to
        /// it are seen here.
        /// </summary>
        private readonly IList<IDisposable> _Disposables;
        /// <summary>
        /// Stays true unless one of the bool-taking constructors sets it.
        /// </summary>
        private readonly bool _DisposeOnFinalizer = true;

        /// <summary>
        /// Dispose On Finalizer.
        /// </summary>
        /// <param name="disposables"></param>
        public CompositeDisposable(params IDisposable[] disposables)
        {
            disposables.VerifyNotNull(nameof(disposables));
            _Disposables = disposables;
        }

        /// <summary>
        /// Creates instance.
        /// </summary>
        /// <param name="disposeOnFinalizer">Whether to dispose on the finalizer</param>
        /// <param name="disposables">To dispose</param>
        public CompositeDisposable(bool disposeOnFinalizer, params IDisposable[] disposables)
        {
            disposables.VerifyNotNull(nameof(disposables));
            _DisposeOnFinalizer = disposeOnFinalizer;
            _Disposables = disposables;
        }

        /// <summary>
        /// Dispose On Finalizer.
        /// </summary>
        /// <param name="disposables"></param>
        public CompositeDisposable(IEnumerable<IDisposable> disposables)
        {
            disposables.VerifyNotNull(nameof(disposables));
            // Any sequence that is not an IList is enumerated once here, so a lazy query is
            // evaluated at construction, not at disposal.
            _Disposables = disposables as IList<IDisposable> ?? disposables.ToList();
        }

        /// <summary>
        /// Creates instance.
        /// </summary>
        /// <param name="disposeOnFinalizer">Whether to dispose on the finalizer</param>
        /// <param name="disposables">To dispose</param>
        public CompositeDisposable(bool disposeOnFinalizer, IEnumerable<IDisposable> disposables)
        {
            disposables.VerifyNotNull(nameof(disposables));
            _DisposeOnFinalizer = disposeOnFinalizer;
            _Disposables = disposables as IList<IDisposable> ?? disposables.ToList();
        }

        /// <summary>
        /// Disposes on finalization when enabled.
        /// </summary>
        ~CompositeDisposable()
        {
            // A constructor refused a null list: there is nothing to dispose.
            if(_DisposeOnFinalizer && _Disposables != null)
            {
                Dispose(false);
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            // If Dispose(true) throws, this line is skipped and the finalizer may dispose the
            // items again.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the Composite Disposable. 
        /// </summary>
        /// <param name="isDisposing">Whether IDisposable.Dispose is being called</param>
        protected virtual void Dispose(bool isDisposing)
        {
            // Errors are collected only on explicit disposal; on the finalizer path the list stays
            // null, so failures are swallowed instead of thrown.
            List<Exception> exceptions = null;
            if(isDisposing)
            {
                exceptions = new List<Exception>();
            }

            foreach(IDisposable disposable in _Disposables)
            {
                try
                {
                    // Null entries are skipped.
                    disposable?.Dispose();
                }
                catch(Exception e)
                {
                    exceptions?.Add(e);
                }
            }
            // Thrown only after every item has been tried; e.g. if the second of three throws, the
            // third is still disposed and the exception holds one inner error.
            if(exceptions != null && exceptions.Any())
            {
                throw new AggregateException(exceptions);
            }
        }
    }
}
