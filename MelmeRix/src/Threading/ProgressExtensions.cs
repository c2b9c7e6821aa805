/*
 * Extension helpers for IProgress<T>: a null-tolerant report and several Merge overloads. Each
 * Merge wraps a new Progress<T> whose callback forwards every reported value to the given targets,
 * first target first. Because Progress<T> captures the SynchronizationContext current when Merge
 * is called, forwarding happens on that context, or on the thread pool when there is none, after
 * the original Report call has returned.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;

namespace MelmeRix.Threading
{
    /// <summary>
    ///     Additional support methods for <see cref="IProgress{T}" />.
    /// </summary>
    /// <remarks>
    ///     This contains support for <see cref="Merge{T}(IProgress{T},IProgress{T})" />,
    ///     that uses <see cref="Progress{T}" />, but can generate a single progress from many.
    /// </remarks>
    /// <remarks>
    ///     Unlike <see cref="ProgressEx" />, these methods are supportable downlevel by
    ///     having our own implementation of <see cref="Progress{T}" />, if that is needed at some point.
    /// </remarks>
    // ReSharper disable once PossibleNullReferenceException
    public static class ProgressExtensions
    {
        /// <summary>
        ///     Calls <see cref="IProgress{T}.Report" /> if <paramref name="progress" /> is not <see langword="null" />,
        ///     Equivalent to <c>progress?.Report(value)</c>.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="progress">The progress to possibly report to.</param>
        /// <param name="value">The value to report.</param>
        [Obsolete("Use progress?.Report(value) instead.")]
        public static void TryReport<T>(this IProgress<T> progress, T value)
        {
            // A null progress makes this do nothing, so callers can pass an optional progress
            // without checking it.
            progress?.Report(value);
        }

        /// <summary>
        ///     Merges various <see cref="IProgress{T}" /> into a single instance, which upon being reported forwards that value
        ///     to all the merged progresses.
        /// </summary>
        /// <typeparam name="T">The type of the parameter for progress reports.</typeparam>
        /// <param name="progresses">The sources progress whose values we need to capture.</param>
        /// <returns>
        ///     A new <see cref="IProgress{T}" /> which when reported to, in turn reports to all of the current progresses.
        /// </returns>
        public static IProgress<T> Merge<T>(this IEnumerable<IProgress<T>> progresses)
        {
            // The sequence is stored, not copied, and enumerated again on each report. A List
            // passed here that later gains an element will forward to that element too, and a
            // lazily computed sequence is recomputed every time.
            return new Progress<T>(value =>
            {
                foreach (var progress in progresses)
                {
                    // A null element throws NullReferenceException inside the callback, which
                    // stops forwarding to the elements after it.
                    progress.Report(value);
                }
            });
        }

        /// <summary>
        ///     Merges various <see cref="IProgress{T}" /> into a single instance, which upon being reported forwards that value
        ///     to all the merged progresses.
        /// </summary>
        /// <typeparam name="T">The type of the parameter for progress reports.</typeparam>
        /// <param name="first">This is the first progress to be reported.</param>
        /// <param name="laterProgress">A subsequent progress object to be reported after <paramref name="first" />.</param>
        /// <returns>
        ///     A new <see cref="IProgress{T}" /> which when reported to, in turn reports to all of the current progresses.
        /// </returns>
        /// <remarks>
        /// Progress are run on the <see cref="SynchronizationContext"/> that they were created on, which was used to create this object.
        /// </remarks>
        public static IProgress<T> Merge<T>(this IProgress<T> first, IProgress<T> laterProgress)
        {
            // Neither argument is checked here; a null first or laterProgress only fails later,
            // inside the callback when a value is reported.
            return new Progress<T>(value =>
            {
                // first always receives each value before laterProgress, and both get the same
                // value instance.
                first.Report(value);
                laterProgress.Report(value);
            });
        }

        /// <summary>
        ///     Merges various <see cref="IProgress{T}" /> into a single instance, which upon being reported forwards that value
        ///     to all the merged progresses.
        /// </summary>
        /// <typeparam name="T">The type of the parameter for progress reports.</typeparam>
        /// <param name="first">This is the first progress to be reported.</param>
        /// <param name="laterProgresses">Several progress objects to be reported after <paramref name="first" />.</param>
        /// <returns>
        ///     A new <see cref="IProgress{T}" /> which when reported to, in turn reports to all of the current progresses.
        /// </returns>
        /// <remarks>
        /// Progress are run on the <see cref="SynchronizationContext"/> that they were created on, which was used to create this object.
        /// </remarks>
        public static IProgress<T> Merge<T>(this IProgress<T> first, IEnumerable<IProgress<T>> laterProgresses)
        {
            // Mixes both forms: first is a fixed target that is always reported to first, then
            // laterProgresses is enumerated afresh on each report, so changes to that collection
            // take effect on later reports.
            return new Progress<T>(value =>
            {
                first.Report(value);
                // An empty laterProgresses leaves first as the only target.
                foreach (var progress in laterProgresses)
                {
                    progress.Report(value);
                }
            });
        }

        /// <summary>
        ///     Merges various <see cref="IProgress{T}" /> into a single instance, which upon being reported forwards that value
        ///     to all the merged progresses.
        /// </summary>
        /// <typeparam name="T">The type of the parameter for progress reports.</typeparam>
        /// <param name="first">This is the first progress to be reported.</param>
        /// <param name="laterProgresses">Several progress objects to be reported after <paramref name="first" />.</param>
        /// <returns>
        ///     A new <see cref="IProgress{T}" /> which when reported to, in turn reports to all of the current progresses.
        /// </returns>
        /// <remarks>
        /// Progress are run on the <see cref="SynchronizationContext"/> that they were created on, which was used to create this object.
        /// </remarks>
        public static IProgress<T> Merge<T>(this IProgress<T> first, params IProgress<T>[] laterProgresses)
        {
            // With params, a call such as a.Merge(b, c) forwards every value to a, then b, then c;
            // with no extra arguments the array is empty and only a receives values.
            return new Progress<T>(value =>
            {
                first.Report(value);
                // The params array is kept as passed, so if the caller supplies an array
                // explicitly, later changes to its elements are seen on subsequent reports.
                foreach (var progress in laterProgresses)
                {
                    progress.Report(value);
                }
            });
        }
    }
}
