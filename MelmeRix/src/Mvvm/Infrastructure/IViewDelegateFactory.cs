/*
 * Builds an IViewDelegate around a given view object.
 */
namespace MelmeRix.Mvvm.Infrastructure
{
    public interface IViewDelegateFactory
    {
        IViewDelegate Create(object view);
    }
}
