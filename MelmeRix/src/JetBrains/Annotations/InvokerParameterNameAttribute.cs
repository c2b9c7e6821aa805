using System;

namespace JetBrains.Annotations {
/// <summary>C# design-time marker attribute.</summary>
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
 [AttributeUsage(AttributeTargets.Parameter)]
 public sealed class InvokerParameterNameAttribute : Attribute 
 {
}
}
