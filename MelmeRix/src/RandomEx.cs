#region Using Directives

using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

#endregion

namespace MelmeRix
{
   /// <summary>
   /// Provides static number generation methods.
   /// </summary>
   [ExcludeFromCodeCoverage]
   public static class RandomEx
   {
      #region Fields

      /// <summary>
      /// The critical lock object.
      /// </summary>
      static readonly object __Lock = new object();

      /// <summary>
      /// The sync random object.
      /// </summary>
      static readonly Random __Random = new Random();

      #endregion

      #region Static Methods
      
      /// <summary>
      /// Returns a non-negative random number.
      /// </summary>
      /// <returns>Returns a non-negative random number.</returns>
      /// <remarks>It is fully thread safe, and informative exceptions are thrown for invalid ranges.</remarks>
      public static int Next()
      {
         lock (__Lock)
            return __Random.Next();
      }
      
      /// <summary>
      /// Returns a non-negative random number, which is strictly less than the specifies exclusive maximum.
      /// </summary>
      /// <param name="max">The exclusive maximum value. </param>
      /// <returns>Returns a non-negative random number.</returns>
      /// <remarks>It is fully thread safe, and informative exceptions are thrown for invalid ranges.</remarks>
      public static int Next(int max)
      {
         lock (__Lock)
            return __Random.Next(max);
      }

      /// <summary>
      /// Returns a random number within the provided min max range.
      /// </summary>
      /// <param name="min">The inclusive minimum value.</param>
      /// <param name="max">The exclusive maximum value.</param>
      /// <returns>Returns a random number.</returns>
      /// <remarks>It is fully thread safe, and informative exceptions are thrown for invalid ranges.</remarks>
      public static int Next(int min, int max)
      {
         lock (__Lock)
            return __Random.Next(min, max);
      }

      /// <summary>
      /// Returns a random floating point value greater than or equal to 0.0 and less than 1.0.
      /// </summary>
      /// <returns>A random value between 0.0 and 1.0</returns>
      /// <remarks>It is fully thread safe, and informative exceptions are thrown for invalid ranges.</remarks>
      public static double NextDouble()
      {
         lock (__Lock)
            return __Random.NextDouble();
      }

      /// <summary>
      /// Returns a boolean value, randomly selected from either value.
      /// </summary>
      /// <returns>A random value either equal to false or true.</returns>
      /// <remarks>It is fully thread safe, and informative exceptions are thrown for invalid ranges.</remarks>
      public static bool NextBoolean()
      {
         lock (__Lock)
            return __Random.NextDouble() <= 0.5;
      }

      /// <summary>
      /// Fills the specific array with random data (from byte.MinValue until byte.MaxValue).
      /// </summary>
      /// <param name="buffer">The buffer to fill with random data.</param>
      /// <remarks>It is fully thread safe, and informative exceptions are thrown for invalid ranges.</remarks>
      public static void NextBytes(byte[] buffer)
      {
         lock (__Lock)
            __Random.NextBytes(buffer);
      }
      #endregion
   }
}
