/*
 * Chainable StringBuilder helpers that append only when a condition holds or the text is
 * non-blank, repeat a string, pad to a column width and indent. Every method validates sb first
 * and returns the same instance, so calls can be strung together, e.g. sb.AppendIf(x,
 * a).AppendLineIf(y).
 */
#region

using JetBrains.Annotations;
using MelmeRix.Validation;
using System.Text;

#endregion

namespace MelmeRix
{
  /// <summary>
  /// Provides extension methods to the <see cref="StringBuilder"/> class.
  /// </summary>
  public static class StringBuilderExtensions
  {
    /// <summary>
    /// Appends a string if a condition is <c>true</c>.
    /// </summary>
    /// <param name="sb">The <see cref="StringBuilder"/> instance.</param>
    /// <param name="condition">The condition.</param>
    /// <param name="str">The string to append.</param>
    /// <returns>The <see cref="StringBuilder"/> instance.</returns>
    /// <exception cref="System.ArgumentNullException">sb</exception>
    [ContractAnnotation("sb:null=>halt")]
    public static StringBuilder AppendIf(this StringBuilder sb, bool condition, string str)
    {
      ArgumentValidation.VerifyNotNull(sb, nameof(sb));
      // When condition is false str is never touched; when it is true a null str appends nothing.
      if (condition)
        sb.Append(str);
      // The same instance is returned even when nothing was appended.
      return sb;
    }

    /// <summary>
    /// Appends the specified string only if it is not null.
    /// </summary>
    /// <param name="sb">The <see cref="StringBuilder"/> instance.</param>
    /// <param name="str">The string to append.</param>
    /// <returns>The <see cref="StringBuilder"/> instance.</returns>
    /// <exception cref="System.ArgumentNullException">sb</exception>
    /// <remarks>
    /// This exists because `sb.Append(null)` results in an ArgumentNullException,
    /// and is also provided for interface parity with <c>AppendLineIfNotNull()</c>.
    /// </remarks>
    [ContractAnnotation("sb:null=>halt")]
    public static StringBuilder AppendIfNotNull(this StringBuilder sb, string str)
    {
      ArgumentValidation.VerifyNotNull(sb, nameof(sb));
      // An empty string passes this test and is appended, adding no characters.
      if (str != null)
        sb.Append(str);
      return sb;
    }

    /// <summary>
    /// Appends the specified string only if it is not null and no empty.
    /// </summary>
    /// <param name="sb">The <see cref="StringBuilder"/> instance.</param>
    /// <param name="str">The string to append.</param>
    /// <returns>The <see cref="StringBuilder"/> instance.</returns>
    /// <exception cref="System.ArgumentNullException">sb</exception>
    [ContractAnnotation("sb:null=>halt")]
    public static StringBuilder AppendIfNotNullNorEmpty(this StringBuilder sb, string str)
    {
      ArgumentValidation.VerifyNotNull(sb, nameof(sb));
      // Whitespace-only text such as two spaces passes here and is appended; only null and empty
      // are skipped.
      if (!string.IsNullOrEmpty(str))
        sb.Append(str);
      return sb;
    }

    /// <summary>
    /// Appends the specified string only if it is not null and no white space.
    /// </summary>
    /// <param name="sb">The <see cref="StringBuilder"/> instance.</param>
    /// <param name="str">The string to append.</param>
    /// <returns>The <see cref="StringBuilder"/> instance.</returns>
    /// <exception cref="System.ArgumentNullException">sb</exception>
    [ContractAnnotation("sb:null=>halt")]
    public static StringBuilder AppendIfNotNullNorWhiteSpace(this StringBuilder sb, string str)
    {
      ArgumentValidation.VerifyNotNull(sb, nameof(sb));
      // Skips null, empty and whitespace-only text; text with content is appended whole,
      // surrounding spaces included.
      if (!string.IsNullOrWhiteSpace(str))
        sb.Append(str);
      return sb;
    }

    /// <summary>
    /// Appends a newline if the condition is true.
    /// </summary>
    /// <param name="sb">The <see cref="StringBuilder"/> instance.</param>
    /// <param name="condition">The condition.</param>
    /// <returns>The <see cref="StringBuilder"/> instance.</returns>
    /// <exception cref="System.ArgumentNullException">sb</exception>
    [ContractAnnotation("sb:null=>halt")]
    public static StringBuilder AppendLineIf(this StringBuilder sb, bool condition)
    {
      ArgumentValidation.VerifyNotNull(sb, nameof(sb));
      // AppendLine adds Environment.NewLine, so the line break differs by platform.
      if (condition)
        sb.AppendLine();
      return sb;
    }

    /// <summary>
    /// Appends a string and a newline if the condition is true.
    /// </summary>
    /// <param name="sb">The <see cref="StringBuilder"/> instance.</param>
    /// <param name="condition">The condition.</param>
    /// <param name="str">The string to append.</param>
    /// <returns>The <see cref="StringBuilder"/> instance.</returns>
    /// <exception cref="System.ArgumentNullException">sb</exception>
    [ContractAnnotation("sb:null=>halt")]
    public static StringBuilder AppendLineIf(this StringBuilder sb, bool condition, string str)
    {
      ArgumentValidation.VerifyNotNull(sb, nameof(sb));
      // Appends str and then the line break; a null str still adds the line break.
      if (condition)
        sb.AppendLine(str);
      return sb;
    }

    /// <summary>
    /// Appends the specified string repeatedly the specifed number of times.
    /// </summary>
    /// <param name="sb">The <see cref="StringBuilder"/> instance.</param>
    /// <param name="str">The string.</param>
    /// <param name="repeatCount">The repeat count.</param>
    /// <returns><c>this</c> (for chaining)</returns>
    [ContractAnnotation("sb:null=>halt")]
    public static StringBuilder Append(this StringBuilder sb, string str, int repeatCount)
    {
      // Instance methods win over extensions, so sb.Append(c, n) with a char c binds to
      // StringBuilder's own Append(char, int), not to this method.
      ArgumentValidation.VerifyNotNull(sb, nameof(sb));
      // Both checks come before the loop; repeatCount 0 appends nothing, and Append("ab", 3) adds
      // ababab.
      ArgumentValidation.VerifyGreaterThanOrEquals(repeatCount, 0, nameof(repeatCount));
      for (int i = 0; i < repeatCount; i++)
        sb.Append(str);
      return sb;
    }

    /// <summary>
    /// Appends the specified string padded on the left to the width specified.
    /// </summary>
    /// <param name="sb">The <see cref="StringBuilder"/> instance.</param>
    /// <param name="str">The string to append.</param>
    /// <param name="width">The width.</param>
    /// <returns>The ==_this== instance for chaining.</returns>
    [ContractAnnotation("sb:null=>halt")]
    public static StringBuilder AppendAlignRight(this StringBuilder sb, string str, int width)
    {
      ArgumentValidation.VerifyNotNull(sb, nameof(sb));
      // Width 0 pads nothing, so str is appended as it is.
      ArgumentValidation.VerifyGreaterThanOrEquals(width, 0, nameof(width));
      // str must be non-null because PadLeft is called on it. 42 with width 5 becomes three spaces
      // then 42, and text longer than width is appended whole, not cut.
      sb.Append(str.PadLeft(width));
      return sb;
    }

    /// <summary>
    /// Appends the specified string padded on the right to the width specified.
    /// </summary>
    /// <param name="sb">The <see cref="StringBuilder"/> instance.</param>
    /// <param name="str">The string to append.</param>
    /// <param name="width">The width.</param>
    /// <returns>The ==_this== instance for chaining.</returns>
    [ContractAnnotation("sb:null=>halt")]
    public static StringBuilder AppendAlignLeft(this StringBuilder sb, string str, int width)
    {
      ArgumentValidation.VerifyNotNull(sb, nameof(sb));
      ArgumentValidation.VerifyGreaterThanOrEquals(width, 0, nameof(width));
      // str must be non-null; ab with width 4 becomes ab plus two spaces, and longer text is
      // appended uncut.
      sb.Append(str.PadRight(width));
      return sb;
    }

    /// <summary>
    /// Indents with the specified indent string.
    /// </summary>
    /// <param name="sb">The instance.</param>
    /// <param name="level">The level.</param>
    /// <param name="indentString">The indent string.</param>
    /// <returns>The ==_this== instance for chaining.</returns>
    [ContractAnnotation("sb:null=>halt")]
    public static StringBuilder Indent(this StringBuilder sb, int level = 1, string indentString = "\t")
    {
      ArgumentValidation.VerifyNotNull(sb, nameof(sb));
      ArgumentValidation.VerifyGreaterThanOrEquals(level, 0, nameof(level));

      // The loop runs level times: level 0 adds nothing, and level 2 with an indent string of two
      // spaces adds four spaces.
      for (var i = 1; i <= level; i++)
        sb.Append(indentString);

      return sb;
    }
  }
}
