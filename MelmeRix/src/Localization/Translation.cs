/*
 * Holds one value per language, taken from explicit SetValue calls or from an optional provider,
 * and exposes the value for the current language as an observable Value. Value is computed lazily
 * and cached until the current language changes or its entry is replaced. At that point a Value
 * change is announced, and the next read recomputes. Lookups for a missing language fall back to
 * Language.Default.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MelmeRix.ComponentModel;

namespace MelmeRix.Localization
{
	public class Translation<T>
		: ObservableObject, IWritableTranslation<T>, ICurrentLanguageChangedListener
	{
		private readonly ITranslationProvider<T> _TranslationProvider;

		private bool _IsValueReady;
		private T    _Value;

		private readonly Lazy<ReadOnlyTranslation<T>> _ReadOnly;
		private readonly Dictionary<Language, T> _Values = new Dictionary<Language, T>();

		public Translation(ITranslationProvider<T> translationProvider = null)
		{
			_TranslationProvider = translationProvider;

			CurrentLanguage = LanguageManager.CurrentLanguage;
			LanguageManager.SubscribeForLanguageChanges(this);

			// PublicationOnly lets racing threads each build a wrapper, and each one subscribes to
			// this object's PropertyChanged, though only one is returned.
			_ReadOnly = new Lazy<ReadOnlyTranslation<T>>(() => new ReadOnlyTranslation<T>(this, false), LazyThreadSafetyMode.PublicationOnly);
		}

		public ITranslationProvider<T> TranslationProvider
		{
			get { return _TranslationProvider; }
		}

		public virtual T Value
		{
			get
			{
				if (!_IsValueReady)
				{
					_Value = GetValue(CurrentLanguage);
					_IsValueReady = true;
				}

				return _Value;
			}

			protected set
			{
				_IsValueReady = true;
				Set(ref _Value, value);
			}
		}

		protected Language CurrentLanguage { get; private set; }

		void ICurrentLanguageChangedListener.LanguageChanged(Language newLanguage)
		{
			LanguageChanged(newLanguage);
		}

		protected virtual void LanguageChanged(Language newLanguage)
		{
			CurrentLanguage = newLanguage;
			InvalidateValueIfNecessary(newLanguage);
		}

		protected void InvalidateValueIfNecessary(Language language)
		{
			// LanguageChanged sets CurrentLanguage before calling this, so on that path the check
			// always passes and Value is invalidated.
			if (CurrentLanguage != language)
				return;

			_IsValueReady = false;
			OnPropertyChanged(nameof(Value));
		}

		protected void InvalidateValue()
		{
			_IsValueReady = false;
			OnPropertyChanged(nameof(Value));
		}

		public T this[Language language]
		{
			get
			{
				return GetValue(language);
			}
			set
			{
				SetValue(language, value);
			}
		}

		public T this[string languageCode]
		{
			get { return this[Language.Find(languageCode) ?? Language.Default]; }
		}

		protected virtual T GetValue(Language language)
		{
			return GetStoredValue(language);
		}

		// Not virtual: falling back to the default language must not run an override's transformation twice.
		private T GetStoredValue(Language language)
		{
			T result;
			// Lookup order is the local store, then the provider, whose hits are cached. A miss
			// falls back to the default language's entry, which is not stored under the requested
			// language, so the provider is asked again next time. If the default language has
			// nothing either, default(T) is returned.
			if (!_Values.TryGetValue(language, out result))
			{
				if (_TranslationProvider != null && _TranslationProvider.TryGetValue(language, out result))
					_Values[language] = result;
				else if (language != Language.Default)
					result = GetStoredValue(Language.Default);
			}
			return result;
		}

		protected virtual void SetValue(Language language, T newValue)
		{
			_Values[language] = newValue;
			if (CurrentLanguage == language)
				InvalidateValue();
		}

		public Translation<T> WithValue(Language language, T value)
		{
			SetValue(language, value);
			return this;
		}

		public ReadOnlyTranslation<T> AsReadOnly()
		{
			return _ReadOnly.Value;
		}
	}
}
