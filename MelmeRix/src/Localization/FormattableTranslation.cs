using System;
using System.Collections.Generic;
using System.Linq;

namespace MelmeRix.Localization
{
    /// <summary>
    /// Harness class to handle localization of formattable strings with "String.Format" semantic.
    /// All translations will be "transformed" with same <see cref="FormatArguments"/> using
    /// <see cref="String.Format(string,object[])"/> method automatically.
    /// </summary>
    public class FormattableTranslation : Translation<string>
    {
        private object[] _FormatArguments;
        
        /// <summary>
        /// Creates new instance of object.
        /// </summary>
        /// <param name="formatArguments">[optional] Initial values for <see cref="FormatArguments"/>.</param>
        /// <param name="translationProvider">[optional] Translation provider for <see cref="ITranslationProvider{T}"/>.</param>
        public FormattableTranslation(object[] formatArguments = null, ITranslationProvider<string> translationProvider = null) : base(translationProvider)
        {
            _FormatArguments = formatArguments;
        }
        
        /// <summary>
        /// Values to pass to each strings' "String.Format" call.
        /// </summary>
        public IEnumerable<object> FormatArguments
        {
            get { return _FormatArguments; }
            set
            {
                Set(ref _FormatArguments, value.OnlyIfNotNull(x => (x as object[]) ?? x.ToArray(), (object[]) null));
                InvalidateValue();
            }
        }

        protected override string GetValue(Language language)
        {
            var result = base.GetValue(language);

            if (result == null || _FormatArguments == null || _FormatArguments.Length == 0)
            {
                return result;
            }

            try
            {
                return string.Format(result, FormatArguments.ToArray());
            }
            catch (FormatException)
            {
                return result;
            }
        }
    }
}
