#region Using Directives

using System;
using System.Linq;

using JetBrains.Annotations;

using MelmeRix.Validation;

#endregion

namespace MelmeRix
{
   /// <summary>
   /// Provides extensions methods for random number generation.
   /// </summary>
   public static class RandomExtensions
   {
      #region Extension Methods

      /// <summary>
      /// Returns a boolean value, randomly selected from either value.
      /// </summary>
      /// <param name="random">The random value, which target calls the extension method.</param>
      /// <returns>A random value either equal to false or true.</returns>
      public static bool NextBoolean(this Random random)
      {
         ArgumentValidation.VerifyNotNull(random, nameof(random));

         return random.NextDouble() <= 0.5;
      }

      #endregion
   }
}
