#region

using System;
using System.Diagnostics;

#endregion

namespace MelmeRix.Diagnostics
{
    /// <summary>
    ///     A scope that logs to trace the duration of its action block.
    /// </summary>
    public class StopwatchScope : DisposableBase
    {
        /// <summary>
        ///     Gets the defined operation name for the stopwatch.
        /// </summary>
        /// <value>The name of the operation.</value>
        public string OperationName { get; }

        /// <summary>
        ///     Gets the elapsed time for the stopwatch;
        /// </summary>
        public TimeSpan Elapsed => _Stopwatch.Elapsed;

        /// <summary>
        ///     Initializes a new instance of the <see cref="StopwatchScope" /> class.
        /// </summary>
        /// <param name="operationName">Name of the operation.</param>
        /// <param name="resultAction">The result action.</param>
        public StopwatchScope(string operationName, Action<string, TimeSpan> resultAction = null)
        {
            _ResultAction = resultAction;
            OperationName = operationName;
            _Stopwatch = new Stopwatch();
            _Stopwatch.Start();
        }

        /// <summary>
        ///     Frees resources owned exclusively by the current instance.
        /// </summary>
        /// <param name="isDisposing">
        ///     <c>true</c> if both managed and unmanaged resources are
        ///     disposed; otherwise only unmanaged resources are disposed.
        /// </param>
        protected override void Dispose(bool isDisposing)
        {
            _Stopwatch.Stop();
            if (isDisposing)
            {
                Trace.WriteLine("Stopwatch: " + OperationName + " completed in " + Elapsed + " second(s).");
                _ResultAction?.Invoke(OperationName, Elapsed);
            }
        }

        private readonly Action<string, TimeSpan> _ResultAction;
        private readonly Stopwatch _Stopwatch;
    }
}
