/*
 * Spells a non-negative integer as Arabic counting words. Each word is chosen by gender,
 * grammatical case and the numeric form its neighbouring words require, and the result can carry
 * the definite prefix ال and a counted noun. A number that has its own entry in the shared
 * NumberInfos table is returned from that entry; otherwise the private Format cuts it into
 * three-digit groups from the right. The units group goes through GenerateHundreds, and the
 * thousands, millions and billions groups go through GenerateMills with a scale entity.
 * GenerateHundreds falls back to GenerateTens, which falls back to GenerateOnes; every lookup is a
 * first-match scan in TryGetNumberInfo, so entry order decides ties, and non-empty parts are
 * joined with " و".
 */
using MelmeRix.Localization;
using MelmeRix.Localization.NaturalLanguage;
using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace MelmeRix.Localization.NaturalLanguage.Arabic
{
    /// <summary>
    /// Holds no state besides the static tables NumberInfos and __ScaleEntities, which every lookup
    /// reads; all members are static and work only from their arguments and those tables.
    /// </summary>
    public static class ArabicNumberToTextFormatter
    {
        #region Fields
        /// <summary>
        /// Scanned in order by TryGetNumberInfo: each entry pairs a value and its text with the
        /// genders, cases and numeric forms it serves, and the first entry whose flags cover the
        /// request wins. Entries meant to precede another word carry their own separator: the
        /// Ten-form units end in a space and the TwentyToNinety-form units end in " و", so
        /// GenerateTens can concatenate them to a ten word directly. For 10 the two genders swap
        /// texts between the standalone pair (Zero | Ten) and the pair used in 11 to 19. The array
        /// is public and not readonly, so editing or replacing it changes every later lookup.
        /// </summary>
        public static NumberInfo[] NumberInfos =
        {
			#region One Unit

			new NumberInfo(0, "صفر", Gender.All, CaseForm.All, NumericForm.Zero, NumberTextualForm.Counting),

			#region One
			new NumberInfo(1, "واحد", Gender.Masculine, CaseForm.All                             , NumericForm.One, NumberTextualForm.Counting),
            new NumberInfo(1, "واحدة", Gender.Feminine, CaseForm.All                             , NumericForm.One, NumberTextualForm.Counting),
			new NumberInfo(1, "أحد ", Gender.Masculine, CaseForm.All                             , NumericForm.Ten, NumberTextualForm.Counting),
			new NumberInfo(1, "واحد و", Gender.Masculine, CaseForm.All, NumericForm.TwentyToNinety, NumberTextualForm.Counting),
			new NumberInfo(1, "إحدى ", Gender.Feminine, CaseForm.All                             , NumericForm.Ten, NumberTextualForm.Counting),
            new NumberInfo(1, "إحدى و", Gender.Feminine, CaseForm.All, NumericForm.TwentyToNinety, NumberTextualForm.Counting),

            #endregion

            #region Two

            new NumberInfo(2, "إثنان", Gender.Masculine, CaseForm.Nominative                         , NumericForm.One         , NumberTextualForm.Counting),
			new NumberInfo(2, "إثنين", Gender.Masculine, CaseForm.Accusative | CaseForm.Genitive     , NumericForm.One         , NumberTextualForm.Counting),
			
            new NumberInfo(2, "إثنتان", Gender.Feminine, CaseForm.Nominative                         , NumericForm.One         , NumberTextualForm.Counting),
			new NumberInfo(2, "إثنتين", Gender.Feminine, CaseForm.Accusative | CaseForm.Genitive      , NumericForm.One         , NumberTextualForm.Counting),

			new NumberInfo(2, "إثنا ", Gender.Masculine, CaseForm.Nominative                         , NumericForm.Ten         , NumberTextualForm.Counting),
			new NumberInfo(2, "إثني ", Gender.Masculine, CaseForm.Accusative | CaseForm.Genitive     , NumericForm.Ten         , NumberTextualForm.Counting),

			new NumberInfo(2, "إثنان و", Gender.Masculine, CaseForm.Nominative                         , NumericForm.TwentyToNinety         , NumberTextualForm.Counting),
			new NumberInfo(2, "إثنين و", Gender.Masculine, CaseForm.Accusative | CaseForm.Genitive     , NumericForm.TwentyToNinety         , NumberTextualForm.Counting),

			new NumberInfo(2, "إثنتا ", Gender.Feminine, CaseForm.Nominative                         , NumericForm.Ten         , NumberTextualForm.Counting),
			new NumberInfo(2, "إثنتي ", Gender.Feminine, CaseForm.Accusative | CaseForm.Genitive     , NumericForm.Ten         , NumberTextualForm.Counting),

			new NumberInfo(2, "إثنتان و", Gender.Feminine, CaseForm.Nominative                         , NumericForm.TwentyToNinety         , NumberTextualForm.Counting),
			new NumberInfo(2, "إثنتين و", Gender.Feminine, CaseForm.Accusative | CaseForm.Genitive     , NumericForm.TwentyToNinety         , NumberTextualForm.Counting),

			#endregion

			#region Three to Nine

			new NumberInfo(3, "ثلاثة"  , Gender.Masculine, CaseForm.All                             , NumericForm.ThreeToNine         , NumberTextualForm.Counting),
            new NumberInfo(3, "ثلاث"  , Gender.Feminine, CaseForm.All                             , NumericForm.ThreeToNine         , NumberTextualForm.Counting),

			new NumberInfo(3, "ثلاثة ", Gender.Masculine, CaseForm.All   , NumericForm.ThreeToNine | NumericForm.Ten        , NumberTextualForm.Counting),
            new NumberInfo(3, "ثلاث " , Gender.Feminine, CaseForm.All    , NumericForm.ThreeToNine | NumericForm.Ten        , NumberTextualForm.Counting),

			new NumberInfo(3, "ثلاثة و", Gender.Masculine, CaseForm.All, NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),
			new NumberInfo(3, "ثلاث و" , Gender.Feminine, CaseForm.All , NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),

			new NumberInfo(4, "أربعة"  , Gender.Masculine, CaseForm.All                             , NumericForm.ThreeToNine         , NumberTextualForm.Counting),
            new NumberInfo(4, "أربع"  , Gender.Feminine, CaseForm.All                             , NumericForm.ThreeToNine         , NumberTextualForm.Counting),

			new NumberInfo(4, "أربعة ", Gender.Masculine, CaseForm.All   , NumericForm.ThreeToNine | NumericForm.Ten        , NumberTextualForm.Counting),
            new NumberInfo(4, "أربع " , Gender.Feminine, CaseForm.All    , NumericForm.ThreeToNine | NumericForm.Ten        , NumberTextualForm.Counting),

			new NumberInfo(4, "أربعة و", Gender.Masculine, CaseForm.All, NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),
			new NumberInfo(4, "أربع و" , Gender.Feminine, CaseForm.All , NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),

            new NumberInfo(5, "خمسة"  , Gender.Masculine, CaseForm.All                             , NumericForm.ThreeToNine         , NumberTextualForm.Counting),
            new NumberInfo(5, "خمس"  , Gender.Feminine, CaseForm.All                             , NumericForm.ThreeToNine         , NumberTextualForm.Counting),

			new NumberInfo(5, "خمسة ", Gender.Masculine, CaseForm.All   , NumericForm.ThreeToNine | NumericForm.Ten        , NumberTextualForm.Counting),
            new NumberInfo(5, "خمس " , Gender.Feminine, CaseForm.All    , NumericForm.ThreeToNine | NumericForm.Ten        , NumberTextualForm.Counting),

			new NumberInfo(5, "خمسة و", Gender.Masculine, CaseForm.All, NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),
			new NumberInfo(5, "خمس و" , Gender.Feminine, CaseForm.All , NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),

            new NumberInfo(6, "ستة"  , Gender.Masculine, CaseForm.All                             , NumericForm.ThreeToNine         , NumberTextualForm.Counting),
            new NumberInfo(6, "ست"  , Gender.Feminine, CaseForm.All                             , NumericForm.ThreeToNine         , NumberTextualForm.Counting),

			new NumberInfo(6, "ستة ", Gender.Masculine, CaseForm.All   , NumericForm.ThreeToNine | NumericForm.Ten        , NumberTextualForm.Counting),
            new NumberInfo(6, "ست " , Gender.Feminine, CaseForm.All    , NumericForm.ThreeToNine | NumericForm.Ten        , NumberTextualForm.Counting),

			new NumberInfo(6, "ستة و", Gender.Masculine, CaseForm.All, NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),
			new NumberInfo(6, "ست و" , Gender.Feminine, CaseForm.All , NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),

			new NumberInfo(7, "سبعة"  , Gender.Masculine, CaseForm.All                             , NumericForm.ThreeToNine         , NumberTextualForm.Counting),
            new NumberInfo(7, "سبع"  , Gender.Feminine, CaseForm.All                             , NumericForm.ThreeToNine         , NumberTextualForm.Counting),

			new NumberInfo(7, "سبعة ", Gender.Masculine, CaseForm.All   , NumericForm.ThreeToNine | NumericForm.Ten        , NumberTextualForm.Counting),
            new NumberInfo(7, "سبع " , Gender.Feminine, CaseForm.All    , NumericForm.ThreeToNine | NumericForm.Ten        , NumberTextualForm.Counting),

			new NumberInfo(7, "سبعة و", Gender.Masculine, CaseForm.All, NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),
			new NumberInfo(7, "سبع و" , Gender.Feminine, CaseForm.All , NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),

			new NumberInfo(8, "ثمانية"  , Gender.Masculine, CaseForm.All                             , NumericForm.ThreeToNine         , NumberTextualForm.Counting),
            new NumberInfo(8, "ثماني"  , Gender.Feminine, CaseForm.All                             , NumericForm.ThreeToNine         , NumberTextualForm.Counting),

			new NumberInfo(8, "ثمانية ", Gender.Masculine, CaseForm.All   , NumericForm.ThreeToNine | NumericForm.Ten        , NumberTextualForm.Counting),
            new NumberInfo(8, "ثماني " , Gender.Feminine, CaseForm.All    , NumericForm.ThreeToNine | NumericForm.Ten        , NumberTextualForm.Counting),

			new NumberInfo(8, "ثمانية و", Gender.Masculine, CaseForm.All, NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),
			new NumberInfo(8, "ثمان و" , Gender.Feminine, CaseForm.All , NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),

			new NumberInfo(9, "تسعة"  , Gender.Masculine, CaseForm.All                             , NumericForm.ThreeToNine         , NumberTextualForm.Counting),
            new NumberInfo(9, "تسع"  , Gender.Feminine, CaseForm.All                             , NumericForm.ThreeToNine         , NumberTextualForm.Counting),

			new NumberInfo(9, "تسعة ", Gender.Masculine, CaseForm.All   , NumericForm.ThreeToNine | NumericForm.Ten        , NumberTextualForm.Counting),
            new NumberInfo(9, "تسع " , Gender.Feminine, CaseForm.All    , NumericForm.ThreeToNine | NumericForm.Ten        , NumberTextualForm.Counting),

			new NumberInfo(9, "تسعة و", Gender.Masculine, CaseForm.All, NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),
			new NumberInfo(9, "تسع و" , Gender.Feminine, CaseForm.All , NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),

			#endregion

			#region Ten

			new NumberInfo(10, "عشرة", Gender.Masculine, CaseForm.All, NumericForm.Zero | NumericForm.Ten, NumberTextualForm.Counting),
            new NumberInfo(10, "عشر", Gender.Feminine, CaseForm.All, NumericForm.Zero | NumericForm.Ten, NumberTextualForm.Counting),

            new NumberInfo(10, "عشر" , Gender.Masculine, CaseForm.All, NumericForm.One | NumericForm.Two | NumericForm.ThreeToNine | NumericForm.Ten, NumberTextualForm.Counting),
            new NumberInfo(10, "عشرة", Gender.Feminine , CaseForm.All, NumericForm.One | NumericForm.Two | NumericForm.ThreeToNine | NumericForm.Ten, NumberTextualForm.Counting),
			
            #endregion

            #region Twenty to a Ninety

            new NumberInfo(20, "عشرون", Gender.All, CaseForm.Nominative                             , NumericForm.Zero | NumericForm.One | NumericForm.Two | NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),
            new NumberInfo(20, "عشرين", Gender.All, CaseForm.Accusative | CaseForm.Genitive     , NumericForm.Zero | NumericForm.One | NumericForm.Two | NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),

            new NumberInfo(30, "ثلاثون", Gender.All, CaseForm.Nominative                             , NumericForm.Zero | NumericForm.One | NumericForm.Two | NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),
            new NumberInfo(30, "ثلاثين", Gender.All, CaseForm.Accusative | CaseForm.Genitive     , NumericForm.Zero | NumericForm.One | NumericForm.Two | NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),

            new NumberInfo(40, "أربعون", Gender.All, CaseForm.Nominative                             , NumericForm.Zero | NumericForm.One | NumericForm.Two | NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),
            new NumberInfo(40, "أربعين", Gender.All, CaseForm.Accusative | CaseForm.Genitive     , NumericForm.Zero | NumericForm.One | NumericForm.Two | NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),

            new NumberInfo(50, "خمسون", Gender.All, CaseForm.Nominative                             , NumericForm.Zero | NumericForm.One | NumericForm.Two | NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),
            new NumberInfo(50, "خمسين", Gender.All, CaseForm.Accusative | CaseForm.Genitive     , NumericForm.Zero | NumericForm.One | NumericForm.Two | NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),

            new NumberInfo(60, "ستون", Gender.All, CaseForm.Nominative                             , NumericForm.Zero | NumericForm.One | NumericForm.Two | NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),
            new NumberInfo(60, "ستين", Gender.All, CaseForm.Accusative | CaseForm.Genitive     , NumericForm.Zero | NumericForm.One | NumericForm.Two | NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),

            new NumberInfo(70, "سبعون", Gender.All, CaseForm.Nominative                             , NumericForm.Zero | NumericForm.One | NumericForm.Two | NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),
            new NumberInfo(70, "سبعين", Gender.All, CaseForm.Accusative | CaseForm.Genitive     , NumericForm.Zero | NumericForm.One | NumericForm.Two | NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),

            new NumberInfo(80, "ثمانون", Gender.All, CaseForm.Nominative                             , NumericForm.Zero | NumericForm.One | NumericForm.Two | NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),
            new NumberInfo(80, "ثمانين", Gender.All, CaseForm.Accusative | CaseForm.Genitive     , NumericForm.Zero | NumericForm.One | NumericForm.Two | NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),

            new NumberInfo(90, "تسعون", Gender.All, CaseForm.Nominative                             , NumericForm.Zero | NumericForm.One | NumericForm.Two | NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),
            new NumberInfo(90, "تسعين", Gender.All, CaseForm.Accusative | CaseForm.Genitive     , NumericForm.Zero | NumericForm.One | NumericForm.Two | NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting),

            #endregion

            #endregion

            #region One Hundreds
            
            #region One Hundred

            new NumberInfo(100, "مئة", Gender.All, CaseForm.All, NumericForm.OneHundred, NumberTextualForm.Counting),

            #endregion

            #region Two Hundreds

            new NumberInfo(200, "مئتان", Gender.All, CaseForm.Nominative                         , NumericForm.TwoHundred         , NumberTextualForm.Counting),
            new NumberInfo(200, "مئتين", Gender.All, CaseForm.Accusative | CaseForm.Genitive     , NumericForm.TwoHundred         , NumberTextualForm.Counting),

			#endregion

			#region Three to Nine Hundreds

			new NumberInfo(300, "ثلاثمئة", Gender.All, CaseForm.All, NumericForm.ThreeToNineHundred, NumberTextualForm.Counting),
            new NumberInfo(400, "أربعمئة", Gender.All, CaseForm.All, NumericForm.ThreeToNineHundred, NumberTextualForm.Counting),
            new NumberInfo(500, "خمسمئة" , Gender.All, CaseForm.All, NumericForm.ThreeToNineHundred, NumberTextualForm.Counting),
            new NumberInfo(600, "ستمئة"  , Gender.All, CaseForm.All, NumericForm.ThreeToNineHundred, NumberTextualForm.Counting),
            new NumberInfo(700, "سبعمئة" , Gender.All, CaseForm.All, NumericForm.ThreeToNineHundred, NumberTextualForm.Counting),
            new NumberInfo(800, "ثمانمئة", Gender.All, CaseForm.All, NumericForm.ThreeToNineHundred, NumberTextualForm.Counting),
            new NumberInfo(900, "تسعمئة" , Gender.All, CaseForm.All, NumericForm.ThreeToNineHundred, NumberTextualForm.Counting),
            
            #endregion

            #endregion
		};

        /// <summary>
        /// Scale words indexed by group number minus one: entry 0 for thousands, 1 for millions, 2
        /// for billions. Each CountedEntity maps gender, case and numeric form to a word: One for
        /// the singular, Two for the dual, ThreeToNine | Ten for counts 3 to 10, and AboveTen for
        /// larger counts, where the accusative spelling differs from the nominative/genitive one.
        /// </summary>
        private static readonly CountedEntity[] __ScaleEntities =
        {
            new CountedEntity()
                .With(Gender.All, CaseForm.All, NumericForm.One, "ألف")
                .With(Gender.All, CaseForm.Nominative, NumericForm.Two, "ألفان")
                .With(Gender.All, CaseForm.Accusative | CaseForm.Genitive, NumericForm.Two, "ألفين")
                .With(Gender.All, CaseForm.All, NumericForm.ThreeToNine | NumericForm.Ten, "آلاف")
                .With(Gender.All, CaseForm.Nominative | CaseForm.Genitive, NumericForm.AboveTen, "ألف")
                .With(Gender.All, CaseForm.Accusative, NumericForm.AboveTen, "ألفاً"),
                               
            new CountedEntity()
                .With(Gender.All, CaseForm.All, NumericForm.One, "مليون")
                .With(Gender.All, CaseForm.Nominative, NumericForm.Two, "مليونان")
                .With(Gender.All, CaseForm.Accusative | CaseForm.Genitive, NumericForm.Two, "مليونين")
                .With(Gender.All, CaseForm.All, NumericForm.ThreeToNine | NumericForm.Ten, "ملايين")
                .With(Gender.All, CaseForm.Nominative| CaseForm.Genitive, NumericForm.AboveTen, "مليون")
                .With(Gender.All, CaseForm.Accusative, NumericForm.AboveTen, "مليوناً"),
            
                          
            new CountedEntity()
                .With(Gender.All, CaseForm.All, NumericForm.One, "مليار")
                .With(Gender.All, CaseForm.Nominative, NumericForm.Two, "ملياران")
                .With(Gender.All, CaseForm.Accusative | CaseForm.Genitive, NumericForm.Two, "مليارين")
                .With(Gender.All, CaseForm.All, NumericForm.ThreeToNine | NumericForm.Ten, "مليارات")
                .With(Gender.All, CaseForm.Nominative | CaseForm.Genitive, NumericForm.AboveTen, "مليار")
                .With(Gender.All, CaseForm.Accusative, NumericForm.AboveTen, "ملياراً")
        };
        #endregion

        #region Properties

        /// <summary>
        /// Names the language this formatter writes; it reads no state.
        /// </summary>
        public static Language Language { get { return Language.BuiltIn.Arabic; } }

        #endregion

        #region Public Members

        #region Format

        /// <summary>
        /// Spells number together with a counted noun. Zero gives an empty string, and one gives
        /// the noun's One form followed by the number word. Two gives the noun's dual form alone,
        /// with no number word, and every larger value goes to GenerateMills, where isSuffix puts
        /// the noun before the number instead of after it. CLSCompliant(false) is needed because
        /// ulong is not a CLS type.
        /// </summary>
        [CLSCompliant(false)]
        public static string Format(ulong number, CountedEntity counted, bool isSuffix, Gender gender, CaseForm caseForm = CaseForm.Nominative, bool identify = false)
        {
            // Only 0, 1 and 2 are settled here; for 3 and up the noun's form depends on the last
            // two digits, which GenerateMills works out.
            if (number == 0)
                return "";
            else if (number == 1)
                return counted[gender, caseForm, NumericForm.One] + " " + Format(1, gender, caseForm, identify);
            else if (number == 2)
                return counted[gender, caseForm, NumericForm.Two];
            else
                return GenerateMills(number, counted, gender, caseForm, identify, isSuffix);
        }

        /// <summary>
        /// Spells number alone, with no counted noun and no construct trimming; gender defaults to
        /// masculine and case to nominative.
        /// </summary>
        [CLSCompliant(false)]
        public static string Format(ulong number, Gender gender = Gender.Masculine, CaseForm caseForm = CaseForm.Nominative, bool identify = false)
        {
            return Format(number, gender, caseForm, identify, false);
        }

        /// <param name="construct">Whether a noun follows the number, so that its last word drops the nun of a dual and the tanween.</param>
        private static string Format(ulong number, Gender gender, CaseForm caseForm, bool identify, bool construct)
        {
            // A value that has a table entry for this gender and case is returned directly,
            // without being split into groups.
            var numberInfo = TryGetNumberInfo(number, gender, caseForm, NumericForm.Any, NumberTextualForm.Counting);

            // identify adds the prefix ال; construct removes every trailing ن, so a dual such as
            // the nominative 200 loses its final ن before the noun that follows.
            if (numberInfo != null)
                return (identify? "ال" : "") + (construct ? numberInfo.Text.TrimEnd('ن') : numberInfo.Text);
            

            // Reversing the invariant-culture digits lets groups of three be cut from the right,
            // as thousands are grouped. For 1234567 the reversed string is 7654321.
            var reversedNumberString = new string(number.ToString(CultureInfo.InvariantCulture).Reverse().ToArray());

            // One slot per three-digit group, rounded up, so seven digits give three groups. Slot
            // 0 holds the units group, slot 1 the thousands, slot 2 the millions and so on.
            var subNumbers = new ulong[(int)Math.Ceiling((decimal)reversedNumberString.Length / 3)];
            for (var i = 0; i < subNumbers.Length; i++)
            {
				// Each chunk is reversed back before parsing, so 7654321 yields 567, 234 and 1 in
				// slots 0, 1 and 2; the last chunk may hold fewer than three digits.
				subNumbers[i] = ulong.Parse(new string(reversedNumberString.Substring(i * 3, Math.Min(3, reversedNumberString.Length - (i * 3))).Reverse().ToArray()));
            }

			var sb = new StringBuilder();
			// Groups are written from the highest down, so the text reads in normal order.
			for (int index = subNumbers.Length - 1; index >= 0; index--)
			{
				// An all-zero group adds nothing, so 1000005 yields only the million part and the
				// 5, with no empty joiner between them.
				if (subNumbers[index] == 0)
					continue;

				string str;
				// Only the lowest non-zero group takes construct form, and only when the caller
				// asked for it: Take(index) selects the groups below this one, and all of them
				// must be zero.
				var isLast = construct && subNumbers.Take(index).All(n => n == 0);
				// Only the units group uses the caller's gender; the count in a thousands,
				// millions or billions group is spelled masculine, as passed to GenerateMills
				// below, and there isSuffix is false so the count precedes the scale word.
				if (index == 0)
					str = GenerateHundreds(subNumbers[index], gender, caseForm, NumericForm.Any, identify, isLast);
				else
                {
                    // Group 1 maps to scale entry 0 (thousands), group 2 to millions and group 3
                    // to billions.
                    int i = index - 1;
                    if (0 <= i && i < __ScaleEntities.Length)
						str = GenerateMills(subNumbers[index], __ScaleEntities[i], Gender.Masculine, caseForm, identify, false, isLast);
					else
						str = GenerateHundreds(subNumbers[index], gender, caseForm, NumericForm.Any, identify);
				}

				// Whitespace-only parts are dropped so they cannot leave a dangling joiner.
				if (!string.IsNullOrWhiteSpace(str))
				{
					// The joiner " و" goes only between parts, never before the first.
					if (sb.Length > 0)
						sb.Append(" و");

					sb.Append(str);
				}
			}

			return sb.ToString();
		}
		
		/// <summary>
		/// The number with the counted word in the form its last part asks for; <paramref name="construct"/> as in Format.
		/// </summary>
		private static string GenerateMills (ulong number, CountedEntity counted, Gender gender, CaseForm caseForm = CaseForm.Nominative, bool identify = false, bool isSuffix = false, bool construct = false)
		{
			// The last two digits decide the counted word's form. A remainder of 0 takes the
			// genitive AboveTen word, 3 to 9 the ThreeToNine word and 10 the Ten word. A remainder
			// of 11 to 99 takes the AboveTen word in the accusative, or in the genitive under
			// construct.
			var last = number % 100;
			string word;
			// A count of 1 gives the singular noun alone and 2 the dual alone, with no number
			// word. A larger count ending in 01 or 02 is split into its round part and its
			// remainder, joined with " و": 101 becomes GenerateMills(100), then " و", then the
			// singular noun. Only the remainder call receives construct.
			if (number == 0)
				return "";
			else if (number == 1)
				return counted[gender, caseForm, NumericForm.One];
			else if (number == 2)
				return construct ? counted[gender, caseForm, NumericForm.Two].TrimEnd('ن') : counted[gender, caseForm, NumericForm.Two];
			else if (last == 1 || last == 2)
				return GenerateMills(number - last, counted, gender, caseForm, identify, isSuffix) + " و" + GenerateMills(last, counted, gender, caseForm, identify, isSuffix, construct);
			else if (last == 0)
				word = counted[gender, CaseForm.Genitive, NumericForm.AboveTen];
			else if (last < 10)
				word = counted[gender, caseForm, NumericForm.ThreeToNine];
			else if (last == 10)
				word = counted[gender, caseForm, NumericForm.Ten];
			else
				word = counted[gender, construct ? CaseForm.Genitive : CaseForm.Accusative, NumericForm.AboveTen];

			// The number is put in construct form when its last two digits are zero and the noun
			// follows it, so 200 before the thousand word loses its final ن; with isSuffix the
			// noun comes first and nothing is trimmed. Trace 5000: the private Format passes group
			// 5 with the thousands entity, last = 5 selects the ThreeToNine word, and this call
			// spells 5 before it.
			var str = Format(number, gender, caseForm, identify, last == 0 && !isSuffix);
			// isSuffix puts the noun first; otherwise it follows the number, with one space
			// between them.
			return isSuffix ? word + " " + str : str + " " + word;
		}

		/// <summary>
		/// Spells a value below 1000, one three-digit group. A value with its own table entry is
		/// returned from it, and construct trimming happens only in that case. Otherwise the
		/// hundreds digit and the last two digits are spelled separately and joined with " و": 305
		/// becomes the 300 entry, " و", then GenerateTens(5). numericForm filters only the lookups
		/// of the whole value and of the round hundred.
		/// </summary>
		private static string GenerateHundreds(ulong number, Gender gender, CaseForm caseForm, NumericForm numericForm, bool identify, bool construct = false)
		{
			var numberInfo = TryGetNumberInfo(number, gender, caseForm, numericForm, NumberTextualForm.Counting);

			if (numberInfo != null)
				return (identify ? "ال" : "") + (construct ? numberInfo.Text.TrimEnd('ن') : numberInfo.Text);

			var hundreds = (number / 100);
			// The tens part is always looked up with NumericForm.Any, and it is built before
			// hundreds is checked, so a value below 100 is simply returned as that text.
			var tensText = GenerateTens(number % 100, gender, caseForm, NumericForm.Any, identify);
			
			if (hundreds == 0)
				return tensText;
			else if (hundreds <= 2)
			{
				var m = TryGetNumberInfo(hundreds * 100, gender,  caseForm, numericForm, NumberTextualForm.Counting);

				// A missing round-hundred entry yields the literal text NotImplemented rather than
				// an exception, and callers join it like any other word.
				if (m == null)
					return "NotImplemented";
				else
					return (identify ? "ال" : "") + m.Text + (string.IsNullOrWhiteSpace(tensText) ? "" : " و" + tensText);
			}
			else
			{
				// Same lookup and same text as the branch for 100 and 200.
				var m = TryGetNumberInfo(hundreds * 100, gender, caseForm, numericForm, NumberTextualForm.Counting);

				if (m == null)
					return "NotImplemented";
				else
					return (identify ? "ال" : "") + m.Text + (string.IsNullOrWhiteSpace(tensText) ? "" : " و" + tensText);
			}
		}

		/// <summary>
		/// Spells a value below 100. Table hits return directly; otherwise 1 to 9 go to
		/// GenerateOnes, and 11 to 19 become a Ten-form unit word followed by a ten word. Values 21
		/// to 99 become a TwentyToNinety-form unit word followed by the round ten. No construct
		/// trimming happens here, and identify puts ال on both words from 21 to 99 but only on the
		/// unit word from 11 to 19.
		/// </summary>
		private static string GenerateTens(ulong number, Gender gender, CaseForm caseForm, NumericForm numericForm, bool identify)
		{
			var numberInfo = TryGetNumberInfo(number, gender, caseForm, numericForm, NumberTextualForm.Counting);

			if (numberInfo != null)
				return (identify ? "ال" : "") + numberInfo.Text;

			// For 13 this gives tens 1 and ones 3; for 25, tens 2 and ones 5.
			var tens = (number / 10);
			var ones = (number % 10);

			if (tens == 0)
				return GenerateOnes(ones, gender, caseForm, NumericForm.Any, identify);

            // Trace 13 masculine: GenerateOnes(3, ..., Ten) skips the plain ThreeToNine entry and
            // finds the masculine 3 flagged ThreeToNine | Ten, whose text ends in a space. The
            // switch then requests ThreeToNine | Ten for 10, which the standalone Zero | Ten entry
            // lacks, so the masculine teen entry flagged One | Two | ThreeToNine | Ten is used.
            if (tens == 1)
            {
                NumberInfo m;
                switch (ones)
                {
                    case 0:
                        m = TryGetNumberInfo(10, gender, caseForm, NumericForm.Zero | NumericForm.Ten, NumberTextualForm.Counting);
                        break;
                    case 1:
                        m = TryGetNumberInfo(10, gender, caseForm, NumericForm.One | NumericForm.Ten, NumberTextualForm.Counting);
                        break;
                    case 2:
                        m = TryGetNumberInfo(10, gender, caseForm, NumericForm.Two | NumericForm.Ten, NumberTextualForm.Counting);
                        break;
                    default:
                        m = TryGetNumberInfo(10, gender, caseForm, NumericForm.ThreeToNine | NumericForm.Ten, NumberTextualForm.Counting);
                        break;
                }
                // No separator is added because the Ten-form unit text already ends in a space.
                return GenerateOnes(ones, gender, caseForm, NumericForm.Ten, identify) +  m.Text;
			}

			NumberInfo m2;

			// Each round-ten entry carries all of Zero, One, Two, ThreeToNine and TwentyToNinety,
			// so any of these requests matches both entries for the ten, and the case alone
			// chooses between its two spellings.
			switch (ones)
            {
                case 0:
                     m2 = TryGetNumberInfo(tens * 10, gender, caseForm, NumericForm.Zero | NumericForm.TwentyToNinety, NumberTextualForm.Counting);
                    break;
                case 1:
                    m2 = TryGetNumberInfo(tens * 10, gender, caseForm, NumericForm.One | NumericForm.TwentyToNinety, NumberTextualForm.Counting);
                    break;
                case 2:
                    m2 = TryGetNumberInfo(tens * 10, gender, caseForm, NumericForm.Two | NumericForm.TwentyToNinety, NumberTextualForm.Counting);
                    break;
                default:
                    m2 = TryGetNumberInfo(tens * 10, gender, caseForm, NumericForm.ThreeToNine | NumericForm.TwentyToNinety, NumberTextualForm.Counting);
                    break;
            }

			// The TwentyToNinety-form unit ends in " و", so 25 is the unit word with its joiner
			// followed directly by the round ten; identify prefixes ال to both words.
			return GenerateOnes(ones, gender, caseForm, NumericForm.TwentyToNinety, identify) + (identify ? "ال" : "") +  m2.Text;
		}

		/// <summary>
		/// Looks up a single digit in the requested numeric form: NumericForm.Ten for the first
		/// word of a teen, or TwentyToNinety for the first word of 21 to 99. It returns
		/// NotImplemented when no entry fits.
		/// </summary>
		private static string GenerateOnes(ulong number, Gender gender, CaseForm caseForm, NumericForm numericForm, bool identify)
		{
			var m = TryGetNumberInfo(number, gender, caseForm, numericForm, NumberTextualForm.Counting);

			if (m == null)
                return "NotImplemented";
            else
                return (identify ? "ال" : "") + m.Text;
        }
        #endregion

        /// <summary>
        /// Returns the first NumberInfo whose value equals number and whose gender, case and
        /// numeric-form flags each contain every requested bit, or null. Because HasFlag requires
        /// all requested bits, a request naming several numeric forms matches only entries carrying
        /// all of them, which is how GenerateTens picks the teen and twenties forms.
        /// </summary>
        private static NumberInfo TryGetNumberInfo(ulong number, Gender gender = Gender.Any, CaseForm caseForm = CaseForm.Any, NumericForm numericForm = NumericForm.Any, NumberTextualForm numberForm = NumberTextualForm.Counting)
        {
            // HasFlag with a zero value is true for every entry, so an unset case is replaced by
            // nominative; otherwise it would match whichever form happens to be listed first.
            if (caseForm == 0)
                caseForm = CaseForm.Nominative;

            // Scans the whole table on every call; NumberForm is compared for equality, not as
            // flags.
            return NumberInfos.FirstOrDefault(n => n.Value == number && n.Gender.HasFlag(gender) && n.CaseForm.HasFlag(caseForm) && n.NumericForm.HasFlag(numericForm) && n.NumberForm == numberForm);
        }

        #endregion
    }
}
