#region Using Directives

using System;

using JetBrains.Annotations;

using MelmeRix.Validation;

#endregion

namespace MelmeRix
{
   /// <summary>
   /// Provides a set of invocator helper methods for conditional operations
   /// </summary>
   public static class Conditional
   {
      #region InvokeIfs Op


      /// <summary>
      /// Accesses the given accessor, only if the specified condition is true. Otherwise, the default value is returned.
      /// </summary>
      /// <typeparam name="TIn">The type of the in.</typeparam>
      /// <typeparam name="TOut">The type of the out.</typeparam>
      /// <param name="target">The target object.</param>
      /// <param name="condition">The condition of the operations</param>
      /// <param name="accessor">The accessor for the operation.</param>
      /// <param name="otherwise">The return value should the accessor not to be invoked.</param>
      [ContractAnnotation("accessor: null => halt")]
      public static TOut OnlyIf<TIn, TOut>(this TIn target, bool condition, Func<TIn, TOut> accessor, TOut otherwise = default(TOut))
      {
         ArgumentValidation.VerifyNotNull(accessor, nameof(accessor));

         return condition ? accessor(target) : otherwise;
      }

      /// <summary>
      /// Accesses the given accessor, only if the specified condition is true. Otherwise, the default value is returned.
      /// </summary>
      /// <typeparam name="TIn">The type of the in.</typeparam>
      /// <typeparam name="TOut">The type of the out.</typeparam>
      /// <param name="target">The target object.</param>
      /// <param name="condition">The condition of the operations</param>
      /// <param name="accessor">The accessor for the operation.</param>
      /// <param name="otherwise">The return value should the accessor not to be invoked.</param>
      [ContractAnnotation("accessor: null => halt")]
      public static TOut OnlyIf<TIn, TOut>(this TIn target, Func<bool> condition, Func<TIn, TOut> accessor, TOut otherwise = default(TOut))
      {
         ArgumentValidation.VerifyNotNull(condition, nameof(condition));
         ArgumentValidation.VerifyNotNull(accessor, nameof(accessor));

         return condition() ? accessor(target) : otherwise;
      }

      /// <summary>
      /// Accesses the given accessor, only if the specified condition is true. Otherwise, the default value is returned.
      /// </summary>
      /// <typeparam name="TIn">The type of the in.</typeparam>
      /// <typeparam name="TOut">The type of the out.</typeparam>
      /// <param name="target">The target object.</param>
      /// <param name="condition">The condition of the operations</param>
      /// <param name="accessor">The accessor for the operation.</param>
      /// <param name="otherwise">The return value should the accessor not to be invoked.</param>
      [ContractAnnotation("accessor: null => halt")]
      public static TOut OnlyIf<TIn, TOut>(this TIn target, Func<TIn, bool> condition, Func<TIn, TOut> accessor, TOut otherwise = default(TOut))
      {
         ArgumentValidation.VerifyNotNull(condition, nameof(condition));
         ArgumentValidation.VerifyNotNull(accessor, nameof(accessor));

         return condition(target) ? accessor(target) : otherwise;
      }


      /// <summary>
      /// Invokes the specified action, only if the specified condition is true.
      /// </summary>
      /// <typeparam name="T">The source / return type.</typeparam>
      /// <param name="target">The target object.</param>
      /// <param name="condition">The condition of the operations</param>
      /// <param name="action">The action for the operation.</param>
      /// <returns>This.</returns>
      [ContractAnnotation("action: null => halt; target: null => null; target: notnull => notnull")]
      public static T OnlyIf<T>(this T target, bool condition, Action<T> action)
      {
         ArgumentValidation.VerifyNotNull(action, nameof(action));

         if (condition)
         {
            action(target);
         }

         return target;
      }

      /// <summary>
      /// Invokes the specified action, only if the specified condition is true.
      /// </summary>
      /// <typeparam name="T">The source / return type.</typeparam>
      /// <param name="target">The target object.</param>
      /// <param name="condition">The condition of the operations</param>
      /// <param name="action">The action for the operation.</param>
      /// <returns>This.</returns>
      [ContractAnnotation("action: null => halt; target: null => null; target: notnull => notnull")]
      public static T OnlyIf<T>(this T target, bool condition, Action action)
      {
         ArgumentValidation.VerifyNotNull(action, nameof(action));

         if (condition)
         {
            action();
         }

         return target;
      }

      /// <summary>
      /// Invokes the specified action, only if the specified condition is true.
      /// </summary>
      /// <typeparam name="T">The source / return type.</typeparam>
      /// <param name="target">The target object.</param>
      /// <param name="condition">The condition of the operations</param>
      /// <param name="action">The action for the operation.</param>
      /// <returns>This.</returns>
      [ContractAnnotation("action: null => halt; target: null => null; target: notnull => notnull")]
      public static T OnlyIf<T>(this T target, Func<bool> condition, Action<T> action)
      {
         ArgumentValidation.VerifyNotNull(condition, nameof(condition));
         ArgumentValidation.VerifyNotNull(action, nameof(action));

         if (condition())
         {
            action(target);
         }

         return target;
      }

      /// <summary>
      /// Invokes the specified action, only if the specified condition is true.
      /// </summary>
      /// <typeparam name="T">The source / return type.</typeparam>
      /// <param name="target">The target object.</param>
      /// <param name="condition">The condition of the operations</param>
      /// <param name="action">The action for the operation.</param>
      /// <returns>This.</returns>
      [ContractAnnotation("action: null => halt; target: null => null; target: notnull => notnull")]
      public static T OnlyIf<T>(this T target, Func<bool> condition, Action action)
      {
         ArgumentValidation.VerifyNotNull(condition, nameof(condition));
         ArgumentValidation.VerifyNotNull(action, nameof(action));

         if (condition())
         {
            action();
         }

         return target;
      }

      /// <summary>
      /// Invokes the specified action, only if the specified condition is true.
      /// </summary>
      /// <typeparam name="T">The source / return type.</typeparam>
      /// <param name="target">The target object.</param>
      /// <param name="condition">The condition of the operations</param>
      /// <param name="action">The action for the operation.</param>
      /// <returns>This.</returns>
      [ContractAnnotation("action: null => halt; target: null => null; target: notnull => notnull")]
      public static T OnlyIf<T>(this T target, Func<T, bool> condition, Action<T> action)
      {
         ArgumentValidation.VerifyNotNull(condition, nameof(condition));
         ArgumentValidation.VerifyNotNull(action, nameof(action));

         if (condition(target))
         {
            action(target);
         }

         return target;
      }

      /// <summary>
      /// Invokes the specified action, only if the specified condition is true.
      /// </summary>
      /// <typeparam name="T">The source / return type.</typeparam>
      /// <param name="target">The target object.</param>
      /// <param name="condition">The condition of the operations</param>
      /// <param name="action">The action for the operation.</param>
      /// <returns>This.</returns>
      [ContractAnnotation("action: null => halt; target: null => null; target: notnull => notnull")]
      public static T OnlyIf<T>(this T target, Func<T, bool> condition, Action action)
      {
         ArgumentValidation.VerifyNotNull(condition, nameof(condition));
         ArgumentValidation.VerifyNotNull(action, nameof(action));

         if (condition(target))
         {
            action();
         }

         return target;
      }

      #endregion


      #region InvokeIfNull Op

      /// <summary>
      /// Accesses the given accessor, only if the target is not null. Otherwise, the default value is returned.
      /// </summary>
      /// <typeparam name="TIn">The type of the in.</typeparam>
      /// <typeparam name="TOut">The type of the out.</typeparam>
      /// <param name="target">The target object.</param>
      /// <param name="accessor">The accessor for the operation.</param>
      /// <param name="otherwise">The return value should the accessor not to be invoked.</param>
      [ContractAnnotation("accessor: null => halt")]
      public static TOut OnlyIfNotNull<TIn, TOut>(this TIn target, [InstantHandle] Func<TIn, TOut> accessor, TOut otherwise = default(TOut)) where TIn : class
      {
         ArgumentValidation.VerifyNotNull(accessor, nameof(accessor));

         return target == null ? otherwise : accessor(target);
      }

      /// <summary>
      /// Accesses the given accessor, only if the nullable has a value. Otherwise, the default value is returned.
      /// </summary>
      /// <typeparam name="TIn">The type of the in.</typeparam>
      /// <typeparam name="TOut">The type of the out.</typeparam>
      /// <param name="target">The target object.</param>
      /// <param name="accessor">The accessor for the operation.</param>
      /// <param name="otherwise">The return value should the accessor not to be invoked.</param>
      [ContractAnnotation("accessor: null => halt")]
      public static TOut OnlyIfNotNull<TIn, TOut> (this TIn? target, [InstantHandle] Func<TIn, TOut> accessor, TOut otherwise = default(TOut)) where TIn : struct
      {
         ArgumentValidation.VerifyNotNull(accessor, nameof(accessor));

         return target.HasValue ? accessor(target.Value) : otherwise;
      }




      /// <summary>
      /// Invokes the specified action, only if the target is not null.
      /// </summary>
      /// <typeparam name="T">The source / return type.</typeparam>
      /// <param name="target">The target object.</param>
      /// <param name="action">The action for the operation.</param>
      /// <returns>This.</returns>
      [ContractAnnotation("action: null => halt; target: null => null; target: notnull => notnull")]
      public static T OnlyIfNotNull<T>(this T target, [InstantHandle] Action action) where T : class
      {
         ArgumentValidation.VerifyNotNull(action, nameof(action));

         if (target != null)
         {
            action();
         }

         return target;
      }

      /// <summary>
      /// Invokes the specified action, only if the target is not null.
      /// </summary>
      /// <typeparam name="T">The source / return type.</typeparam>
      /// <param name="target">The target object.</param>
      /// <param name="action">The action for the operation.</param>
      /// <returns>This.</returns>
      [ContractAnnotation("action: null => halt; target: null => null; target: notnull => notnull")]
      public static T OnlyIfNotNull<T>(this T target, [InstantHandle] Action<T> action) where T : class
      {
         ArgumentValidation.VerifyNotNull(action, nameof(action));

         if (target != null)
         {
            action(target);
         }

         return target;
      }



      /// <summary>
      /// Invokes the specified action, only if nullable if has value.
      /// </summary>
      /// <typeparam name="T">The source / return type.</typeparam>
      /// <param name="target">The target object.</param>
      /// <param name="action">The action for the operation.</param>
      /// <returns>This.</returns>
      [ContractAnnotation("action: null => halt; target: null => null; target: notnull => notnull")]
      public static T? OnlyIfNotNull<T>(this T? target, [InstantHandle] Action action) where T : struct
      {
         ArgumentValidation.VerifyNotNull(action, nameof(action));

         if (target.HasValue)
         {
            action();
         }

         return target;
      }

      /// <summary>
      /// Invokes the specified action, only if nullable if has value.
      /// </summary>
      /// <typeparam name="T">The source / return type.</typeparam>
      /// <param name="target">The target object.</param>
      /// <param name="action">The action for the operation.</param>
      /// <returns>This.</returns>
      [ContractAnnotation("action: null => halt; target: null => null; target: notnull => notnull")]
      public static T? OnlyIfNotNull<T>(this T? target, [InstantHandle] Action<T> action) where T : struct
      {
         ArgumentValidation.VerifyNotNull(action, nameof(action));

         if (target.HasValue)
         {
            action(target.Value);
         }

         return target;
      }

      #endregion


      #region InvokeIfIsOfType Op

      /// <summary>
      /// Accesses the given accessor, only if the specified target is of the specified type.
      /// </summary>
      /// <typeparam name="TType">The type to check.</typeparam>
      /// <typeparam name="TOut">The type of the out.</typeparam>
      /// <param name="target">The target object.</param>
      /// <param name="accessor">The accessor for the operation.</param>
      /// <param name="otherwise">The return value should the accessor not to be invoked.</param>
      [ContractAnnotation("accessor: null => halt")]
      public static TOut OnlyIfIsOfType<TType, TOut>(this object target, [InstantHandle] Func<TType, TOut> accessor, TOut otherwise = default(TOut))
      {
         ArgumentValidation.VerifyNotNull(accessor, nameof(accessor));

         return target is TType ? accessor((TType)target) : otherwise;
      }



      /// <summary>
      /// Invokes the specified action, only if the specified target is of the specified type.
      /// </summary>
      /// <typeparam name="TType">The type to check.</typeparam>
      /// <param name="target">The target object.</param>
      /// <param name="action">The action for the operation.</param>
      /// <returns>This.</returns>
      [ContractAnnotation("action: null => halt; target: null => null; target: notnull => notnull")]
      public static object OnlyIfIsOfType<TType>(this object target, [InstantHandle] Action<TType> action)
      {
         ArgumentValidation.VerifyNotNull(action, nameof(action));

         if (target is TType)
         {
            action((TType)target);
         }

         return target;
      }

      /// <summary>
      /// Invokes the specified action, only if the specified target is of the specified type.
      /// </summary>
      /// <typeparam name="TType">The type to check.</typeparam>
      /// <param name="target">The target object.</param>
      /// <param name="action">The action for the operation.</param>
      /// <returns>This.</returns>
      [ContractAnnotation("action: null => halt; target: null => null; target: notnull => notnull")]
      public static object OnlyIfIsOfType<TType>(this object target, [InstantHandle] Action action)
      {
         ArgumentValidation.VerifyNotNull(action, nameof(action));

         if (target is TType)
         {
            action();
         }

         return target;
      }

      #endregion


      #region InvokeIfMatching

      /// <summary>
      /// Accesses the given accessor, only if the specified string is not null or empty.
      /// </summary>
      /// <typeparam name="TOut">The type of the out.</typeparam>
      /// <param name="target">The target object.</param>
      /// <param name="accessor">The accessor for the operation.</param>
      /// <param name="otherwise">The return value should the accessor not to be invoked.</param>
      [ContractAnnotation("accessor: null => halt")]
      public static TOut OnlyIfNotNullOrEmpty<TOut>(this string target, [InstantHandle] Func<string, TOut> accessor, TOut otherwise = default(TOut))
      {
         ArgumentValidation.VerifyNotNull(accessor, nameof(accessor));

         return string.IsNullOrEmpty(target) ? otherwise : accessor(target);
      }

      /// <summary>
      /// Accesses the given accessor, only if the specified string is not null or white space.
      /// </summary>
      /// <typeparam name="TOut">The type of the out.</typeparam>
      /// <param name="target">The target object.</param>
      /// <param name="accessor">The accessor for the operation.</param>
      /// <param name="otherwise">The return value should the accessor not to be invoked.</param>
      [ContractAnnotation("accessor: null => halt")]
      public static TOut OnlyIfNotNullOrWhiteSpace<TOut>(this string target, [InstantHandle] Func<string, TOut> accessor, TOut otherwise = default(TOut))
      {
         ArgumentValidation.VerifyNotNull(accessor, nameof(accessor));

         return string.IsNullOrWhiteSpace(target) ? otherwise : accessor(target);
      }



      /// <summary>
      /// Invokes the specified action, only if the specified string is not null or empty.
      /// </summary>
      /// <param name="target">The target.</param>
      /// <param name="action">The action for the operation.</param>
      /// <returns>This.</returns>
      [ContractAnnotation("action: null => halt; target: null => null; target: notnull => notnull")]
      public static string OnlyIfNotNullOrEmpty(this string target, [InstantHandle] Action action)
      {
         ArgumentValidation.VerifyNotNull(action, nameof(action));

         if (!string.IsNullOrEmpty(target))
         {
            action();
         }

         return target;
      }

      /// <summary>
      /// Invokes the specified action, only if the specified string is not null or empty.
      /// </summary>
      /// <param name="target">The target.</param>
      /// <param name="action">The action for the operation.</param>
      /// <returns>This.</returns>
      [ContractAnnotation("action: null => halt; target: null => null; target: notnull => notnull")]
      public static string OnlyIfNotNullOrEmpty(this string target, [InstantHandle]  Action<string> action)
      {
         ArgumentValidation.VerifyNotNull(action, nameof(action));

         if (!string.IsNullOrEmpty(target))
         {
            action(target);
         }

         return target;
      }

      /// <summary>
      /// Invokes the specified action, only if the specified string is not null or white space.
      /// </summary>
      /// <param name="target">The target.</param>
      /// <param name="action">The action for the operation.</param>
      /// <returns>This.</returns>
      [ContractAnnotation("action: null => halt; target: null => null; target: notnull => notnull")]
      public static string OnlyIfNotNullOrWhiteSpace(this string target, [InstantHandle] Action action)
      {
         ArgumentValidation.VerifyNotNull(action, nameof(action));

         if (!string.IsNullOrWhiteSpace(target))
         {
            action();
         }

         return target;
      }

      /// <summary>
      /// Invokes the specified action, only if the specified string is not null or white space.
      /// </summary>
      /// <param name="target">The target.</param>
      /// <param name="action">The action for the operation.</param>
      /// <returns>This.</returns>
      [ContractAnnotation("action: null => halt; target: null => null; target: notnull => notnull")]
      public static string OnlyIfNotNullOrWhiteSpace(this string target, Action<string> action)
      {
         ArgumentValidation.VerifyNotNull(action, nameof(action));

         if (!string.IsNullOrWhiteSpace(target))
         {
            action(target);
         }

         return target;
      }

      #endregion
   }
}
