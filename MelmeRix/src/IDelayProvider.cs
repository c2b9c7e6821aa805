/*
 * Declares two asynchronous waits, one until a given time and one for a given duration, each with
 * an optional progress sink, report interval and cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MelmeRix
{
	public interface IDelayProvider
	{
		Task Until(DateTime datetime, IProgress<TimeSpan> progress = null, TimeSpan? reportProgressEvery = null, CancellationToken cancellationToken = new CancellationToken());

		Task For(TimeSpan duration, IProgress<TimeSpan> progress = null, TimeSpan? reportProgressEvery = null, CancellationToken cancellationToken = new CancellationToken());
	}
}
