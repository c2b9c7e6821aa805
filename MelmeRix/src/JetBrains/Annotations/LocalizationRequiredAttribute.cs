/*
 * Marker attribute carrying one Required flag, which is true when the parameterless constructor is
 * used.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace JetBrains.Annotations {
/// <summary>
/// Indicates that marked element should be localized or not.
/// </summary>
/// <example>
/// <code>
/// [LocalizationRequiredAttribute(true)]
/// class Foo {
///   string str = "my string"; // Warning: Localizable string
/// }
/// </code>
/// </example>
[ExcludeFromCodeCoverage]
[AttributeUsage(AttributeTargets.All)]
public sealed class LocalizationRequiredAttribute : Attribute
{
  public LocalizationRequiredAttribute() : this(true) 
  {}
  public LocalizationRequiredAttribute(bool required) 
  {
    Required = required;
  }
  [UsedImplicitly]
  public bool Required { get; private set; }
  /// <summary>
  /// Equal only to another instance of this type with the same Required value; null or any other
  /// type gives false.
  /// </summary>
  public override bool Equals(object obj) {
    var attribute = obj as LocalizationRequiredAttribute;
    return attribute != null && attribute.Required == Required;
  }
  /// <summary>
  /// Delegates to the base Attribute hash rather than deriving one from Required.
  /// </summary>
  public override int GetHashCode() {
    return base.GetHashCode();
  }
}
}
