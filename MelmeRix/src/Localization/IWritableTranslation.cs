/*
 * Adds a setter to the per-language indexer, which is why T is invariant here.
 */
namespace MelmeRix.Localization
{
    public interface IWritableTranslation<T> : ITranslation<T>
    {
        new T this[Language language] { get; set; }
    }
}
