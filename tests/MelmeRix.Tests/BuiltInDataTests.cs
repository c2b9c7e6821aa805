/*
 * Checks the built-in reference data: Kuwait areas and governorates found by Arabic names despite
 * spelling variants, the fuzzy form that makes those lookups tolerant, and country, currency,
 * personal name, sex and blood type values.
 */
using System.Linq;
using MelmeRix.Data.BuiltIn;
using MelmeRix.Localization;
using MelmeRix.Localization.NaturalLanguage.Arabic;
using Xunit;

namespace MelmeRix.Tests
{
	public class BuiltInDataTests
	{
		[Fact]
		public void KuwaitAreaFoundByArabicNameEvenMisspelt()
		{
			// The lookup matches the stored spelling and the misspelt ones below, and each area
			// carries its governorate.
			var area = KwArea.FuzzyLookupByArabicName("الجابرية");
			Assert.Equal("Jabriya", area.English());
			Assert.Equal("Hawally", area.Governorate.English());
			Assert.Equal("Farwaniya", KwArea.FuzzyLookupByArabicName("الفرونية").English());
			Assert.Equal("Jahra", KwGovernorate.FuzzyLookupByArabicName("الجهرا").English());
		}

		[Fact]
		public void FuzzyFormUnifiesArabicSpellingVariants()
		{
			// Each pair differs only in spelling details such as spacing, letter forms,
			// diacritics, digits or a leading article, and both must reduce to the same fuzzy
			// form.
			Assert.Equal(FuzzyLookupForm.Fuzzify("ابو حليفه"), FuzzyLookupForm.Fuzzify("أبو  حَليفة"));
			Assert.Equal(FuzzyLookupForm.Fuzzify("جابر العلي"), FuzzyLookupForm.Fuzzify("جابر العلى"));
			Assert.Equal(FuzzyLookupForm.Fuzzify("الشويخ الصناعية 1"), FuzzyLookupForm.Fuzzify("شويخ الصناعيـه ١"));
			Assert.Equal(FuzzyLookupForm.Fuzzify("عبد الله السالم"), FuzzyLookupForm.Fuzzify("عبدالله السالم"));
			Assert.Equal("الري", FuzzyLookupForm.Fuzzify("الري"));
			Assert.Null(FuzzyLookupForm.Fuzzify(null));
			// Fuzzifying every area name gives exactly one fewer distinct form than there are
			// areas, so exactly one pair of built-in names merges.
			Assert.Equal(KwArea.All.Count - 1, KwArea.All.Select(a => FuzzyLookupForm.Fuzzify(a.Arabic())).Distinct().Count());
		}

		[Fact]
		public void CountriesCurrenciesNamesAndSex()
		{
			var kuwait = Country.BuiltIn.FindByISO43DigitCode("KWT");
			Assert.Equal("الكويت", kuwait.Name.Arabic());
			Assert.Equal("KWD", kuwait.Currency.ISO4217Alpha);
			Assert.Equal(new[] { "XAF", "CDF", "MNT" }, new[] { "COG", "COD", "MNG" }.Select(c => Country.BuiltIn.FindByISO43DigitCode(c).Currency?.ISO4217Alpha));
			Assert.Null(Country.BuiltIn.FindByISO43DigitCode("XXX"));
			Assert.Null(Currency.BuiltIn.FindByISO4217Alpha("XXX"));

			// Each part is title-cased, including after the hyphen, the empty part is dropped, and
			// Full puts the title first.
			var name = new Name(new[] { "MOHAMMAD", "ahmad", "al-sabah", "" }, "Dr.");
			Assert.Equal(new[] { "Dr. Mohammad Ahmad Al-Sabah", "Mohammad", "Ahmad", "Al-Sabah" }, new[] { name.Full, name.First, name.Middle, name.Last });
			Assert.Equal("أنثى", new Sex(false).Text.Arabic());
			Assert.Equal("AB+", new BloodType("ab+").Full);
			Assert.Throws<System.ArgumentException>(() => new BloodType("Q+"));
		}
	}
}
