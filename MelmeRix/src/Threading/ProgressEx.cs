/*
 * Combines several IProgress<T> targets into one; a report on the combined object is forwarded to
 * each target in array order.
 */
using System;
using System.Threading;

namespace MelmeRix.Threading
{
    /// <summary>
    ///     Additional support for <see cref="IProgress{T}" />, including <see cref="ProgressEx.Merge{T}" />.
    /// </summary>
    public static class ProgressEx
    {
        /// <summary>
        ///     Merges various <see cref="IProgress{T}" /> into a single instance, which upon being reported forwards that value
        ///     to all the merged progresses.
        /// </summary>
        /// <typeparam name="T">The type of the parameter for progress reports.</typeparam>
        /// <param name="progresses">The sources progress whose values we need to capture.</param>
        /// <returns>
        ///     A new <see cref="IProgress{T}" /> which when reported to, in turn reports to all of the
        ///     <paramref name="progresses" />.
        /// </returns>
        /// <remarks>
        /// Progress are run on the <see cref="SynchronizationContext"/> that they were created on, which was used to create this object.
        /// </remarks>
        public static IProgress<T> Merge<T>(params IProgress<T>[] progresses)
        {
            // Progress<T> captures the SynchronizationContext current at this call, so forwarding
            // is posted to that context, or to the thread pool if there is none, rather than run
            // inside Report.
            return new Progress<T>(value =>
            {
                // The params array is enumerated on every report; a null element throws
                // NullReferenceException here.
                foreach (var progress in progresses)
                {
                    progress.Report(value);
                }
            });
        }
    }
}
