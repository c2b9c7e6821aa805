/*
 * Try-get lookup of a T value for a given Language.
 */
namespace MelmeRix.Localization
{
    public interface ITranslationProvider<T>
    {
        bool TryGetValue(Language language, out T result);
    }
}
