/*
 * Checks how translations pick a value for a language, whether from explicit values, format
 * strings or resource files, following LanguageManager.CurrentLanguage when no language is given.
 * CurrentLanguage is global, so tests that change it restore it in finally. The last test runs in
 * a separate application domain to control which static members of Language are touched first.
 */
using System;
using System.IO;
using System.Resources;
using MelmeRix.Localization;
using Xunit;

namespace MelmeRix.Tests
{
	public class LocalizationTests
	{
		[Fact]
		public void TranslationFollowsCurrentLanguage()
		{
			var greeting = new Translation<string>().WithValue(Language.BuiltIn.English, "Hello").WithValue(Language.BuiltIn.French, "Bonjour");
			// Without a language argument, Value uses the current language, which is English here.
			Assert.Equal("Hello", greeting.Value);

			var previous = LanguageManager.CurrentLanguage;
			try
			{
				LanguageManager.CurrentLanguage = Language.BuiltIn.French;
				Assert.Equal("Bonjour", greeting.Value);
			}
			finally
			{
				LanguageManager.CurrentLanguage = previous;
			}
		}

		[Fact]
		public void FormattableTranslationFormatsOnceAndNotifiesOnce()
		{
			// The argument itself contains {0}; it is inserted once and not formatted again.
			var text = new FormattableTranslation(new object[] { "a{0}b" }, new TranslationProvider<string>()
				.WithValue(Language.BuiltIn.English, "Hello '{0}'")
				.WithValue(Language.BuiltIn.French, "Bonjour '{0}'"));
			var changes = 0;
			// Counts only Value change notifications.
			text.PropertyChanged += (s, e) => changes += e.PropertyName == "Value" ? 1 : 0;

			// German has no value, so the English template is used.
			Assert.Equal("Hello 'a{0}b'", text[Language.BuiltIn.German]);
			var previous = LanguageManager.CurrentLanguage;
			try
			{
				LanguageManager.CurrentLanguage = Language.BuiltIn.French;
				// Switching the language raised exactly one Value notification.
				Assert.Equal(1, changes);
				Assert.Equal("Bonjour 'a{0}b'", text.Value);
			}
			finally
			{
				LanguageManager.CurrentLanguage = previous;
			}

			// With no arguments, the template is returned unformatted.
			text.FormatArguments = null;
			Assert.Equal("Hello '{0}'", text[Language.BuiltIn.English]);
		}

		[Fact]
		public void LanguagesAreFoundByCodeAndAddedOnce()
		{
			// Codes match ignoring case. Adding an existing code returns the existing language and
			// ignores the new name, and a blank code throws.
			Assert.Same(Language.BuiltIn.Arabic, Language.Find("aR"));
			Assert.True(Language.BuiltIn.Arabic.IsRightToLeft);
			Assert.Null(Language.Find("xx"));
			Assert.Same(Language.Add("Ti", "Tigrinya"), Language.Add("TI", "other"));
			Assert.Contains(Language.Find("ti"), Language.KnownLanguages);
			Assert.ThrowsAny<ArgumentException>(() => Language.Add(" ", "blank"));

			// LocalizedText maps a code to a known language, and an unknown code is dropped to
			// empty.
			Assert.Same(Language.BuiltIn.German, new LocalizedText { LanguageCode = "de" }.Language);
			Assert.Equal("", new LocalizedText { LanguageCode = "zz" }.LanguageCode);

			// A resource set that does not exist gives null instead of an exception.
			var missing = new Translation<string>(new ResourceTranslationProvider<string>(new ResourceManager("No.Such.Resources", typeof(LocalizationTests).Assembly), "Key"));
			Assert.Null(missing[Language.BuiltIn.Arabic]);
			Assert.Equal("العربية", new ArabicEnglishTextPair("العربية", "Arabic").ToTranslation().Arabic());
		}

		[Fact]
		public void ResourceProviderGivesEachLanguageItsResource()
		{
			var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				// Writes a neutral resource file and an Arabic one; disposing each ResourceWriter
				// writes its file out.
				foreach (var (file, text) in new[] { ("Strings.resources", "Hello"), ("Strings.ar.resources", "مرحبا") })
					using (var writer = new ResourceWriter(Path.Combine(folder, file)))
						writer.AddResource("Greeting", text);

				var resources = ResourceManager.CreateFileBasedResourceManager("Strings", folder, null);
				var greeting = new Translation<string>(new ResourceTranslationProvider<string>(resources, "Greeting"));
				// Arabic finds its own file, German has none and falls back to the neutral one,
				// and a missing key gives null.
				Assert.Equal("مرحبا", greeting[Language.BuiltIn.Arabic]);
				Assert.Equal("Hello", greeting[Language.BuiltIn.German]);
				Assert.Null(new Translation<string>(new ResourceTranslationProvider<string>(resources, "Other"))[Language.BuiltIn.Arabic]);
				// Closes the resource files before the folder is deleted.
				resources.ReleaseAllResources();
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void BuiltInLanguagesTouchedFirstLeaveLanguageWorking()
		{
			// A fresh domain runs its own static initialisation, so touching Language.BuiltIn
			// there comes before any other use of Language in that domain.
			var domain = AppDomain.CreateDomain("languages", null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				domain.DoCallBack(TouchBuiltIn);
				domain.DoCallBack(ReadLanguage);
				Assert.Equal("En Ar", domain.GetData("result"));
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}

		private static void TouchBuiltIn()
		{
			GC.KeepAlive(Language.BuiltIn.Arabic);
		}

		private static void ReadLanguage()
		{
			string result;
			// An exception is reported by its type name, so the outer test sees it in the
			// assertion instead of as a cross-domain failure.
			try { result = Language.Default.Code + " " + Language.Find("ar").Code; }
			catch (Exception e) { result = e.GetType().Name; }
			AppDomain.CurrentDomain.SetData("result", result);
		}
	}
}
