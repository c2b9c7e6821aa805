using System.Text;

namespace MelmeRix.Localization.NaturalLanguage.Arabic
{
	/// <summary>
	/// Brings an Arabic name into a normal form for lookups, so that common spelling variants compare equal:
	/// alef with hamza or madda is plain alef, taa marbuta is haa, alef maqsura is yaa, hamza on waw/yaa is
	/// waw/yaa and a lone hamza, diacritics and tatweel are dropped, Arabic-Indic digits become digits, the
	/// article "ال" at the start of a word is dropped, and so are spaces and punctuation.
	/// </summary>
	public static class FuzzyLookupForm
	{
		public static string Fuzzify(string text)
		{
			if (text == null)
				return null;

			var sb = new StringBuilder(text.Length);
			var wordStart = 0;

			foreach (var c in text)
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
							wordStart = sb.Length;
							continue;
						}
						break;
				}

				sb.Append(n);

				if (wordStart >= 0 && sb.Length - wordStart == 2)
				{
					if (sb[wordStart] == 'ا' && sb[wordStart + 1] == 'ل')
						sb.Length = wordStart;
					wordStart = -1;
				}
			}

			return sb.ToString();
		}
	}
}
