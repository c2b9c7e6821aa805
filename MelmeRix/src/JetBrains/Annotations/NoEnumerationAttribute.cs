using System;

namespace JetBrains.Annotations {
/// <summary>Indicates that the marked parameter is not enumerated by the method.</summary>
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
[AttributeUsage(AttributeTargets.Parameter)]
public sealed class NoEnumerationAttribute : Attribute {
}
}
