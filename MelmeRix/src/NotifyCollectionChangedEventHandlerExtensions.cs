/*
 * Null-safe raisers for collection-change events, including a reset shortcut that raises with one
 * cached Reset args object instead of allocating one per call.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Specialized;

namespace MelmeRix
{
  /// <summary>
  /// Provides extension methods for implementations <see cref="NotifyCollectionChangedEventHandler"/>.
  /// </summary>
  public static class NotifyCollectionChangedEventHandlerExtensions
  {
    /// <summary>
    /// Raises the specified handler.
    /// </summary>
    /// <param name="handler">The handler.</param>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
    [Obsolete("Use CollectionChanged?.Invoke(sender, args) instead.")]
    public static void Raise([InstantHandle] this NotifyCollectionChangedEventHandler? handler, object sender, NotifyCollectionChangedEventArgs args)
    {
      handler?.Invoke(sender, args);
    }

    /// <summary>
    /// Raises the reset.
    /// </summary>
    /// <param name="handler">The handler.</param>
    /// <param name="sender">The sender.</param>
    public static void RaiseReset([InstantHandle] this NotifyCollectionChangedEventHandler? handler, object sender)
    {
      // Every reset raise passes the same args instance, so handlers must not rely on getting a
      // distinct object per event.
      handler?.Invoke(sender, __ResetNotifyCollectionChangedEventArgs);
    }

    #region Member Fields

    /// <summary>
    /// Created once at type initialization with NotifyCollectionChangedAction.Reset and shared by
    /// all callers of RaiseReset.
    /// </summary>
    private static readonly NotifyCollectionChangedEventArgs __ResetNotifyCollectionChangedEventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);

    #endregion
  }
}
