/*
 * An IFormatProvider that is its own ICustomFormatter and replaces a null or blank argument with
 * the text given after ?? in the format item. A present argument under ?? gets its plain text; without
 * ?? it returns null, which string.Format treats as a request for the argument's normal formatting.
 */
using System;

namespace MelmeRix
{
  /// <summary>
  /// A custom format provider that is like the null coalesce operator <c>??</c>,
  /// but also checks if a string is empty or whitespace when deciding what
  /// value to use. Same semantics as <see cref="string.IsNullOrWhiteSpace"/>.
  ///  <para/>
  /// Usage: <br/>
  /// <c>string message = string.Format(new CoalesceNullAndStringNullOrWhitespaceFormatProvider(), "Account Name: {0:??}", name);</c>  <br/>
  /// If <c>name</c> is <c>null</c>, <c>""</c> or <c>"    "</c>: <c>"Account Name: "</c> <br/>
  /// If you want to include a default value send it after the '??' <br/>
  /// <c>string message = string.Format(new CoalesceNullAndStringNullOrWhitespaceFormatProvider(), "Account Name: {0:??[No Account Name]}", name);</c>  <br/>
  /// If <c>name</c> is <c>null</c>, <c>""</c> or <c>"    "</c>: <c>"Account Name: [No Account Name]"</c>
  /// </summary>
  public class CoalesceNullAndStringNullOrWhitespaceFormatProvider : IFormatProvider, ICustomFormatter
  {
    public object? GetFormat(Type? formatType)
    {
      if (formatType != typeof(ICustomFormatter))
        return null;
      return this;
    }

    public string? Format(string? format, object? arg, IFormatProvider? formatProvider)
    {
      if (string.IsNullOrEmpty(format) || !format!.StartsWith("??"))
        return null;

      // Only strings are tested for whitespace; any other non-null argument counts as present,
      // even one whose ToString is blank.
      var argIsNullOrWhitespace = (arg is string argString) ? string.IsNullOrWhiteSpace(argString) : arg == null;
      if (!argIsNullOrWhitespace)
        return (arg as IFormattable)?.ToString(null, formatProvider) ?? arg!.ToString();

      var nullValue = format.Substring(2);
      // One pair of matching quotes around the fallback is removed: ??'N/A' yields N/A, and ??N/A
      // also yields N/A.
      if ((nullValue.StartsWith("'") && nullValue.EndsWith("'")) ||
          (nullValue.StartsWith("\"") && nullValue.EndsWith("\"")))
        nullValue = nullValue.Substring(1, nullValue.Length - 2);

      return nullValue;
    }
  }
}
