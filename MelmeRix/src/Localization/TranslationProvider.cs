/*
 * In-memory translation source: a dictionary from language to value, filled from a copied
 * dictionary or through chained WithValue calls.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using MelmeRix.Validation;

namespace MelmeRix.Localization
{
	public class TranslationProvider<T>
		: ITranslationProvider<T>
	{
		private readonly Dictionary<Language, T> _Values;

		public TranslationProvider()
		{
			_Values = new Dictionary<Language, T>();
		}

		public TranslationProvider([NotNull] IDictionary<Language, T> source)
		{
			ArgumentValidation.VerifyNotNull(source, nameof(source));
			// Copies the entries, so later changes to the passed dictionary do not reach this
			// provider.
			_Values = new Dictionary<Language, T>(source);
		}

		public bool TryGetValue(Language language, out T result)
		{
			return _Values.TryGetValue(language, out result);
		}

		public TranslationProvider<T> WithValue(Language language, T value)
		{
			_Values[language] = value;
			return this;
		}
	}
}
