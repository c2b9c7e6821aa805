using System.Runtime.Serialization;
using MelmeRix.Validation;

namespace MelmeRix.Localization
{
    /// <summary>
    /// Simple Arabic-English data pair. Useful for Serialization. Use <see cref="ArabicEnglishTextPair"/>
    /// for simple text pairs (will be serialized to XML as simple strings, not "localization" object).
    /// </summary>
    [DataContract(Name = "dataArabicEnglish", Namespace = "http://data.vendor.example")]
    public class ArabicEnglishPair<T>
    {
        /// <summary>
        /// Creates new empty object.
        /// </summary>
        public ArabicEnglishPair() {}

        /// <summary>
        /// Creates new instance by passing preferred values for both languages.
        /// </summary>
        /// <param name="arabic">Arabic value.</param>
        /// <param name="english">English value.</param>
        public ArabicEnglishPair(T arabic, T english)
        {
            Arabic = arabic;
            English = english;
        }

        /// <summary>
        /// Creates new instance by copying values from another <see cref="ITranslation{T}"/>
        /// for both built-in languages.
        /// </summary>
        /// <param name="source">Object to copy values from.</param>
        public ArabicEnglishPair(ITranslation<T> source)
        {
            Arabic = source[Language.BuiltIn.Arabic];
            English = source[Language.BuiltIn.English];
        }

        /// <summary>
        /// Arabic value. Can be empty.
        /// </summary>
        [DataMember(Name = "arabic", EmitDefaultValue = false)]
        public T Arabic { get; set; }

        /// <summary>
        /// English value. Can be empty.
        /// </summary>
        [DataMember(Name = "english", EmitDefaultValue = false)]
        public T English { get; set; }

        /// <summary>
        /// Converts current object to <see cref="ITranslation{T}"/>.
        /// </summary>
        public ITranslation<T> ToTranslation()
        {
            return new Translation<T>()
                .WithValue(Language.BuiltIn.English, English)
                .WithValue(Language.BuiltIn.Arabic, Arabic)
                .AsReadOnly();
        }
    }

    /// <summary>
    /// Simple text data pair. Useful for Serialization. Use <see cref="ArabicEnglishPair{T}"/>
    /// for general localization object serialization (will be serialized to XML as "localization" object).
    /// </summary>
    [DataContract(Name = "textArabicEnglish", Namespace = "http://data.vendor.example")]
    public sealed class ArabicEnglishTextPair : ArabicEnglishPair<string>
    {
        /// <summary>
        /// Creates new empty object.
        /// </summary>
        public ArabicEnglishTextPair() {}

        /// <summary>
        /// Creates new instance by passing preferred values for both languages.
        /// </summary>
        /// <param name="arabic">Arabic value.</param>
        /// <param name="english">English value.</param>
        public ArabicEnglishTextPair(string arabic, string english) : base(arabic, english) {}

        /// <summary>
        /// Creates new instance by copying values from another <see cref="ITranslation{T}"/>
        /// for both built-in languages.
        /// </summary>
        /// <param name="source">Object to copy values from.</param>
        public ArabicEnglishTextPair(ITranslation<string> source) : base(source) {}
    }
}
