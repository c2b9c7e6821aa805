#region Using Directives

using System;
using System.Linq;

using JetBrains.Annotations;

#endregion

namespace MelmeRix
{
   /// <summary>
   /// Defines a set of extension methods on <see cref="Lazy{T}"/>.
   /// </summary>
   public static class LazyExtensions
   {
      #region Extension Methods

      /// <summary>
      /// Selects the specified selector.
      /// </summary>
      /// <typeparam name="T">The source type.</typeparam>
      /// <typeparam name="TResult">The resulting type.</typeparam>
      /// <param name="lazy">The lazy.</param>
      /// <param name="selector">The selector.</param>
      public static Lazy<TResult> Select<T, TResult>(
         this Lazy<T> lazy,
         Func<T, TResult> selector)
      {
         return new Lazy<TResult>(() => selector(lazy.Value));
      }


      /// <summary>
      /// Selects a lazy based on another lazy.
      /// </summary>
      /// <typeparam name="T">The source type.</typeparam>
      /// <typeparam name="TResult">The resulting type.</typeparam>
      /// <param name="lazy">The lazy.</param>
      /// <param name="selector">The selector.</param>
      public static Lazy<TResult> SelectMany<T, TResult>(
         this Lazy<T> lazy,
         Func<T, Lazy<TResult>> selector)
      {
         return lazy.SelectMany(selector, (a, b) => b);
      }


      /// <summary>
      /// Selects a lazy based on another lazy.
      /// </summary>
      /// <typeparam name="T">The first lazy.</typeparam>
      /// <typeparam name="TA">The second lazy.</typeparam>
      /// <typeparam name="TResult">The resulting type.</typeparam>
      /// <param name="lazy">The first lazy.</param>
      /// <param name="selector">The selector.</param>
      /// <param name="resultSelector">The result selector.</param>
      public static Lazy<TResult> SelectMany<T, TA, TResult>(
         this Lazy<T> lazy,
         Func<T, Lazy<TA>> selector,
         Func<T, TA, TResult> resultSelector)
      {
         return new Lazy<TResult>(() =>
         {
            T valueT = lazy.Value;
            TA valueA = selector(valueT).Value;
            return resultSelector(valueT, valueA);
         });
      }
      #endregion
   }
}
