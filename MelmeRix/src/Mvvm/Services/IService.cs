/*
 * Marker for the services a view model can be given through the service container.
 */
namespace MelmeRix.Mvvm.Services
{
    public interface IService
    {
    }
}
