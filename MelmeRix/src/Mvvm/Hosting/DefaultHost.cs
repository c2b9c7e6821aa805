/*
 * The host used when none is registered: channels are kept by name, the one named "Default"
 * exists from the start, and any other is created on first use.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

namespace MelmeRix.Mvvm.Hosting
{
	/// <summary>
	/// Every per-channel operation goes through GetOrCreateChannel, so opening or closing on a name
	/// never used before adds an empty channel under that name.
	/// </summary>
	internal class DefaultHost : IHost
	{
		private const string DefaultChannelName = "Default";

		private readonly ConcurrentDictionary<string, IViewModelChannel> _Channels = new ConcurrentDictionary<string, IViewModelChannel>();

		public DefaultHost()
		{
			// Because Default is made through GetOrCreateChannel, it is also stored under
			// "Default", so GetChannelOrDefault and BroadcastAsync reach it like any other
			// channel.
			Default = GetOrCreateChannel(DefaultChannelName);
		}

		public IViewModelChannel Default { get; }

		public IViewModelChannel GetChannelOrDefault(string channelName)
		{
			// Unlike GetOrCreateChannel this never adds an entry: an unknown name falls back to
			// Default.
			return _Channels.TryGetValue(channelName, out var channel) ? channel : Default;
		}

		public IViewModelChannel GetOrCreateChannel(string channelName)
		{
			// Under concurrent calls GetOrAdd may run the factory more than once, but only one
			// channel is stored and every caller gets that one.
			return _Channels.GetOrAdd(channelName, x => new ViewModelChannel(x));
		}

		public IViewModelChannel CreateCustomChannel(string channelName, IViewModelChannel channel)
		{
			// TryAdd fails for any name already present, including "Default" and names created by
			// an earlier Open or Close, so a custom channel must be added before its name is first
			// used.
			if (!_Channels.TryAdd(channelName, channel))
				throw new InvalidOperationException("A channel named '" + channelName + "' already exists.");

			return channel;
		}

		public void Open(ViewModel vm, string channelName = DefaultChannelName)
		{
			GetOrCreateChannel(channelName).Open(vm);
		}

		public void OpenNew<T>(string channelName = DefaultChannelName)
			where T : ViewModel
		{
			GetOrCreateChannel(channelName).Open(Activator.CreateInstance<T>());
		}

		public void OpenOrShowExisting<T>(Func<T> factory, string channelName = DefaultChannelName)
			where T : ViewModel
		{
			GetOrCreateChannel(channelName).OpenOrShowExisting(factory);
		}

		public void OpenNewOrShowExisting<T>(string channelName = DefaultChannelName)
			where T : ViewModel
		{
			GetOrCreateChannel(channelName).OpenNewOrShowExisting<T>();
		}

		public void Close(ViewModel vm, string channelName = DefaultChannelName)
		{
			GetOrCreateChannel(channelName).Close(vm);
		}

		public void CloseAll(string channelName = DefaultChannelName)
		{
			GetOrCreateChannel(channelName).CloseAll();
		}

		public Task BroadcastAsync<T>(object sender, T payload)
		{
			// Reaches the channels present when Values is read, and completes once every one of
			// their broadcasts has.
			return Task.WhenAll(_Channels.Values.Select(x => x.BroadcastAsync(sender, payload)));
		}
	}
}
