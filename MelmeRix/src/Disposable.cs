/*
 * Static factory that wraps several disposables in a CompositeDisposable with default settings.
 * The result disposes every item, gathers failures into one exception and also disposes on
 * finalization.
 */
using System;
using System.Collections.Generic;

namespace MelmeRix
{
    /// <summary>
    /// Encapsulates creation of disposables.
    /// </summary>
    public static class Disposable
    {
        /// <summary>
        /// Creates a disposable from the specified disposables. This will attempt to
        /// dispose the all of the specified disposables even if exceptions occur.
        /// </summary>
        /// <param name="disposables">IEnumerable from which to get disposables.</param>
        /// <returns>A disposable that will dispose the specified disposable.</returns>
        public static IDisposable FromAll(IEnumerable<IDisposable> disposables)
        {
            // The constructor materializes the sequence right away unless it already implements
            // IList.
            return new CompositeDisposable(disposables);
        }

        /// <summary>
        /// Creates a disposable from the specified disposables. This will attempt to
        /// dispose the all of the specified disposables even if exceptions occur.
        /// </summary>
        /// <param name="disposables">disposables to dispose.</param>
        /// <returns>A disposable that will dispose the specified disposable.</returns>
        public static IDisposable FromAll(params IDisposable[] disposables)
        {
            // The array is kept by reference, so replacing an element before disposal changes what
            // is disposed.
            return new CompositeDisposable(disposables);
        }
    }
}
