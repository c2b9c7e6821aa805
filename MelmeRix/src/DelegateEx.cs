#region Using Directives

using System;
using System.Diagnostics.CodeAnalysis;

using JetBrains.Annotations;

#endregion


namespace MelmeRix
{
   /// <summary>
   /// Defines general delegates.
   /// </summary>
   [ExcludeFromCodeCoverage]
   public static class DelegateEx
   {
      #region Public Fields

      /// <summary>
      /// The default to do nothing
      /// </summary>
      public static readonly Action DoNothing = () => { };

      #endregion
   }
}
