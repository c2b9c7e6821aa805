/*
 * Implements delays either as one plain Task.Delay or, when a progress sink is given, as a loop
 * that reports time elapsed since the start and waits at most one tick per pass, one second by
 * default.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MelmeRix
{
	public class DefaultDelayProvider : IDelayProvider
	{
		public Task Until(DateTime datetime, IProgress<TimeSpan> progress = null, TimeSpan? reportProgressEvery = null, CancellationToken cancellationToken = new CancellationToken())
		{
			if (progress != null) { return UntilActual(datetime, progress, reportProgressEvery ?? TimeSpan.FromSeconds(1), cancellationToken); }
			var remaining = datetime - DateTime.Now;
			// A target already in the past yields a zero delay rather than a negative span, which
			// Task.Delay throws on.
			return Task.Delay(remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero, cancellationToken);
		}

		private async Task UntilActual(DateTime endDateTime, IProgress<TimeSpan> progress, TimeSpan tickEvery, CancellationToken cancellationToken)
		{
			var startDateTime = DateTime.Now;
			while (!cancellationToken.IsCancellationRequested && DateTime.Now < endDateTime)
			{
				progress?.Report(DateTime.Now - startDateTime);
				// Rounding up keeps a sub-millisecond remainder, say 0.4 ms, from becoming a zero
				// wait: it becomes 1 ms. Cancellation during the wait surfaces as
				// TaskCanceledException, while cancellation seen at the loop test ends the task
				// normally.
				await Task.Delay((int)Math.Ceiling((endDateTime - DateTime.Now).EnsureBetween(TimeSpan.Zero, tickEvery).TotalMilliseconds), cancellationToken);
			}
		}

		public Task For(TimeSpan duration, IProgress<TimeSpan> progress = null, TimeSpan? reportProgressEvery = null, CancellationToken cancellationToken = new CancellationToken())
		{
			if (progress != null) { return ForActual(duration, progress, reportProgressEvery ?? TimeSpan.FromSeconds(1), cancellationToken); }
			return Task.Delay(duration, cancellationToken);
		}

		private async Task ForActual(TimeSpan duration, IProgress<TimeSpan> progress, TimeSpan tickEvery, CancellationToken cancellationToken)
		{
			var startDateTime = DateTime.Now;
			TimeSpan totalDuration = TimeSpan.FromSeconds(0);
			while (!cancellationToken.IsCancellationRequested && totalDuration < duration)
			{
				totalDuration = DateTime.Now - startDateTime;
				progress?.Report(totalDuration);
				await Task.Delay((int)Math.Ceiling((duration - totalDuration).EnsureBetween(TimeSpan.Zero, tickEvery).TotalMilliseconds), cancellationToken);
			}
		}
	}
}
