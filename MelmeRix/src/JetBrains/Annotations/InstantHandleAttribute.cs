/*
 * Stateless marker that can be placed only on parameters; its presence alone is what analysis
 * tools read.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace JetBrains.Annotations {
/// <summary>
/// Can be applied to symbols of types derived from IEnumerable as well as to symbols of Task
/// and Lazy classes to indicate that the value of a marked symbol should be used immediately
/// (for example, iterated as in case with IEnumerable).
/// </summary>
[ExcludeFromCodeCoverage]
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class InstantHandleAttribute : Attribute 
{
  public InstantHandleAttribute() 
  {}
}
}
