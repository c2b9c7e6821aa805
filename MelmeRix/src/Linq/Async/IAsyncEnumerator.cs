/*
 * Disposable cursor: MoveNext awaits the next element, can be cancelled, and reports through its
 * bool whether Current holds one.
 */
namespace MelmeRix.Linq.Async
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IAsyncEnumerator<out T> : IDisposable
    {
        T Current { get; }

        Task<bool> MoveNext(CancellationToken cancellationToken);
    }
}
