/*
 * Toast notifications; the overload with actionTitle returns a bool, and a null duration leaves
 * the timing to the implementation.
 */
namespace MelmeRix.Mvvm.Services
{
    using System;
    using System.Threading.Tasks;

    public interface IToastService : IService
    {
        Task ShowAsync(string message, TimeSpan? duration = null);

        Task<bool> ShowAsync(string message, string actionTitle, TimeSpan? duration = null);
    }
}
