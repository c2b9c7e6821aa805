namespace MelmeRix.Threading
{
    using System;

    /// <summary>
    ///     An <see cref="IProgress{T}" /> that ignores every report.
    /// </summary>
    public sealed class NullProgress<T> : IProgress<T>
    {
        public static readonly NullProgress<T> Default = new NullProgress<T>();

        private NullProgress()
        {
        }

        public void Report(T value)
        {
        }
    }
}
