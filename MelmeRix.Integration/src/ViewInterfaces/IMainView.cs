/*
 * View contract for showing a titled popup that is flagged as an error or not.
 */
namespace MelmeRix.Integration.ViewInterfaces
{
    interface IMainView
    {
        void ShowPopup(string title,
                       string message,
                       bool   isError);
    }
}
