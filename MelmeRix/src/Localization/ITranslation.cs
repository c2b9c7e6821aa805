/*
 * Read-only value kept per Language, raising PropertyChanged so it can be bound. T is covariant,
 * so an ITranslation<string> can be used wherever an ITranslation<object> is expected, because the
 * interface only hands values out.
 */
namespace MelmeRix.Localization
{
    using System.ComponentModel;

    public interface ITranslation<out T> : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the value for the current language, or the default of the type if there
        /// is no current Language.
        /// </summary>
        T Value { get; }

        /// <summary>
        /// Gets the value for the specified <see cref="Language"/>, or the default of the type if there
        /// is no entry for the language.
        /// </summary>
        T this[Language language] { get; }

        /// <summary>
        /// Gets the value for the specified <see cref="Language"/> by the
        /// <see cref="Language.Code">Language.Code</see> property.
        /// </summary>
        T this[string languageCode] { get; }
    }
}
