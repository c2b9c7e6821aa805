/*
 * Splits a 12-digit identifier into a date of birth, a serial and a check digit, and flags whether
 * each part is valid. Every property is recomputed whenever Value is set, including from the
 * constructor. IsValidCivilId repeats the same checks statically.
 */
using System;
using System.Globalization;
using System.Linq;

namespace MelmeRix.Globalization
{
    public class KwCivilIdInfo : ComponentModel.ObservableObject
    {
        private string _Value;
		private DateTime _DateOfBirth;
		private int _Serial;
		private int _CheckDigit;
		private bool _IsValid;
		private bool _IsCheckDigitValid;
		private bool _IsBirthdayValid;

		public KwCivilIdInfo(string str)
		{
            Value = str;
		}

	    void ProcessValue(string value)
	    {
		    if (String.IsNullOrWhiteSpace(value))
		    {
			    throw new ArgumentException("Empty string is not a Civil ID");
		    }

		    var trimmedValue = value.Trim();

		    if (trimmedValue.Length != 12)
		    {
			    throw new ArgumentException("String should be exactly 12 digits in length");
		    }

		    var chars = new int[12];

		    for (var i = 0 ; i < 12 ; i++)
		    {
			    // After trimming, each of the 12 characters must have a Unicode digit value.
			    // GetDigitValue returns -1 otherwise, and it accepts digits from any script.
			    var digitValue = CharUnicodeInfo.GetDigitValue(trimmedValue, i);
			    if (digitValue < 0)
			    {
				    throw new ArgumentException("Only digits are allowed in Civil ID");
			    }

			    chars[i] = digitValue;
		    }

		    CheckDigit = chars[11];
		    // Digits at indexes 7 to 10 are read as one decimal number, e.g. 3, 0, 4, 2 gives
		    // 3042.
		    Serial = 1000 * chars[7]
			    + 100 * chars[8]
			    + 10 * chars[9]
			    + chars[10];

		    // Each digit is multiplied by the Weights entry at the same index and the products are
		    // summed modulo 11. The check passes when 11 minus the remainder equals the last
		    // digit, so remainders 0 and 1 never match.
		    var result = chars.Zip(Weights, (v, w) => v * w).Sum() % 11;
		    IsCheckDigitValid = (11 - result) == CheckDigit;

		    var century = chars[0];
		    // The first digit picks the century as 1700 + 100 * digit, e.g. leading digits 2, 8, 5
		    // give 1985 and 3, 0, 1 give 2001.
		    var year = 1700 + 100 * century + 10 * chars[1] + chars[2];
		    var month = 10 * chars[3] + chars[4];
		    var day = 10 * chars[5] + chars[6];

		    DateTime dob;
		    var dateValue = year.ToString("0000") + month.ToString("00") + day.ToString("00");
		    // Impossible dates, e.g. month 13, make TryParseExact fail and leave DateOfBirth at
		    // default(DateTime).
		    IsBirthdayValid = DateTime.TryParseExact(dateValue, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out dob);
			DateOfBirth = dob;

			IsValid = IsCheckDigitValid && IsBirthdayValid;
	    }

		public string Value
		{
            get { return _Value; }
		    set
		    {
		        // The value is stored before parsing, so a value that makes ProcessValue throw
		        // stays in Value while the derived properties keep their earlier results.
		        Set(ref _Value, value);
                ProcessValue(value);
            }
	    }

		public DateTime DateOfBirth
		{
			get { return _DateOfBirth; }
			private set { Set(ref _DateOfBirth, value); }
		}

		public int Serial
		{
			get { return _Serial; }
			private set { Set(ref _Serial, value); }
		}

		public int CheckDigit
		{
			get { return _CheckDigit; }
			private set { Set(ref _CheckDigit, value); }
		}

		public bool IsValid
		{
			get { return _IsValid; }
			private set { Set(ref _IsValid, value); }
		}

		public bool IsCheckDigitValid
		{
			get { return _IsCheckDigitValid; }
			private set { Set(ref _IsCheckDigitValid, value); }
		}

		public bool IsBirthdayValid
		{
			get { return _IsBirthdayValid; }
			private set { Set(ref _IsBirthdayValid, value); }
		}

	    /// <summary>
	    /// Runs the same checks as ProcessValue but returns false at the first failure instead of
	    /// throwing.
	    /// </summary>
	    public static bool IsValidCivilId(string civilId)
	    {
		    if (String.IsNullOrWhiteSpace(civilId))
		    {
			    return false;
		    }

		    var trimmedValue = civilId.Trim();

		    if (trimmedValue.Length != 12)
		    {
			    return false;
		    }

		    var digits = new int[12];

		    for (var i = 0 ; i < 12 ; i++)
		    {
			    var digitValue = CharUnicodeInfo.GetDigitValue(trimmedValue, i);
			    if (digitValue < 0)
			    {
				    return false;
			    }

			    digits[i] = digitValue;
		    }

		    var checkDigit = digits[11];
		    var result = digits.Zip(Weights, (v, w) => v * w).Sum() % 11;
		    if ((11 - result) != checkDigit)
		    {
			    return false;
		    }

		    var year = 1700 + 100 * digits[0] + 10 * digits[1] + digits[2];
		    var month = 10 * digits[3] + digits[4];
		    var day = 10 * digits[5] + digits[6];

		    DateTime dob;
		    var dateValue = year.ToString("0000") + month.ToString("00") + day.ToString("00");
		    return DateTime.TryParseExact(dateValue, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out dob);
	    }

        private static readonly byte[] Weights = {2,1,6,3,7,9,10,5,8,4,2,0};
	}
}
