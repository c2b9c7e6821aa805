/*
 * Marker attribute for attribute classes that records one required base type, wrapped in a
 * one-element array, for analysis tools to read.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace JetBrains.Annotations {
/// <summary>
/// When applied to an attribute class, indicates the base type that targets of that attribute must derive from.
/// </summary>
[ExcludeFromCodeCoverage]
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
[BaseTypeRequired(typeof(Attribute))]
public sealed class BaseTypeRequiredAttribute : Attribute
{
  public BaseTypeRequiredAttribute(Type baseType) {
    // A null argument becomes a null element; it is not rejected.
    BaseTypes = new[] { baseType };
  }
  public Type[] BaseTypes { get; private set; }
}
}
