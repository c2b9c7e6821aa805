/*
 * Null-safe raisers for EventHandler and EventHandler<T> that invoke the delegate only when it has
 * subscribers, and fill in an args value when the caller passes none. The delegate arrives as a
 * parameter, so the null check and the invoke use the same reference. An unsubscribe on another
 * thread between the two therefore cannot make it null. Overloads without args supply
 * EventArgs.Empty for EventArgs handlers, default(T) for plain generic handlers, and a new
 * EventArgs<T> for EventArgs<T> handlers.
 */
using JetBrains.Annotations;
using System;

namespace MelmeRix
{
  /// <summary>
  /// Provides extension methods for <see cref="EventHandler"/> and the generic <see cref="EventHandler{TEventArgs}"/> delegate.
  /// </summary>
  public static class EventHandlerExtensions
  {
    /// <summary>
    /// Raises the specified event.
    /// </summary>
    /// <param name="handler">The handler.</param>
    /// <param name="sender">The sender.</param>
    public static void Raise([InstantHandle] this EventHandler? handler, object sender)
    {
      handler?.Invoke(sender, EventArgs.Empty);
    }

    /// <summary>
    /// Raises the specified handler.
    /// </summary>
    /// <param name="handler">The handler.</param>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
    [Obsolete("Use EventName?.Invoke(sender, args) instead.")]
    public static void Raise([InstantHandle] this EventHandler? handler, object sender, EventArgs args)
    {
      handler?.Invoke(sender, args);
    }

    /// <summary>
    /// Raises the specified event.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="handler">The handler.</param>
    /// <param name="sender">The sender.</param>
    public static void Raise<T>([InstantHandle] this EventHandler<T>? handler, object sender)
    {
      // Handlers receive default(T) as args, so when T is a class, such as a custom EventArgs
      // subclass, they get null and must check for it.
      handler?.Invoke(sender, default);
    }

    /// <summary>
    /// Raises the specified event.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="handler">The handler.</param>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The arguments.</param>
    [Obsolete("Use EventName?.Invoke(sender, args) instead.")]
    public static void Raise<T>([InstantHandle] this EventHandler<T>? handler, object sender, T args)
    {
      handler?.Invoke(sender, args);
    }

    /// <summary>
    /// Raises the specified event.
    /// </summary>
    /// <param name="handler">The handler.</param>
    /// <param name="sender">The sender.</param>
    public static void Raise([InstantHandle] this EventHandler<EventArgs>? handler, object sender)
    {
      // For EventHandler<EventArgs> this non-generic overload is a better match than Raise<T>
      // above, so subscribers get EventArgs.Empty rather than null.
      handler?.Invoke(sender, EventArgs.Empty);
    }

    /// <summary>
    /// Raises the specified event.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="handler">The handler.</param>
    /// <param name="sender">The sender.</param>
    public static void Raise<T>([InstantHandle] this EventHandler<EventArgs<T>>? handler, object sender)
    {
      // A new EventArgs<T> is created on every raise, carrying default(T) as its value.
      handler?.Invoke(sender, new EventArgs<T>(default));
    }

    /// <summary>
    /// Raises the specified event.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="handler">The handler.</param>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The arguments.</param>
    public static void Raise<T>([InstantHandle] this EventHandler<EventArgs<T>>? handler, object sender, T? args)
    {
      // args may be null; it is wrapped as given in a fresh EventArgs<T> on each raise.
      handler?.Invoke(sender, new EventArgs<T>(args));
    }

    /// <summary>
    /// Raises the specified event.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="handler">The handler.</param>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The arguments.</param>
    [Obsolete("Use EventName?.Invoke(sender, args) instead.")]
    public static void Raise<T>([InstantHandle] this EventHandler<EventArgs<T>>? handler, object sender, EventArgs<T> args)
    {
      handler?.Invoke(sender, args);
    }
  }
}
