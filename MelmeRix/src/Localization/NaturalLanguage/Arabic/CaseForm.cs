/*
 * Flag enums for Arabic grammar, one for case forms and one for numeric forms, each with Any as
 * zero, meaning no bit set.
 */
namespace MelmeRix.Localization.NaturalLanguage.Arabic
{
    using System;

    [Flags]
    public enum CaseForm
    {
        Any = 0,

        Nominative = 1 << 0, // رفع
        Accusative = 1 << 1, // نصب
        Genitive = 1 << 2, // جر

        All = Nominative | Accusative | Genitive,
    }

    [Flags]
    public enum NumericForm
    {
        Any = 0,

        Zero = 1 << 0,
        One = 1 << 1,
        Two = 1 << 2,
        ThreeToNine = 1 << 3,
        Ten = 1 << 4,
        TwentyToNinety = 1 << 5,
        OneHundred = 1 << 6,
        TwoHundred = 1 << 7,
        ThreeToNineHundred = 1 << 8,

        All = Int32.MaxValue,
        /// <summary>
        /// All is 0x7FFFFFFF, so AboveTen = 0x7FFFFFFF ^ 0x1F = 0x7FFFFFE0, which covers
        /// TwentyToNinety and above plus every unnamed higher bit.
        /// </summary>
        AboveTen = All ^ (Zero | One | Two | ThreeToNine | Ten),
    }
}
