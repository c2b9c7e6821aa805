using System;
using System.Runtime.Serialization;
using MelmeRix.Validation;

namespace MelmeRix.Localization
{
    /// <summary>
    /// Localized text. Use "Language" and "Text" properties to get localized text.
    /// <see cref="Language"/>.
    /// </summary>
    [DataContract(Name = "localizedText", Namespace = "http://data.vendor.example")]
    public sealed class LocalizedText
    {
        /// <summary>
        /// Code of the language of a localized text/word. Empty if no known language was provided.
        /// </summary>
        [DataMember(Name = "lang", EmitDefaultValue = false)]
        public string LanguageCode
        {
            get { return Language?.Code ?? String.Empty; }
            set
            {
                Language = MelmeRix.Localization.Language.Find(value);
            }
        }

        /// <summary>
        /// Language object of a localized text/word. Can be <see langword="null"/>,
        /// if no known language was provided.
        /// </summary>
        public Language Language { get; private set; }

        /// <summary>
        /// Localized text/word. Can be empty if no explicit text provided.
        /// </summary>
        [DataMember(Name = "text", EmitDefaultValue = false)]
        public string Text { get; set; }
    }
}
