/*
 * Generic Get returns any IService; dialog, file dialog and toast services also have direct
 * properties.
 */
namespace MelmeRix.Mvvm.Infrastructure
{
    using MelmeRix.Mvvm.Services;

    public interface IWellKnownServices
    {
        T Get<T>()
            where T : IService;

        IDialogService Dialog { get; }
        IFileDialogService FileDialog { get; }
        IToastService Toast { get; }
    }
}
