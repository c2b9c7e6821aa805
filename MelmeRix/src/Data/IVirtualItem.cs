/*
 * Index-addressed slot whose Item may not be loaded yet; IsLoaded reports which.
 */
namespace MelmeRix.Data
{
    using System.ComponentModel;

    public interface IVirtualItem<out T> : INotifyPropertyChanged
    {
        int Index { get; }

        T Item { get; }

        bool IsLoaded { get; }
    }
}
