/*
 * Checks the number-to-words formatters. The Arabic one is a static Format with optional gender,
 * case and counted-noun arguments. The English one is an instance that also works as a format
 * provider. Each assertion pins an exact output string, so any change to wording, spacing or
 * separators in either formatter fails here.
 */
using System;
using MelmeRix.Localization.NaturalLanguage;
using MelmeRix.Localization.NaturalLanguage.Arabic;
using MelmeRix.Localization.NaturalLanguage.English;
using Xunit;

namespace MelmeRix.Tests
{
	public class NumberToTextTests
	{
		[Fact]
		public void NumbersInArabicWords()
		{
			Assert.Equal("ألف", ArabicNumberToTextFormatter.Format(1000));
			Assert.Equal("ألفان", ArabicNumberToTextFormatter.Format(2000));
			Assert.Equal("واحد وعشرون", ArabicNumberToTextFormatter.Format(21));
		}

		[Fact]
		public void NumbersInEnglishWords()
		{
			// Passing the Default instance to int.ToString routes the number through the English
			// formatter. Groups are joined by ", " and no "and" appears inside a group.
			Assert.Equal("one million, two hundred thirty four thousand, five hundred sixty seven", 1234567.ToString(EnglishNumberToTextFormatter.Default));
		}

		[Fact]
		public void ArabicFollowsGenderCaseAndCountedEntity()
		{
			Assert.Equal("صفر", ArabicNumberToTextFormatter.Format(0));
			Assert.Equal("مليون", ArabicNumberToTextFormatter.Format(1000000));
			Assert.Equal("ألفان وإثنان", ArabicNumberToTextFormatter.Format(2002));
			Assert.Equal("إحدى وعشرين", ArabicNumberToTextFormatter.Format(21, Gender.Feminine, CaseForm.Accusative));
			// Asking for feminine gender still gives the same words before the thousands word as
			// the other calls: "أحد عشر" for 11000 and "ثلاثة" for 3000.
			Assert.Equal("أحد عشر ألفاً", ArabicNumberToTextFormatter.Format(11000, Gender.Feminine, CaseForm.Accusative));
			Assert.Equal("ثلاثة آلاف", ArabicNumberToTextFormatter.Format(3000, Gender.Feminine));
			Assert.Equal("مليون ومئتان وأربعة وثلاثون ألفاً وخمسمئة وسبعة وستون", ArabicNumberToTextFormatter.Format(1234567));
			Assert.Equal("مئة ألف", ArabicNumberToTextFormatter.Format(100000, Gender.Masculine, CaseForm.Accusative));
			Assert.Equal("مئتا ألف", ArabicNumberToTextFormatter.Format(200000));
			Assert.Equal("إثنتين", ArabicNumberToTextFormatter.Format(2, Gender.Feminine, CaseForm.Accusative));
			// The identify flag puts the definite article on every word, including the first.
			Assert.Equal("المئة والخمسة والعشرون", ArabicNumberToTextFormatter.Format(125, identify: true));

			// Each With call maps a set of genders, cases and numeric forms to one spelling of the
			// noun. Flags combine with "|", so one spelling can serve several forms.
			var books = new CountedEntity()
				.With(Gender.All, CaseForm.All, NumericForm.One, "كتاب")
				.With(Gender.All, CaseForm.All, NumericForm.Two, "كتابان")
				.With(Gender.All, CaseForm.All, NumericForm.ThreeToNine | NumericForm.Ten, "كتب")
				.With(Gender.All, CaseForm.All, NumericForm.AboveTen, "كتاباً");
			// These show where the noun goes. For 1 it comes before "واحد". For 2 the dual noun
			// stands alone. For 3 the plural follows the number. For 15, with the third argument
			// true, the noun comes first.
			Assert.Equal("كتاب واحد", ArabicNumberToTextFormatter.Format(1, books, false, Gender.Masculine));
			Assert.Equal("كتابان", ArabicNumberToTextFormatter.Format(2, books, false, Gender.Masculine));
			Assert.Equal("ثلاثة كتب", ArabicNumberToTextFormatter.Format(3, books, false, Gender.Masculine));
			Assert.Equal("كتاباً خمسة عشر", ArabicNumberToTextFormatter.Format(15, books, true, Gender.Masculine));

			// A hundreds part can sit inside a larger group: 103000 reads as one thousands group.
			// In 101000, by contrast, a hundred-thousand is followed by a separate thousand.
			Assert.Equal("مئة وثلاثة آلاف", ArabicNumberToTextFormatter.Format(103000));
			Assert.Equal("مئة وعشرة آلاف", ArabicNumberToTextFormatter.Format(110000));
			Assert.Equal("مئتان وثلاثة ملايين", ArabicNumberToTextFormatter.Format(203000000));
			Assert.Equal("مئة ألف وألف", ArabicNumberToTextFormatter.Format(101000));
			Assert.Equal("مئة ألف وألفان", ArabicNumberToTextFormatter.Format(102000));

			var dinars = new CountedEntity()
				.With(Gender.All, CaseForm.All, NumericForm.One, "دينار")
				.With(Gender.All, CaseForm.Nominative, NumericForm.Two, "ديناران")
				.With(Gender.All, CaseForm.Accusative | CaseForm.Genitive, NumericForm.Two, "دينارين")
				.With(Gender.All, CaseForm.All, NumericForm.ThreeToNine | NumericForm.Ten, "دنانير")
				.With(Gender.All, CaseForm.Nominative | CaseForm.Genitive, NumericForm.AboveTen, "دينار")
				.With(Gender.All, CaseForm.Accusative, NumericForm.AboveTen, "ديناراً");
			// The spelling follows the last counted part. 25 and 250 take the accusative above-ten
			// form. 200, 2000, 11000 and 25000 end on a hundreds or thousands word and take
			// "دينار". 105 ends on 5 and takes the plural "دنانير".
			Func<ulong, string> amount = n => ArabicNumberToTextFormatter.Format(n, dinars, false, Gender.Masculine);
			Assert.Equal("خمسة وعشرون ديناراً", amount(25));
			Assert.Equal("مئتان وخمسون ديناراً", amount(250));
			Assert.Equal("مئتا دينار", amount(200));
			Assert.Equal("ألفا دينار", amount(2000));
			Assert.Equal("أحد عشر ألف دينار", amount(11000));
			Assert.Equal("خمسة وعشرون ألف دينار", amount(25000));
			Assert.Equal("مئة وخمسة دنانير", amount(105));
		}

		[Fact]
		public void EnglishScalesFormatProviderAndErrors()
		{
			var english = EnglishNumberToTextFormatter.Default;
			// Zero has its own word rather than giving an empty string.
			Assert.Equal("zero", english.Format(0));
			Assert.Equal("nine hundred ninety nine trillion, nine hundred ninety nine billion, nine hundred ninety nine million, nine hundred ninety nine thousand, nine hundred ninety nine",
				english.Format(999999999999999));
			// long.MaxValue is 9,223,372,036,854,775,807, so the text starts at the quintillion
			// scale.
			Assert.StartsWith("nine quintillion, two hundred twenty three quadrillion,", english.Format(long.MaxValue));
			// With the provider from ToFormatProvider, the N2T specifier gives words, while the
			// same argument without a specifier stays as digits.
			Assert.Equal("forty two / 42", string.Format(english.ToFormatProvider(), "{0:N2T} / {0}", 42));
			// A numeric string is accepted. A fractional value and a negative value are rejected,
			// each with its own exception type.
			Assert.Equal("one hundred one", english.Format("101"));
			Assert.Throws<ArgumentException>(() => english.Format(4.5));
			Assert.Throws<ArgumentOutOfRangeException>(() => english.Format(-5));
		}
	}
}
