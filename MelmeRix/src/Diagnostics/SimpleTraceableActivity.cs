/*
 * Traces the lifetime of one named activity on a TraceSourceEx. Construction writes a Start event,
 * Suspend and Resume write matching events, and disposal writes a Stop event, all through the
 * source's underlying TraceSource.
 */
using System;
using System.Diagnostics;

namespace MelmeRix.Diagnostics
{
	internal class SimpleTraceableActivity : DisposableBase, ITraceableActivity
	{
		private readonly TraceSourceEx _Source;
		private readonly int _StopEventId;

		public SimpleTraceableActivity(TraceSourceEx source, string name, Guid id, int startEventId = 0, int stopEventId = 0)
		{
			_Source = source;
			_StopEventId = stopEventId;

			Name = name;
			Id = id;
			_Source.UnderlyingSource.TraceEvent(TraceEventType.Start, startEventId, "Starting " + name);
		}

		public string Name { get; }

		public Guid Id { get; }

		/// <summary>
		/// A null message falls back to "Suspending " plus Name.
		/// </summary>
		public void Suspend(string message = null, int eventid = 0)
		{
			_Source.UnderlyingSource.TraceEvent(TraceEventType.Suspend, eventid, message ?? "Suspending " + Name);
		}

		public void Resume(string message = null, int eventid = 0)
		{
			_Source.UnderlyingSource.TraceEvent(TraceEventType.Resume, eventid, message ?? "Resuming " + Name);
		}

		/// <summary>
		/// Writes Stop whatever isDisposing is, using the stop event id kept from construction.
		/// </summary>
		protected override void Dispose(bool isDisposing)
		{
			_Source.UnderlyingSource.TraceEvent(TraceEventType.Stop, _StopEventId, "Stopping " + Name);
		}
	}
}
