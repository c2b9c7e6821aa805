/*
 * One answer a dialog offers, shown by its text.
 */
namespace MelmeRix.Mvvm.Services
{
    public class DialogAnswer
    {
        public DialogAnswer(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
