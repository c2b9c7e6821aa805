/*
 * Marker attribute that stores one CollectionAccessType value, fixed at construction, describing
 * how the marked member touches a collection.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace JetBrains.Annotations {
/// <summary>Indicates how the marked method, constructor or property accesses a collection.</summary>
[ExcludeFromCodeCoverage]
[AttributeUsage(AttributeTargets.Constructor | 
                AttributeTargets.Method | 
                AttributeTargets.Property)]
public sealed class CollectionAccessAttribute : Attribute 
{
  /// <summary>
  /// Callers can read it but not change it.
  /// </summary>
  public CollectionAccessType CollectionAccessType { get; private set; }
  public CollectionAccessAttribute(CollectionAccessType collectionAccessType) {
    this.CollectionAccessType = collectionAccessType;
  }
}
}
