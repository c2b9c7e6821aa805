/*
 * Type inspection helpers: whether a type can hold null, whether it is Nullable<T>, forcing its
 * static constructor to run, and counting inheritance steps up to a base type. Each method
 * validates its arguments first.
 */
#region

using JetBrains.Annotations;
using MelmeRix.Validation;
using System;
using System.Runtime.CompilerServices;

#endregion

namespace MelmeRix
{
  /// <summary>
  /// Provides extension methods for <see cref="Type"/>.
  /// </summary>
  public static class TypeExtensions
  {
    /// <summary>
    /// Determines whether this type can hold null, such as a class, interface, delegate and array <c>[]</c>, or a Nullable struct.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <returns>
    ///   <c>true</c> if the specified type is nullable; otherwise, <c>false</c>.
    /// </returns>
    /// <exception cref="ArgumentNullException">type</exception>
    public static bool IsValueNullable(this Type type)
    {
      ArgumentValidation.VerifyNotNull(type, nameof(type));
      // IsClass also covers delegates and arrays; plain structs and enums give false unless
      // wrapped in Nullable<T>.
      return type.IsClass || type.IsInterface || Nullable.GetUnderlyingType(type) != null;
    }

    /// <summary>
    /// Determines whether this type is a Nullable struct.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <returns>
    ///   <c>true</c> if the type is nullable struct; otherwise, <c>false</c>.
    /// </returns>
    /// <exception cref="ArgumentNullException">type</exception>
    [ContractAnnotation("null => halt")]
    public static bool IsNullableStruct(this Type type)
    {
      ArgumentValidation.VerifyNotNull(type, nameof(type));
      return Nullable.GetUnderlyingType(type) != null;
    }

    /// <summary>
    /// Runs the specified type's class constructor.
    /// </summary>
    /// <param name="type">The type.</param>
    /// <exception cref="ArgumentNullException"></exception>
    [ContractAnnotation("null => halt")]
    public static void RunClassConstructor(this Type type)
    {
      ArgumentValidation.VerifyNotNull(type, nameof(type));
      // The runtime runs a type's static constructor at most once, so calling this again after it
      // has run does nothing further.
      RuntimeHelpers.RunClassConstructor(type.TypeHandle);
    }

    /// <summary>
    /// Counts BaseType hops from type up to baseType. With A, B : A and C : B,
    /// DistanceToBaseType(C, A) starts at 1, steps to B making 2, finds that B.BaseType is A, and
    /// returns 2.
    /// </summary>
    [ContractAnnotation("type:null => halt; baseType:null => halt")]
    public static int DistanceToBaseType(this Type? type, Type? baseType)
    {
      ArgumentValidation.VerifyNotNull(type, nameof(type));
      ArgumentValidation.VerifyNotNull(baseType, nameof(baseType));

      // Types not assignable to baseType are rejected with ArgumentException before any walk.
      if (!baseType!.IsAssignableFrom(type))
        throw new ArgumentException($"Type '{type!.FullName}' does not derive from '{baseType.FullName}'");

      if (type == baseType)
        return 0;

      var distance = 1;
      // The null test ends the walk when the chain runs out above object, which happens when
      // baseType never appears as a BaseType, as with an interface.
      while (type != null && type.BaseType != baseType)
      {
        distance++;
        type = type.BaseType!;
      }

      return distance;
    }
  }
}
