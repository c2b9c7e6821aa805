/*
 * Marker for API treated as used; the MeansImplicitUse tag carries that meaning to tools.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace JetBrains.Annotations {
/// <summary>This attribute is intended to mark publicly available API which should not be removed and so is treated as used.</summary>
[ExcludeFromCodeCoverage]
[MeansImplicitUse]
public sealed class PublicAPIAttribute : Attribute 
{
  public PublicAPIAttribute() 
  {}
  /// <summary>
  /// The comment argument is accepted but not stored.
  /// </summary>
  public PublicAPIAttribute(string comment) 
  {}
}
}
