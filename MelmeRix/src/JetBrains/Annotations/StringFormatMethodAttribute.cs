/*
 * Marker for constructors and methods that stores the name of the parameter holding the format
 * string, so analysis tools can match placeholders against the arguments after it.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace JetBrains.Annotations {
/// <summary>Indicates that the marked method builds string by format pattern and (optional) arguments. Parameter, which contains format string, should be given in constructor. The format string should be in <see cref="string.Format(string,object[])" />-like form</summary>
/// <example>
/// <code>
/// [StringFormatMethod("message")]
/// void ShowError(string message, params object[] args) { /* do something */ }
/// void Foo() {
///   ShowError("Failed: {0}"); // Warning: Non-existing argument in format string
/// }
/// </code>
/// </example>
[ExcludeFromCodeCoverage]
[AttributeUsage(AttributeTargets.Constructor | 
                AttributeTargets.Method)]
public sealed class StringFormatMethodAttribute : Attribute 
{
  /// <param name="formatParameterName">Specifies which parameter of an annotated method should be treated as format-string</param>
  public StringFormatMethodAttribute(string formatParameterName) {
    // The name is kept exactly as given; nothing checks that it names a real parameter of the
    // annotated member.
    FormatParameterName = formatParameterName;
  }
  /// <summary>
  /// Marked UsedImplicitly so analysis does not report it as unread; only the constructor sets it.
  /// </summary>
  [UsedImplicitly]
  public string FormatParameterName { get; private set; }
}
}
