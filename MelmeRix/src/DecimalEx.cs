/*
 * Holds the text forms of common decimal values as string constants and provides ceiling-style
 * rounding of a decimal up to a step such as 0.05.
 */
using System;

namespace MelmeRix
{
  /// <summary>
  /// A (somewhat) quick way to shorten the Decimal.&lt;member&gt; without having to use <c>using static Decimal;</c>
  /// </summary>
  public static class DecimalEx
  {
    #region (Static Field) Zero

    /// <summary>
    /// Represents the normal value '<c>0</c>'.
    /// </summary>
    public const string Zero = "0";

    #endregion

    #region (Static Field) One

    /// <summary>
    /// Represents the normal value '<c>1</c>'.
    /// </summary>
    public const string One = "1";

    #endregion

    #region (Static Field) MinusOne

    /// <summary>
    /// Represents the normal value '<c>-1</c>'.
    /// </summary>
    public const string MinusOne = "-1";

    #endregion

    #region (Static Field) MaxValue

    /// <summary>
    /// Represents the value '<c>79228162514264337593543950335</c>'.
    /// </summary>
    public const string MaxValue = "79228162514264337593543950335";

    #endregion

    #region (Static Field) MinValue

    /// <summary>
    /// Represents the value '<c>-79228162514264337593543950335</c>'.
    /// </summary>
    public const string MinValue = "-79228162514264337593543950335";

    #endregion

    /// <summary>
    /// Rounds up to the next multiple of fraction by dividing, taking the ceiling and multiplying
    /// back: 1.21 with 0.05 gives ceiling(24.2) = 25, and 25 times 0.05 is 1.25.
    /// </summary>
    public static decimal RoundUpTo(this decimal num, decimal fraction)
    {
      // A zero fraction would divide by zero, so it falls back to the whole-number ceiling.
      return fraction == Decimal.Zero ? 
        Math.Ceiling(num) : 
        Math.Ceiling(num / fraction) * fraction;
    }

    public static decimal RoundUpTo01(this decimal num)
    {
      return Math.Ceiling(num / 0.01m) * 0.01m;
    }

    /// <summary>
    /// Ceiling moves toward positive infinity, so negative numbers move toward zero: -1.21 gives
    /// ceiling(-24.2) = -24, i.e. -1.20.
    /// </summary>
    public static decimal RoundUpTo05(this decimal num)
    {
      return Math.Ceiling(num / 0.05m) * 0.05m;
    }

    public static decimal RoundUpTo001(this decimal num)
    {
      return Math.Ceiling(num / 0.001m) * 0.001m;
    }

    public static decimal RoundUpTo005(this decimal num)
    {
      return Math.Ceiling(num / 0.005m) * 0.005m;
    }
  }
}
