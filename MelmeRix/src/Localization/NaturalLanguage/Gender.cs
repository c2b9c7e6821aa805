/*
 * Flag enum of grammatical gender; Any is no bit, All is 3.
 */
namespace MelmeRix.Localization.NaturalLanguage
{
    using System;

    [Flags]
    public enum Gender
    {
        Any = 0,
        Masculine = 1 << 0,
        Feminine = 1 << 1,

        All = Masculine | Feminine,
    }
}
