/*
 * Callback that receives the new Language when the current language changes.
 */
namespace MelmeRix.Localization
{
    public interface ICurrentLanguageChangedListener
    {
        void LanguageChanged(Language newLanguage);
    }
}
