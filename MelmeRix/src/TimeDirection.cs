namespace MelmeRix
{
    /// <summary>
    /// Whether to look back or ahead in time, e.g. for the day of week to move to.
    /// </summary>
    public enum TimeDirection
    {
        Past,
        Future
    }
}
