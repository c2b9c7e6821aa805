using System.Text;

namespace MelmeRix.Localization.NaturalLanguage.Arabic
{
	/// <summary>
	/// Brings an Arabic name into a normal form for lookups, so that common spelling variants compare equal:
	/// alef with hamza or madda is plain alef, taa marbuta is haa, alef maqsura is yaa, hamza on waw/yaa is
	/// waw/yaa and a lone hamza, diacritics and tatweel are dropped, Arabic-Indic digits become digits, the
	/// article "ال" at the start of a word of five letters or more is dropped, and so are spaces and punctuation.
	/// </summary>
	public static class FuzzyLookupForm
	{
		public static string Fuzzify(string text)
		{
			if (text == null)
				return null;

			var sb = new StringBuilder(text.Length);
			var wordStart = 0;

			foreach (var c in text + " ")
			{
				char n;
				switch (c)
				{
					case 'أ': case 'إ': case 'آ': case 'ٱ': n = 'ا'; break;
					case 'ة': n = 'ه'; break;
					case 'ى': case 'ئ': n = 'ي'; break;
					case 'ؤ': n = 'و'; break;
					case 'ء': case 'ـ': continue;
					default:
						if ((c >= '\u064B' && c <= '\u0652') || c == '\u0670')
							continue;
						if (c >= '\u0660' && c <= '\u0669')
							n = (char)('0' + (c - '\u0660'));
						else if (char.IsLetterOrDigit(c))
							n = char.ToLowerInvariant(c);
						else
						{
							// End of a word: drop its article if at least three letters follow it ("الله" stays).
							if (sb.Length - wordStart >= 5 && sb[wordStart] == 'ا' && sb[wordStart + 1] == 'ل')
								sb.Remove(wordStart, 2);
							wordStart = sb.Length;
							continue;
						}
						break;
				}

				sb.Append(n);
			}

			return sb.ToString();
		}
	}
}
