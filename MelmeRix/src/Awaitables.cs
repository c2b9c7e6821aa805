/*
 * Lets code write await on a TimeSpan; each await starts a fresh Task.Delay of that length.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace MelmeRix
{
	public static class Awaitables
	{
		public static TaskAwaiter GetAwaiter(this TimeSpan delay)
		{
			return Task.Delay(delay).GetAwaiter();
		}
	}
}
