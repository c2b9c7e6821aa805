/*
 * Checks that a TraceSourceEx writes through the TraceSource that TraceManager keeps under the
 * same name. Also checks that StopwatchScope reports its name and the elapsed time when disposed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using MelmeRix.Diagnostics;
using Xunit;

namespace MelmeRix.Tests
{
    public class DiagnosticsTests
    {
        [Fact]
        public void TraceSourceExWritesToTheManagedSourceAndScopesTime()
        {
            var writer = new StringWriter();
            var source = TraceManager.Sources["MelmeRix.Tests.Diagnostics"];
            source.Switch.Level = SourceLevels.All;
            source.Listeners.Add(new TextWriterTraceListener(writer));
            // Asking for the same name again returns the same instance, so the listener added here
            // sees the later writes.
            Assert.Same(source, TraceManager.Sources["MelmeRix.Tests.Diagnostics"]);

            new TraceSourceEx("MelmeRix.Tests.Diagnostics").Warning("disk low", 7);
            // Flush pushes buffered listener output into the StringWriter before it is read; the
            // written text also carries the calling method's name.
            source.Flush();
            Assert.Contains("disk low", writer.ToString());
            Assert.Contains(nameof(TraceSourceExWritesToTheManagedSourceAndScopesTime), writer.ToString());

            TimeSpan outer = default, inner = default;
            string name = null;
            using (new StopwatchScope("outer", (n, e) => { name = n; outer = e; }))
            {
                using (new StopwatchScope("inner", (n, e) => inner = e))
                {
                }
                // The sleep runs after the inner scope has ended but inside the outer one, so the
                // outer time must exceed the inner.
                Thread.Sleep(50);
            }
            Assert.Equal("outer", name);
            Assert.True(outer > inner);
        }
    }
}
