/*
 * Async message dialogs. ShowAsync offers a set of DialogAnswer choices and returns one,
 * AlertAsync takes a single answer, and ConfirmAsync turns an accept and a reject answer into a
 * bool. ClearDialogAsync clears any dialog that is showing.
 */
namespace MelmeRix.Mvvm.Services
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using MelmeRix.Localization;

    public interface IDialogService : IService
    {
        Task<DialogAnswer> ShowAsync(string message, string caption = "", IEnumerable<DialogAnswer> possibleAnswers = null);

        Task AlertAsync(string message, string caption = "", DialogAnswer answer = null);

        Task<bool> ConfirmAsync(string message, string caption = "", 
            DialogAnswer acceptAnswer = null,
            DialogAnswer rejectAnswer = null);

        Task ClearDialogAsync();
    }
}
