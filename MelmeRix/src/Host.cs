/*
 * Static entry point that holds one process-wide IHost and forwards every window and broadcast
 * call to it. The first read of Current creates a DefaultHost if none was registered. RegisterHost
 * succeeds only while the slot is empty, so a custom host must be registered before any call that
 * reads Current.
 */
using System;
using System.Threading.Tasks;

using MelmeRix.Mvvm.Hosting;
using MelmeRix.Validation;

namespace MelmeRix
{
	public static class Host
	{
		static IHost _Current;

		public static IHost Current
		{
			get
			{
				return _Current
					?? (_Current = new DefaultHost());
			}
		}

		public static void RegisterHost(IHost host)
		{
			ArgumentValidation.VerifyNotNull(host, "host");

			// Once Current has been read, the lazily created default host fills the slot and this
			// throws, even though no host was registered explicitly.
			if (_Current != null)
				throw new InvalidOperationException("A host was already registered and cannot be replaced.");

			_Current = host;
		}

		/// <summary>
		/// Every call goes through Current, so the first call here also triggers creation of the
		/// default host when none is registered.
		/// </summary>
		public static void Open(ViewModel vm, string channelName = "Default")
		{
			Current.Open(vm, channelName);
		}

		public static void OpenNew<T>(string channelName = "Default")
			where T : ViewModel
		{
			Current.OpenNew<T>(channelName);
		}

		public static void OpenOrShowExisting<T>(Func<T> factory, string channelName = "Default")
			where T : ViewModel
		{
			Current.OpenOrShowExisting(factory, channelName);
		}

		public static void OpenNewOrShowExisting<T>(string channelName = "Default")
			where T : ViewModel
		{
			Current.OpenNewOrShowExisting<T>(channelName);
		}

		public static void Close(ViewModel vm, string channelName = "Default")
		{
			Current.Close(vm, channelName);
		}

		public static void CloseAll(string channelName = "Default")
		{
			Current.CloseAll(channelName);
		}

		public static Task BroadcastAsync<T>(object sender, T payload)
		{
			return Current.BroadcastAsync(sender, payload);
		}
	}
}
