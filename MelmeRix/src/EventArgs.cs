#region Using Directives

using System;
using System.Diagnostics.CodeAnalysis;

#endregion


namespace MelmeRix
{
   /// <summary>
   /// Represents an event, which has a generic value as the argument
   /// </summary>
   /// <typeparam name="T">The type of the value to be passed with the event.</typeparam>
   [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification="Event accepts one type parameter.")]
   public class EventArgs<T> : EventArgs
   {
      #region Constructors

      /// <summary>
      /// Initializes a new instance of the <see cref="EventArgs&lt;T&gt;"/> class.
      /// </summary>
      public EventArgs()
      {}

      /// <summary>
      /// Initializes a new instance of the <see cref="EventArgs&lt;T&gt;"/> class.
      /// </summary>
      /// <param name="value">The value.</param>
      public EventArgs(T value)
      {
         Value = value;
      }
      #endregion

      #region Public Properties

      /// <summary>
      /// Gets the value of the event.
      /// </summary>
      public T Value { get; set; }

      #endregion
   }



   /// <summary>
   /// Represents an event, which has two generic values as the arguments
   /// </summary>
   /// <typeparam name="T1">The type of the 1st value to be passed with the event.</typeparam>
   /// <typeparam name="T2">The type of the 2nd value to be passed with the event.</typeparam>
   [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Event accepts one type parameter.")]
   public class EventArgs<T1, T2> : EventArgs
   {
      #region Constructors

      /// <summary>
      /// Initializes a new instance of the <see cref="EventArgs{T1, T2}"/> class.
      /// </summary>
      public EventArgs()
      { }

      /// <summary>
      /// Initializes a new instance of the <see cref="EventArgs{T1, T2}"/> class.
      /// </summary>
      /// <param name="value1">The 1st value.</param>
      /// <param name="value2">The 2nd value.</param>
      public EventArgs(T1 value1, T2 value2)
      {
         Value1 = value1;
         Value2 = value2;
      }
      #endregion



      #region Public Properties

      /// <summary>
      /// Gets the 1st value of the event.
      /// </summary>
      public T1 Value1 { get; set; }

      /// <summary>
      /// Gets the 2nd value of the event.
      /// </summary>
      public T2 Value2 { get; set; }

      #endregion
   }



   /// <summary>
   /// Represents an event, which has three generic values as the arguments
   /// </summary>
   /// <typeparam name="T1">The type of the 1st value to be passed with the event.</typeparam>
   /// <typeparam name="T2">The type of the 2nd value to be passed with the event.</typeparam>
   /// <typeparam name="T3">The type of the 3rd value to be passed with the event.</typeparam>
   [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Event accepts one type parameter.")]
   public class EventArgs<T1, T2, T3> : EventArgs
   {
      #region Constructors

      /// <summary>
      /// Initializes a new instance of the <see cref="EventArgs{T1, T2, T3}"/> class.
      /// </summary>
      public EventArgs()
      { }

      /// <summary>
      /// Initializes a new instance of the <see cref="EventArgs{T1, T2, T3}"/> class.
      /// </summary>
      /// <param name="value1">The 1st value.</param>
      /// <param name="value2">The 2nd value.</param>
      /// <param name="value3">The 3rd value.</param>
      public EventArgs(T1 value1, T2 value2, T3 value3)
      {
         Value1 = value1;
         Value2 = value2;
         Value3 = value3;
      }
      #endregion



      #region Public Properties

      /// <summary>
      /// Gets the 1st value of the event.
      /// </summary>
      public T1 Value1 { get; set; }

      /// <summary>
      /// Gets the 2nd value of the event.
      /// </summary>
      public T2 Value2 { get; set; }

      /// <summary>
      /// Gets the 3rd value of the event.
      /// </summary>
      public T3 Value3 { get; set; }

      #endregion
   }

}
