/*
 * Base of the async enumerators: MoveNext forwards the token to MoveNextOverride until the
 * enumerator is disposed and returns false after that; Dispose runs the dispose action once.
 */
namespace MelmeRix.Linq.Async
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using MelmeRix.Threading;

    public abstract class AsyncEnumeratorBase<T> : IAsyncEnumerator<T>
    {
        private readonly Action _OnDispose;
        private bool _IsDisposed;

        protected AsyncEnumeratorBase(Action onDispose)
        {
            _OnDispose = onDispose;
        }

        public abstract T Current { get; }

        public Task<bool> MoveNext(CancellationToken cancellationToken)
        {
            return _IsDisposed ? TaskEx.False : MoveNextOverride(cancellationToken);
        }

        protected abstract Task<bool> MoveNextOverride(CancellationToken cancellationToken);

        public void Dispose()
        {
            if (_IsDisposed)
                return;
            _IsDisposed = true;
            _OnDispose?.Invoke();
        }
    }
}
