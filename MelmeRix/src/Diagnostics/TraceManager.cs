#region

using System.Collections.Concurrent;
using System.Diagnostics;

#endregion

namespace MelmeRix.Diagnostics
{
    /// <summary>
    ///     Helps with configuring trace sources, which ultimately eventually forward messages to listeners.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         Trace sources provide direct pipelines through which tracing and log messages are sent. <see cref="TraceListener" />s are
    ///         attached to a <see cref="TraceSource" />, such as a <see cref="ConsoleTraceListener" />
    ///         or a <see cref="FileLogTraceListener" />, which then define the final destination of a message. The pipeline may also
    ///         optionally include one or more filters.
    ///     </para>
    ///     <para>
    ///         In most simple scenarios, one person may exclusively wish all sources to log to the same destination, thus hiding
    ///         away their isolation (mention, hide away TraceSource).
    ///         However, enterprise scenarios may want different sources
    ///         log to different destinations (the debug source may log to a console, when a log source to a file). It gets complicated
    ///         with different listeners on the same source, and different levels of severity at that point it gets mostly of a nightmare it
    ///         gets really complicated.
    ///     </para>
    /// </remarks>
    public static class TraceManager
    {
        /// <summary>
        ///     Gets all current trace sources.
        /// </summary>
        public static TraceSources Sources { get; } = new TraceSources();
    }

    /// <summary>
    ///     A wrapper of named <see cref="TraceSource" />.
    /// </summary>
    public class TraceSources
    {
        /// <summary>
        ///     Gets the current, or creates a named <see cref="TraceSource" />.
        /// </summary>
        /// <value>The <see cref="TraceSource" />.</value>
        public TraceSource this[string name] => _Sources.GetOrAdd(name, x => new TraceSource(x));

        private readonly ConcurrentDictionary<string, TraceSource> _Sources = new ConcurrentDictionary<string, TraceSource>();
    }
}
