/*
 * Picks the counting or the ranking textual form of a number.
 */
namespace MelmeRix.Localization.NaturalLanguage
{
    public enum NumberTextualForm
    {
        Counting,
        Ranking
    }
}
