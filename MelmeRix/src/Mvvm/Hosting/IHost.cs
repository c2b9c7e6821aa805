/*
 * Contracts for hosting view models in named channels. IHost routes open, close and broadcast
 * calls to a channel chosen by name, and every name parameter defaults to "Default". Each
 * IViewModelChannel tracks a Current view model and exposes a snapshot of all of its open ones.
 * Channels are added through GetOrCreateChannel or CreateCustomChannel.
 */
using MelmeRix.Mvvm;
using System.Threading.Tasks;

namespace MelmeRix.Mvvm.Hosting
{
    using System;
    using System.Collections.Generic;

    public interface IHost
    {
        IViewModelChannel Default { get; }

        IViewModelChannel GetChannelOrDefault(string channelName);

        IViewModelChannel GetOrCreateChannel(string channelName);

        IViewModelChannel CreateCustomChannel(string channelName, IViewModelChannel channel);

        void Open(ViewModel vm, string channelName = "Default");

        void OpenNew<
            // ReSharper disable once TypeParameterCanBeVariant
            T
            >(string channelName = "Default")
            where T : ViewModel;

        /// <summary>
        /// Only this overload takes a factory; OpenNew and OpenNewOrShowExisting get nothing but
        /// the type, so creating T is left to the implementation.
        /// </summary>
        void OpenOrShowExisting<T>(Func<T> factory, string channelName = "Default")
            where T : ViewModel;

        void OpenNewOrShowExisting<T>(string channelName = "Default")
            where T : ViewModel;

        void Close(ViewModel vm, string channelName = "Default");

        void CloseAll(string channelName = "Default");

        /// <summary>
        /// Sends a sender and a typed payload; IBroadcastListener.ReceiveAsync has the same shape.
        /// </summary>
        Task BroadcastAsync<T>(object sender, T payload);
    }

    public interface IViewModelChannel
    {
        string Name { get; }
        
        ViewModel Current { get; }

        void Open(ViewModel vm);

        void OpenOrShowExisting<T>(Func<T> vm)
            where T : ViewModel;

        void OpenNewOrShowExisting<
            // ReSharper disable once TypeParameterCanBeVariant
            T
            >()
            where T : ViewModel;

        void Close(ViewModel vm);

        void CloseAll();

        Task BroadcastAsync<T>(object sender, T payload);

        IEnumerable<ViewModel> AllOpenViewModelsSnapshot { get; }
    }
}
