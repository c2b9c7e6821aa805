/*
 * Async counterpart of IEnumerable; GetEnumerator hands out an IAsyncEnumerator<T>.
 */
namespace MelmeRix.Linq.Async
{
    public interface IAsyncEnumerable<out T>
    {
        IAsyncEnumerator<T> GetEnumerator();
    }
}
