using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using JetBrains.Annotations;
using MelmeRix.Validation;

namespace MelmeRix.Localization
{
    /// <summary>
    /// Represents localized language with its code, display name, native culture and directionality.
    /// 
    /// It is initialized with seven built-in languages: Arabic, which is right-to-left, Armenian, English,
    /// French, German, Italian and Spanish. To avoid conflicts, do not modify that set.
    ///  
    /// Their codes are "Ar", "Hy", "En", "Fr", "De", "It", "Es", respectively and corresponding culture is used
    /// for both number and date formatting.
    /// </summary>
    /// <remarks>
    /// You can use <see cref="LanguageManager.CurrentLanguage"/> to get/set user language, however you can
    /// simply use <see cref="LanguageManager.CurrentLanguage"/> + <see cref="Translation{T}"/> instead
    /// to have localization.
    /// 
    /// Class is "semi-sealed". While you are not supposed to create new class instances, you can use
    /// <see cref="Add"/> for new culture creation/retrieval and use <see cref="IsRightToLeft"/> of
    /// Arabic as reference. 
    /// </remarks>
    public sealed class Language : IEquatable<Language>
    {
        /// <summary>
        /// Built-in (enforced) culture info-based languages.
        /// </summary>
        public static class BuiltIn
        {
            public static readonly Language Arabic;
            public static readonly Language Armenian;
            public static readonly Language English;
            public static readonly Language French;
            public static readonly Language German;
            public static readonly Language Italian;
            public static readonly Language Spanish;

            public static readonly Language[] AllLanguages;

            static BuiltIn()
            {
                Arabic = new Language("Ar", "العربية", CultureInfo.GetCultureInfo("ar"), true);
                Armenian = new Language("Hy", "Հայերէն", CultureInfo.GetCultureInfo("hy"));
                English = new Language("En", "English", CultureInfo.GetCultureInfo("en"));
                French = new Language("Fr", "Français", CultureInfo.GetCultureInfo("fr"));
                German = new Language("De", "Deutsch", CultureInfo.GetCultureInfo("de"));
                Italian = new Language("It", "Italiano", CultureInfo.GetCultureInfo("it"));
                Spanish = new Language("Es", "Español", CultureInfo.GetCultureInfo("es"));

                AllLanguages = new[] { Arabic, Armenian, English, French, German, Italian, Spanish };
            }
        }

        // Read from BuiltIn on use, not in this class's static initializer: touching BuiltIn first runs that
        // initializer (on the first "new Language") while BuiltIn's own fields are still null.
        public static Language Default => BuiltIn.English;

        private static ObservableCollection<Language> _KnownLanguages => Known.Languages;
        public static ReadOnlyObservableCollection<Language> KnownLanguages => Known.ReadOnlyLanguages;

        private static class Known
        {
            public static readonly ObservableCollection<Language> Languages = new ObservableCollection<Language>(BuiltIn.AllLanguages);
            public static readonly ReadOnlyObservableCollection<Language> ReadOnlyLanguages = new ReadOnlyObservableCollection<Language>(Languages);
        }

        /// <exception cref="ArgumentException"><paramref name="code"/> or <paramref name="displayName"/> is either <see langword="null"/>, empty or just consists of whitespaces</exception>
        private Language(string code, string displayName, CultureInfo culture = null, bool isRightToLeft = false)
        {
            ArgumentValidation.VerifyNotNullOrWhiteSpace(code, nameof(code));
            ArgumentValidation.VerifyNotNullOrWhiteSpace(displayName, nameof(displayName));

            culture = culture ?? CultureInfo.InvariantCulture;

            Code = code;
            DisplayName = displayName;
            Culture = culture;
            IsRightToLeft = isRightToLeft;
        }

        /// <summary>
        /// Returns short culture code (no dialects or regions). Case-insensitive. F.e. "En".
        /// </summary>
        public string Code { get; }

        /// <summary>
        /// Returns short localized language name which should be displayed to the user. F.e. "English"
        /// or "العربية".
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// Returns native culture object.
        /// </summary>
        public CultureInfo Culture { get; }

        /// <summary>
        /// Indicates if language is right-to-left. "Left/right" and "start/end" directions should be swapped
        /// in GUI. Arabic language sets that flag.
        /// </summary>
        public bool IsRightToLeft { get; private set; }

        public bool Equals(Language other)
        {
            if ((object)other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return string.Equals(Code, other.Code) && Equals(Culture, other.Culture);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((Language) obj);
        }

        public override int GetHashCode()
        {
            var codeHashCode = Code?.GetHashCode() ?? 0;
            var cultureHashCode = Culture?.GetHashCode() ?? 0;

            unchecked
            {
                return (codeHashCode * 397) ^ cultureHashCode;
            }
        }

        public static bool operator ==(Language left, Language right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Language left, Language right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Looks for language with specified code.
        /// </summary>
        /// <param name="languageCode">Language code to look for. Case-insensitive.</param>
        /// <returns><see cref="Language"/> object by code or <see langword="null"/> if not found.</returns>
        public static Language Find(string languageCode)
        {
            return _KnownLanguages.FirstOrDefault(x => String.Compare(x.Code, languageCode, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        /// <summary>
        /// Creates new instance of registered language (if not exists) based on parameters supplied.
        /// </summary>
        /// <remarks>
        /// Mostly you do not need to create custom instances, except advanced localizations.
        /// If language with the same code already registered, supplied parameters are ignored and
        /// existing instance is returned.
        ///
        /// If parameters are not supplied, it is assumed culture is not important and language is in a direction
        /// of localized text (a.k.a. left-to-right or "Latin-based" basically).
        /// </remarks>
        /// <param name="code">Language code. Case-insensitive. Cannot be <see langword="null"/>, empty or just whitespaces.</param>
        /// <param name="displayName">Language name. Case-sensitive. Cannot be <see langword="null"/>, empty or just whitespaces.</param>
        /// <param name="culture">Culture object if should be other than invariant.</param>
        /// <param name="isRightToLeft">Should be <see langword="true"/> if text should be displayed right-to-left.</param>
        /// <returns>Existent or newly created language descriptor.</returns>
        /// <exception cref="ArgumentException"><paramref name="code"/> or <paramref name="displayName"/> is either <see langword="null"/>, empty or just consists of whitespaces</exception>
        public static Language Add(string code, string displayName, [CanBeNull] CultureInfo culture = null, bool isRightToLeft = false)
        {
            var result = Find(code);
            
            if (result != null)
            {
                return result;
            }

            lock (_KnownLanguages)
            {
                result = Find(code);
            
                if (result != null)
                {
                    return result;
                }
            
                result = new Language(code, displayName, culture, isRightToLeft);
                _KnownLanguages.Add(result);
                return result;
            }   
        }
    }
}
