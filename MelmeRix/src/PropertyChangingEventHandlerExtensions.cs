/*
 * Mirrors the PropertyChanged helpers for the PropertyChanging event: it raises the event for a
 * property given by lambda, by name or by ready-made args, and hooks or unhooks handlers on a
 * target that may be null. The expression overloads resolve the member name through
 * MemberExpressionExtensions.GetMemberName. Each raise sits behind ?., so no name is computed and
 * no args object is built when there are no subscribers.
 */
using JetBrains.Annotations;
using MelmeRix.Expressions;
using MelmeRix.Validation;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace MelmeRix
{
  /// <summary>
  /// Provides extension methods for implementations <see cref="PropertyChangingEventHandler"/>.
  /// </summary>
  public static class PropertyChangingEventHandlerExtensions
  {
    /// <summary>
    /// Raises the specified event.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="handler">The handler.</param>
    /// <param name="sender">The sender.</param>
    /// <param name="propertyExpression"><![CDATA[The property expression. _ => Property would look like: _ => obj.Property]]></param>
    [NotifyPropertyChangedInvocator(nameof(propertyExpression))]
    public static void Raise<T>([InstantHandle] this PropertyChangingEventHandler? handler, object sender, Expression<Func<T>> propertyExpression)
    {
      // As in the PropertyChanged version, the whole argument, including GetMemberName, is
      // evaluated only when handler is non-null.
      handler?.Invoke(sender, new PropertyChangingEventArgs(MemberExpressionExtensions.GetMemberName<T>(propertyExpression)));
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
    public static void Raise<TInstance, T>([InstantHandle] this PropertyChangingEventHandler? handler, object sender, Expression<Func<TInstance, T>> propertyExpression)
    {
      // The lambda names the property through its parameter, e.g. x => x.Count, so no instance has
      // to be captured.
      handler?.Invoke(sender, new PropertyChangingEventArgs(MemberExpressionExtensions.GetMemberName<TInstance, T>(propertyExpression)));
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
    public static void Raise([InstantHandle] this PropertyChangingEventHandler? handler, object sender, [CallerMemberName] string propertyName = "")
    {
      // CallerMemberName supplies the caller's member name by default; an explicit null or empty
      // string reaches PropertyChangingEventArgs as given.
      handler?.Invoke(sender, new PropertyChangingEventArgs(propertyName));
    }

    /// <summary>
    /// Raises the specified handler.
    /// </summary>
    /// <param name="handler">The handler.</param>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="PropertyChangingEventArgs"/> instance containing the event data.</param>
    [NotifyPropertyChangedInvocator(nameof(args))]
    public static void Raise([InstantHandle] this PropertyChangingEventHandler? handler, object sender, PropertyChangingEventArgs args)
    {
      // Passes the caller's args through unchanged, so one cached instance can be reused across
      // raises.
      handler?.Invoke(sender, args);
    }

    /// <summary>
    /// Tries to hook to the target's <see cref="INotifyPropertyChanging.PropertyChanging"/> event.
    /// Checks if the target is null.
    /// </summary>
    /// <param name="target">The target.</param>
    /// <param name="handler">The handler.</param>
    /// <exception cref="ArgumentNullException">handler</exception>
    public static void TryHookPropertyChanging(this INotifyPropertyChanging? target, PropertyChangingEventHandler handler)
    {
      // Validation comes first, so a null handler is rejected even when target is null.
      ArgumentValidation.VerifyNotNull(handler, nameof(handler));
      // With a null target nothing happens. Each call adds handler again, so repeated hooks
      // deliver the event once per hook.
      if (target != null)
        target.PropertyChanging += handler;
    }

    /// <summary>
    /// Tries to unhook to the target's <see cref="INotifyPropertyChanging.PropertyChanging"/> event.
    /// Checks if the target is null.
    /// </summary>
    /// <param name="target">The target.</param>
    /// <param name="handler">The handler.</param>
    /// <exception cref="ArgumentNullException">handler</exception>
    public static void TryUnhookPropertyChanging(this INotifyPropertyChanging? target, PropertyChangingEventHandler handler)
    {
      // Same order as hooking: the handler is checked, then a null target is ignored.
      ArgumentValidation.VerifyNotNull(handler, nameof(handler));
      // Removes one occurrence of handler per call; a handler that was never added leaves the
      // event unchanged.
      if (target != null)
        target.PropertyChanging -= handler;
    }
  }
}
