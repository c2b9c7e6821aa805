/*
 * Raises PropertyChanged for a property given by name, by lambda expression or by ready-made args,
 * on both PropertyChangedEventHandler and EventHandler<PropertyChangedEventArgs>. It also hooks or
 * unhooks handlers on a target that may be null. The expression overloads turn the lambda into a
 * member name through MemberExpressionExtensions.GetMemberName and wrap it in new
 * PropertyChangedEventArgs. Every raiser uses a null-conditional call, so with no subscribers
 * nothing after the ?. runs. The hook helpers validate the handler first and then skip a null
 * target without error.
 */
#region

using JetBrains.Annotations;
using MelmeRix.Expressions;
using MelmeRix.Validation;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

#endregion

namespace MelmeRix
{
  /// <summary>
  /// Provides extension methods for implementations <see cref="PropertyChangedEventHandler"/>.
  /// </summary>
  public static class PropertyChangedEventHandlerExtensions
  {
    /// <summary>
    /// Raises the specified event.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="handler">The handler.</param>
    /// <param name="sender">The sender.</param>
    /// <param name="propertyExpression"><![CDATA[The property expression. _ => Property would look like: _ => obj.Property]]></param>
    [NotifyPropertyChangedInvocator(nameof(propertyExpression))]
    public static void Raise<T>([InstantHandle] this PropertyChangedEventHandler? handler, object sender, Expression<Func<T>> propertyExpression)
    {
      // The member name is worked out only when there is a subscriber, because C# skips the
      // argument list of a ?. call on null; with no handler, no name lookup or allocation takes
      // place.
      handler?.Invoke(sender, new PropertyChangedEventArgs(MemberExpressionExtensions.GetMemberName<T>(propertyExpression)));
    }

    /// <summary>
    /// Raises the specified event.
    /// </summary>
    /// <typeparam name="TInstance">The type of the instance.</typeparam>
    /// <typeparam name="T"></typeparam>
    /// <param name="handler">The handler.</param>
    /// <param name="sender">The sender.</param>
    /// <param name="propertyExpression"><![CDATA[The property expression. _ => _.Property would be: _ => _.Property]]></param>
    [NotifyPropertyChangedInvocator(nameof(propertyExpression))]
    public static void Raise<TInstance, T>([InstantHandle] this PropertyChangedEventHandler? handler, object sender, Expression<Func<TInstance, T>> propertyExpression)
    {
      // The instance form names the property through the lambda's parameter, e.g. x => x.Name,
      // instead of a captured object; the name comes from the two-argument GetMemberName.
      handler?.Invoke(sender, new PropertyChangedEventArgs(MemberExpressionExtensions.GetMemberName<TInstance, T>(propertyExpression)));
    }

    /// <summary>
    /// Raises the specified handler.
    /// </summary>
    /// <param name="handler">The handler.</param>
    /// <param name="sender">The sender.</param>
    /// <param name="propertyName">
    /// Name of the property. Pass <c>null</c> to raise the event with a <c>null</c> property name.
    /// If not provided the calling member name will be used.
    /// </param>
    [NotifyPropertyChangedInvocator(nameof(propertyName))]
    public static void Raise([InstantHandle] this PropertyChangedEventHandler? handler, object sender, [CallerMemberName] string propertyName = "")
    {
      // With the default, CallerMemberName fills in the calling member, so a call from a property
      // setter needs no name; an explicit null or empty string is passed through unchanged as
      // PropertyName.
      handler?.Invoke(sender, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Raises the specified handler.
    /// </summary>
    /// <param name="handler">The handler.</param>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
    [NotifyPropertyChangedInvocator(nameof(args))]
    public static void Raise([InstantHandle] this PropertyChangedEventHandler? handler, object sender, PropertyChangedEventArgs args)
    {
      // Lets callers reuse one cached PropertyChangedEventArgs instead of allocating one per
      // raise.
      handler?.Invoke(sender, args);
    }

    #region Generic Event Handler

    /// <summary>
    /// Raises the specified event.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="handler">The handler.</param>
    /// <param name="sender">The sender.</param>
    /// <param name="propertyExpression"><![CDATA[The property expression. _ => Property would look like: _ => obj.Property]]></param>
    [NotifyPropertyChangedInvocator(nameof(propertyExpression))]
    public static void Raise<T>([InstantHandle] this EventHandler<PropertyChangedEventArgs>? handler, object sender, Expression<Func<T>> propertyExpression)
    {
      // Same as the PropertyChangedEventHandler overload, for events declared as the generic
      // EventHandler; the name is again computed only when a subscriber exists.
      handler?.Invoke(sender, new PropertyChangedEventArgs(MemberExpressionExtensions.GetMemberName<T>(propertyExpression)));
    }

    /// <summary>
    /// Raises the specified event.
    /// </summary>
    /// <typeparam name="TInstance">The type of the instance.</typeparam>
    /// <typeparam name="T"></typeparam>
    /// <param name="handler">The handler.</param>
    /// <param name="sender">The sender.</param>
    /// <param name="propertyExpression"><![CDATA[The property expression. _ => Property would look like: _ => obj.Property]]></param>
    [NotifyPropertyChangedInvocator(nameof(propertyExpression))]
    public static void Raise<TInstance, T>([InstantHandle] this EventHandler<PropertyChangedEventArgs>? handler, object sender, Expression<Func<TInstance, T>> propertyExpression)
    {
      handler?.Invoke(sender, new PropertyChangedEventArgs(MemberExpressionExtensions.GetMemberName<TInstance, T>(propertyExpression)));
    }

    /// <summary>
    /// Raises the specified handler.
    /// </summary>
    /// <param name="handler">The handler.</param>
    /// <param name="sender">The sender.</param>
    /// <param name="propertyName">
    /// Name of the property. Pass <c>null</c> to raise the event with a <c>null</c> property name.
    /// If not provided the calling member name will be used.
    /// </param>
    [NotifyPropertyChangedInvocator(nameof(propertyName))]
    public static void Raise([InstantHandle] this EventHandler<PropertyChangedEventArgs>? handler, object sender, [CallerMemberName] string propertyName = "")
    {
      // CallerMemberName applies here too, so the default yields the calling member's name.
      handler?.Invoke(sender, new PropertyChangedEventArgs(propertyName));
    }
    #endregion

    /// <summary>
    /// Tries to hook to the target's <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
    /// Checks if the target is null.
    /// </summary>
    /// <param name="target">The target.</param>
    /// <param name="handler">The handler.</param>
    /// <exception cref="ArgumentNullException">handler</exception>
    public static void TryHookPropertyChanged(this INotifyPropertyChanged? target, PropertyChangedEventHandler handler)
    {
      // The handler is checked before the target, so a null handler is rejected even when target
      // is null and nothing would be hooked.
      ArgumentValidation.VerifyNotNull(handler, nameof(handler));
      // A null target is skipped silently; hooking the same handler twice adds it twice, because
      // event += combines delegates.
      if (target != null)
        target.PropertyChanged += handler;
    }

    /// <summary>
    /// Tries to unhook to the target's <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
    /// Checks if the target is null.
    /// </summary>
    /// <param name="target">The target.</param>
    /// <param name="handler">The handler.</param>
    /// <exception cref="ArgumentNullException">handler</exception>
    public static void TryUnhookPropertyChanged(this INotifyPropertyChanged? target, PropertyChangedEventHandler handler)
    {
      ArgumentValidation.VerifyNotNull(handler, nameof(handler));
      // -= removes only the last matching occurrence of handler, and removing a handler that was
      // never added changes nothing.
      if (target != null)
        target.PropertyChanged -= handler;
    }
  }
}
