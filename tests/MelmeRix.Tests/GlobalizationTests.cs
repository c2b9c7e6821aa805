/*
 * Checks how a KwCivilIdInfo number is parsed into birth date, serial and check digit, together
 * with its validity rules, and checks the CultureInfo parent helpers.
 */
using System;
using System.Globalization;
using System.Linq;
using MelmeRix.Globalization;
using Xunit;

namespace MelmeRix.Tests
{
	public class GlobalizationTests
	{
		[Fact]
		public void CivilIdNumberGivesBirthDateSerialAndValidity()
		{
			// Surrounding spaces are tolerated: the padded number still parses as valid.
			var id = new KwCivilIdInfo(" 300022912347 ");
			Assert.True(id.IsValid);
			Assert.Equal(new DateTime(2000, 2, 29), id.DateOfBirth);
			Assert.Equal(1234, id.Serial);
			Assert.Equal(7, id.CheckDigit);
			Assert.True(KwCivilIdInfo.IsValidCivilId("300022912347"));
		}

		[Fact]
		public void CivilIdRulesAndCultureParents()
		{
			// Changing only the last digit fails the check-digit rule and therefore the whole
			// number. A number whose birth-date part is not a real day fails the birthday rule. A
			// wrong length or a non-digit throws in the constructor, while IsValidCivilId just
			// returns false.
			var wrongCheckDigit = new KwCivilIdInfo("300022912348");
			Assert.False(wrongCheckDigit.IsCheckDigitValid);
			Assert.False(wrongCheckDigit.IsValid);
			Assert.False(new KwCivilIdInfo("300023000012").IsBirthdayValid);
			Assert.False(KwCivilIdInfo.IsValidCivilId("300022912348") || KwCivilIdInfo.IsValidCivilId("30002290001x"));
			Assert.Throws<ArgumentException>(() => new KwCivilIdInfo("123"));
			Assert.Throws<ArgumentException>(() => new KwCivilIdInfo("30002290001x"));

			// Parents run from the culture itself up to the invariant culture, whose name is
			// empty, so the invariant culture counts as a parent of any culture.
			Assert.Equal(new[] { "ar-KW", "ar", "" }, new CultureInfo("ar-KW").EnumerateParents().Select(c => c.Name));
			Assert.True(new CultureInfo("ar").IsAParentOf(new CultureInfo("ar-KW")));
			Assert.False(new CultureInfo("en").IsAParentOf(new CultureInfo("ar-KW")));
			Assert.True(CultureInfo.InvariantCulture.IsAParentOf(new CultureInfo("en")));
		}
	}
}
