/*
 * Reflection helpers. One produces a type's default value from a runtime Type by calling the
 * generic CreateDefaultValue<T> through a cached MethodInfo. Another lists loaded types by
 * namespace.
 */
#region

using MelmeRix.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#endregion

namespace MelmeRix
{
  /// <summary>
  /// Helpful static methods regarding <see cref="Type"/>s.
  /// </summary>
  public static class TypeEx
  {
    #region (Private Readonly Static Field) _MyType

    private static readonly Type _MyType = typeof(TypeEx);

    #endregion

    #region (Private Readonly Static Field) _CreateDefaultValueMethod

    /// <summary>
    /// Type.EmptyTypes selects the parameterless overload, the generic CreateDefaultValue&lt;T&gt;,
    /// not the extension that takes a Type; it is looked up once and closed over a type on each
    /// call.
    /// </summary>
    private static readonly MethodInfo? _CreateDefaultValueMethod = _MyType.GetMethod(nameof(CreateDefaultValue), Type.EmptyTypes);

    #endregion

    #region Generic Methods

    /// <summary>
    /// Creates the default value of a type.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <returns></returns>
    public static object? CreateDefaultValue(this Type type)
    {
      ArgumentValidation.VerifyNotNull(type, nameof(type));
      // Closing the method over type and invoking it returns default(T) boxed: null for reference
      // and Nullable types, a zeroed instance for other value types.
      return _CreateDefaultValueMethod!
        .MakeGenericMethod(type)
        .Invoke(null, null);
    }

    /// <summary>
    /// Creates the default value of the generic type.
    /// </summary>
    /// <typeparam name="T">The type.</typeparam>
    /// <returns></returns>
    public static T? CreateDefaultValue<T>()
    {
      return default(T);
    }

    #endregion

    /// <summary>
    /// Gets all types in namespace.
    /// Searches all nested namespaces by default.
    /// </summary>
    /// <param name="namespace">The namespace.</param>
    /// <param name="assemblies">The assemblies to check. If <c>null</c>, the current assemblies in <c>AppDomain</c> will be checked.</param>
    /// <param name="searchMoreNestedNamespacesToo">if set to <c>true</c> [search more nested namespaces too]. i.e. <c>A.B</c> also searches <c>A.B.C</c>, <c>A.B.C.D</c> etc.</param>
    /// <returns></returns>
    public static IEnumerable<Type> GetAllTypesInNamespace(string @namespace, IEnumerable<Assembly>? assemblies = null, bool searchMoreNestedNamespacesToo = true)
    {
      if (assemblies == null)
        assemblies = AppDomain.CurrentDomain.GetAssemblies();

      // Enumeration is deferred, so GetTypes runs, and any exception from it surfaces, only when
      // the caller iterates the result.
      var types = assemblies.SelectMany(x => x.GetTypes());
      if (!searchMoreNestedNamespacesToo)
        return types.Where(x => x.Namespace is not null && x.Namespace == @namespace);
      // The namespace itself and every namespace nested under it (its name and a dot) match, and
      // types without a namespace are excluded.
      return types.Where(x => x.Namespace is not null && (x.Namespace == @namespace || x.Namespace.StartsWith(@namespace + ".")));
    }
  }
}
