#region Using Directives

using System;
using System.Linq;

#endregion


namespace MelmeRix
{
   /// <summary>
   /// Represents a simple core tag attribute.
   /// </summary>
   [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
   public sealed class TagAttribute : Attribute
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="TagAttribute"/> class.
      /// </summary>
      public TagAttribute() { }

      /// <summary>
      /// Initializes a new instance of the <see cref="TagAttribute"/> class.
      /// </summary>
      /// <param name="data">The data.</param>
      public TagAttribute(object data)
      {
         Data = data;
      }

      #region Public Properties

      /// <summary>
      /// Gets or sets the data.
      /// </summary>
      /// <value>The data.</value>
      public object Data { get; set; }

      #endregion
   }
}
