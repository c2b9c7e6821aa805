/*
 * Internal async commands that take a parameter: the base takes an object, and the generic form
 * adds a typed ExecuteAsync whose T is contravariant.
 */
namespace MelmeRix.ComponentModel
{
    using System.ComponentModel;
    using System.Threading.Tasks;

    internal interface IParameteredAsyncCommand : IAsyncCommand, INotifyPropertyChanged
    {
        Task ExecuteAsync(object parameter);
    }

    internal interface IParameteredAsyncCommand<in T> : IParameteredAsyncCommand
    {
        Task ExecuteAsync(T parameter);
    }
}
