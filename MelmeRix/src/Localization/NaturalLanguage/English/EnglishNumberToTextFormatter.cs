/*
 * Spells a long out in English words. ProcessMills splits the number into three-digit groups from
 * the top, names each group with its scale word and recurses on the rest. ProcessHundreds words
 * one group, handing its last two digits to ProcessTens, which uses ProcessOnes for single digits.
 * Groups are joined with ", " and tens with a space, so 1234567 gives "one million, two hundred
 * thirty four thousand, five hundred sixty seven".
 */
using System;
using System.Globalization;

namespace MelmeRix.Localization.NaturalLanguage.English
{
	public class EnglishNumberToTextFormatter
		: NumberToTextFormatter
	{
		/// <summary>
		/// One shared instance, created with thread-safe initialization the first time Default is
		/// read.
		/// </summary>
		private static readonly Lazy<EnglishNumberToTextFormatter> _Default = new Lazy<EnglishNumberToTextFormatter>(true);
		public static    NumberToTextFormatter                     Default => _Default.Value;

		/// <summary>
		/// Index i names 1000^(i+1), so ProcessMills reads it at scale - 1.
		/// </summary>
		private static readonly string[] ScaleStrings = new[]
		{
			"thousand",
			"million",
			"billion",
			"trillion",
			"quadrillion",
			"quintillion",
			"sextillion",
			"septillion",
			"octillion",
			"nonillion",
			"decillion",
			"undecillion",
			"duodecillion",
			"tredecillion",
			"quattuordecillion",
			"quindecillion",
			"sexdecillion",
			"septendecillion",
			"octodecillion",
			"novemdecillion",
			"vigintillion"
		};

		public override Language Language => Language.BuiltIn.English;

		public override string Format(long number)
		{
			return ProcessMills(number);
		}

		private static string ProcessOnes(long number)
		{
			switch (number)
			{
				case 0:
					return "zero";

				case 1:
					return "one";

				case 2:
					return "two";

				case 3:
					return "three";

				case 4:
					return "four";

				case 5:
					return "five";

				case 6:
					return "six";

				case 7:
					return "seven";

				case 8:
					return "eight";

				case 9:
					return "nine";

				default:
					throw new ArgumentOutOfRangeException(nameof(number));
			}
		}

		private static string ProcessTens(long number)
		{
			if (number < 10)
				return ProcessOnes(number);

			switch (number)
			{
				case 10:
					return "ten";

				case 11:
					return "eleven";

				case 12:
					return "twelve";

				case 13:
					return "thirteen";

				case 14:
					return "fourteen";

				case 15:
					return "fifteen";

				case 16:
					return "sixteen";

				case 17:
					return "seventeen";

				case 18:
					return "eighteen";

				case 19:
					return "nineteen";

				case 20:
					return "twenty";

				default:
					// Values from 21 to 99 that are not whole tens join the tens word and the
					// digit with a space, e.g. 47 gives "forty seven".
					if (number > 20 && number < 30)
						return "twenty " + ProcessOnes(number % 10);

					if (number == 30)
						return "thirty";

					if (number > 30 && number < 40)
						return "thirty " + ProcessOnes(number % 10);

					if (number == 40)
						return "forty";

					if (number > 40 && number < 50)
						return "forty " + ProcessOnes(number % 10);

					if (number == 50)
						return "fifty";

					if (number > 50 && number < 60)
						return "fifty " + ProcessOnes(number % 10);

					if (number == 60)
						return "sixty";

					if (number > 60 && number < 70)
						return "sixty " + ProcessOnes(number % 10);

					if (number == 70)
						return "seventy";

					if (number > 70 && number < 80)
						return "seventy " + ProcessOnes(number % 10);

					if (number == 80)
						return "eighty";

					if (number > 80 && number < 90)
						return "eighty " + ProcessOnes(number % 10);

					if (number == 90)
						return "ninety";

					if (number > 90 && number < 100)
						return "ninety " + ProcessOnes(number % 10);

					throw new ArgumentOutOfRangeException(nameof(number));
			}
		}

		private static string ProcessHundreds(long number)
		{
			if (number < 100)
				return ProcessTens(number);

			if (number > 999)
				throw new ArgumentOutOfRangeException(nameof(number));

			long hundreds = number/100;
			long tens = number%100;
			// The tens > 0 test keeps round hundreds short: 300 gives "three hundred", and 305
			// gives "three hundred five".
			return ProcessOnes(hundreds) + " hundred" + (tens > 0 ? " " + ProcessTens(tens) : "");
		}

		private static string ProcessMills(long number)
		{
			if (number == 0)
				return ProcessOnes(number);

			int  numberOfDigits = number.ToString(CultureInfo.InvariantCulture).Length;

			if (numberOfDigits <= 3)
				return ProcessHundreds(number);

			// Scale is the number of whole three-digit groups below the leading one. For 7 digits
			// it is ceil(7/3) - 1 = 2, so den is 1,000,000. For 1000 (4 digits) it is 1, which
			// gives a quotient of 1 and a remainder of 0.
			int  scale = (int) Math.Ceiling(numberOfDigits/3.0) - 1;
			long  den = (long) Math.Pow(1000, scale);
			long  quotient = number/den;
			long  remainder = number%den;

			// The remainder is worded recursively only when it is non-zero, so 1000005 becomes
			// "one million, five" and 2000000 is just "two million".
			return ProcessHundreds(quotient) + " " + ScaleStrings[scale - 1] + (remainder > 0 ? ", " + ProcessMills(remainder) : "");
		}
	}
}
