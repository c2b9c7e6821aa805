#region Using Directives

using System;

using JetBrains.Annotations;

using MelmeRix.Validation;

#endregion


namespace MelmeRix
{
   /// <summary>
   /// Provides a set of extensions methods for <see cref="WeakReference{T}"/>.
   /// </summary>
   public static class WeakReferenceExtensions
   {
      #region Extension Methods

      /// <summary>
      /// Gets the target of the weak reference.
      /// </summary>
      /// <param name="reference">The weak reference.</param>
      /// <param name="defaultValue">The default value, if target is null.</param>
      public static T GetTargetOrDefault<T>(this WeakReference<T> reference, T defaultValue = null) where T : class
      {
         T value;
         return reference.TryGetTarget(out value) ? value : defaultValue;
      }




      /// <summary>
      /// Invokes the action on the target of the weak reference, if the target still exists.
      /// </summary>
      /// <param name="reference">The weak reference.</param>
      /// <param name="action">The action to invoke on the target.</param>
      public static void DoIfTargetExists<T>(this WeakReference<T> reference, Action<T> action) where T : class
      {
         ArgumentValidation.VerifyNotNull(action, nameof(action));

         T value;
         if (reference.TryGetTarget(out value))
         {
            action(value);
         }
      }
      #endregion
   }
}
