/*
 * A command whose execution is awaitable.
 */
namespace MelmeRix.ComponentModel
{
    using System.Threading.Tasks;

    public interface IAsyncCommand
    {
        Task ExecuteAsync();
    }
}
