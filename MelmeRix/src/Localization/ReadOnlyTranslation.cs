/*
 * Read-only view over another translation: reads are forwarded to the source, and only the
 * source's "Value" change notifications are raised again. The source can be held strongly or
 * weakly. Once a weakly held source has been collected, every read throws ObjectDisposedException.
 */
using System;
using System.ComponentModel;
using MelmeRix.ComponentModel;
using MelmeRix.Validation;

namespace MelmeRix.Localization
{
	public class ReadOnlyTranslation<T>
		: ObservableObject, ITranslation<T>
	{
		private readonly ITranslation<T> _Source;
		private readonly WeakReference<ITranslation<T>> _SourceRef;

		public ReadOnlyTranslation(ITranslation<T> source, bool holdWeakReference = false)
		{
			ArgumentValidation.VerifyNotNull(source, nameof(source));
			if (holdWeakReference)
				_SourceRef = new WeakReference<ITranslation<T>>(source);
			else
				_Source = source;

			// The source's event keeps a reference to this wrapper for as long as the source
			// lives, in either mode.
			source.PropertyChanged += OnSourcePropertyChanged;
		}

		private ITranslation<T> Source
		{
			get
			{
				if (_Source != null)
					return _Source;

				ITranslation<T> source;
				if (!_SourceRef.TryGetTarget(out source))
					throw new ObjectDisposedException("Translation");

				return source;
			}
		}

		private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Value")
				OnPropertyChanged(e);
		}

		public T Value
		{
			get { return Source.Value; }
		}

		public T this[Language language]
		{
			get { return Source[language]; }
		}

		public T this[string languageCode]
		{
			get { return Source[languageCode]; }
		}
	}
}
