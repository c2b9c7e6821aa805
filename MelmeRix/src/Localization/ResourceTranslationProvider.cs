/*
 * Reads one key from a ResourceManager in the culture of the requested language, using the
 * invariant culture when the language has none, and reports whether a value was found.
 */
using System;
using System.Globalization;
using System.Resources;
using MelmeRix.Validation;

namespace MelmeRix.Localization
{
	public class ResourceTranslationProvider<T>
		: ITranslationProvider<T>
	{
		private readonly ResourceManager _ResourceManager;
		private readonly string _Key;
		private readonly bool _AttemptString;

		public ResourceTranslationProvider(ResourceManager resourceManager, string key)
		{
			ArgumentValidation.VerifyNotNull(resourceManager, nameof(resourceManager));
			ArgumentValidation.VerifyNotNull(key, nameof(key));

			_ResourceManager = resourceManager;
			_Key = key;
			_AttemptString = typeof(T) == typeof(string);
		}

		public bool TryGetValue(Language language, out T result)
		{
			result = default(T);
			CultureInfo culture = language.Culture ?? CultureInfo.InvariantCulture;
			try
			{
				if (_AttemptString)
				{
					try
					{
						// For a string T, the string lookup is tried first. GetString throws
						// InvalidOperationException when the resource is not a string; that
						// exception is swallowed so GetObject gets a chance.
						string stringResult = _ResourceManager.GetString(_Key, culture);
						if (stringResult != null)
						{
							result = (T) (object) stringResult;
							return true;
						}
					}
					catch (InvalidOperationException)
					{
					}
				}
				object objectResult = _ResourceManager.GetObject(_Key, culture);
				if (objectResult == null)
					return false;
				// A resource of an unrelated type is not caught here and surfaces as
				// InvalidCastException.
				result = (T) objectResult;
				return true;
			}
			catch (MissingManifestResourceException)
			{
				// Missing language resources are treated as an absent translation.
			}
			catch (MissingSatelliteAssemblyException)
			{
				// Same as above.
			}
			return false;
		}
	}
}
