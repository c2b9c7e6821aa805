using System;
using System.Diagnostics.CodeAnalysis;

namespace JetBrains.Annotations {
/// <summary>Indicates that method is pure LINQ method, with postponed enumeration.</summary>
[ExcludeFromCodeCoverage]
[AttributeUsage(AttributeTargets.Method)]
public sealed class LinqTunnelAttribute : Attribute
{
}
}
