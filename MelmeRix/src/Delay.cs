/*
 * Static entry point for delays that forwards every call to a swappable IDelayProvider, starting
 * with a DefaultDelayProvider.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MelmeRix.Validation;

namespace MelmeRix
{
	public static class Delay
	{
		public class ProviderInfo
		{
			internal ProviderInfo() { }

			public IDelayProvider Current
			{
				get { return _Provider; }
				// Writes Delay's own private static field, so assigning Current changes what
				// Delay.Until and Delay.For use from then on; null is rejected with
				// ArgumentNullException.
				set
				{
					value.VerifyNotNull(nameof(value));

					_Provider = value;
				}
			}
		}

		/// <summary>
		/// Any ProviderInfo instance reads and writes the same static provider.
		/// </summary>
		public static ProviderInfo Provider { get; } = new ProviderInfo();

		public static Task Until(DateTime datetime, IProgress<TimeSpan> progress = null, TimeSpan? reportProgressEvery = null, CancellationToken cancellationToken = new CancellationToken()) { return _Provider.Until(datetime, progress, reportProgressEvery, cancellationToken); }

		public static Task For(TimeSpan duration, IProgress<TimeSpan> progress = null, TimeSpan? reportProgressEvery = null, CancellationToken cancellationToken = new CancellationToken()) { return _Provider.For(duration, progress, reportProgressEvery, cancellationToken); }

		private static IDelayProvider _Provider = new DefaultDelayProvider();
	}
}
