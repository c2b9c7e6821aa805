using System;
using MelmeRix.Collections.Specialized;
using MelmeRix.Localization;
using MelmeRix.Validation;

namespace MelmeRix.Localization
{
    /// <summary>
    /// Manages currently selected language and provides event to notify about changes.
    /// </summary>
    /// <remarks>
    /// You can use <see cref="CurrentLanguage"/> to get/set user language, however you can
    /// simply use <see cref="CurrentLanguage"/> + <see cref="Translation{T}"/> instead
    /// to have built-in localization.
    /// </remarks>
    public static class LanguageManager
    {
        private static readonly WeakSet<ICurrentLanguageChangedListener> _LanguageChangedListeners = new WeakSet<ICurrentLanguageChangedListener>(false);

        public static readonly Language DefaultLanguage = Language.Default;
        private static Language _CurrentLanguage = Language.Default;

        /// <summary>
        /// Gets or sets currently active language.<br/><br/>
        /// 
        /// This is only global state setting your currently chosen language (it is different from
        /// keyboard language), however localized objects can reference this in order to show localized
        /// data. One profile may require bidirectional language interface and the other may not.
        /// Usually you need <see cref="Language.IsRightToLeft"/> of Arabic and English to determine
        /// whether to use RTL or any other. 
        /// </summary>
        public static Language CurrentLanguage
        {
            get { return _CurrentLanguage; }
            set
            {
                ArgumentValidation.VerifyNotNull(value, nameof(value));

                if (_CurrentLanguage != value)
                {
                    _CurrentLanguage = value;
                    NotifyCurrentLanguageChanged();
                }
            }
        }

        private static void NotifyCurrentLanguageChanged()
        {
            CurrentLanguageChanged?.Invoke(null, _CurrentLanguage);

            foreach (var listener in _LanguageChangedListeners.Items)
            {
                listener.LanguageChanged(_CurrentLanguage);
            }
        }

        /// <summary>
        /// Notifies whenever <see cref="CurrentLanguage"/> is changed.
        /// </summary>
        public static event EventHandler<Language> CurrentLanguageChanged;

        /// <summary>
        /// Instead of using <see cref="CurrentLanguageChanged"/> event, which may lead to memory leaks,
        /// you should implement <see cref="ICurrentLanguageChangedListener"/> interface, and subscribe
        /// using a static event subscriber. The life-time of your instance will not be prolonged this way.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="listener"/> was <see langword="null"/>.</exception>
        public static void SubscribeForLanguageChanges(ICurrentLanguageChangedListener listener)
        {
            ArgumentValidation.VerifyNotNull(listener, nameof(listener));
            _LanguageChangedListeners.Add(listener);
        }
    }
}
