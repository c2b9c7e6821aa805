using System;
using System.Diagnostics.CodeAnalysis;

namespace JetBrains.Annotations {
/// <summary>
/// Indicates that the value of marked type (or its derivatives)
/// cannot be compared using '==' or '!=' operators and <c>Equals()</c>
/// should be used instead. However, using '==' or '!=' for comparison
/// with <c>null</c> is always permitted.
/// </summary>
[ExcludeFromCodeCoverage]
[AttributeUsage(AttributeTargets.Class | 
                AttributeTargets.Struct | 
                AttributeTargets.Interface)]
public sealed class CannotApplyEqualityOperatorAttribute : Attribute
{
}
}
