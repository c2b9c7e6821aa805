/*
 * Tests the view-model host, its channels, injection and the service container on a
 * single-threaded SynchronizationContext. UiThread.Run installs a context that queues posted work
 * and pumps it until the test body's task is done and the queue is empty, so continuations of Host
 * operations run on the test thread in order. Settle yields repeatedly so queued initialisation
 * and activation finish before the assertions. ServiceContainer.Default and Host.Current are
 * static, and the tests use different channel names.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MelmeRix.ComponentModel;
using MelmeRix.DesignTime;
using MelmeRix.Mvvm.Infrastructure;
using MelmeRix.Mvvm.Services;
using Xunit;

namespace MelmeRix.Tests
{
    /// <summary>A single-thread context: runs the body and everything posted to it on the calling thread.</summary>
    internal sealed class UiThread : SynchronizationContext
    {
        /// <summary>
        /// Posted callbacks wait here until Run executes them; Send keeps the base behaviour of
        /// running inline.
        /// </summary>
        private readonly BlockingCollection<Action> _Queue = new BlockingCollection<Action>();

        public override void Post(SendOrPostCallback d, object state) => _Queue.Add(() => d(state));

        public static void Run(Func<Task> body)
        {
            var previous = Current;
            var context = new UiThread();
            // Installed before the body runs, so every await inside it captures this context.
            SetSynchronizationContext(context);
            try
            {
                var task = body();
                // Loops until the task is complete and the queue is empty; TryTake waits 10 ms at
                // a time so that completion is rechecked.
                while (!task.IsCompleted || context._Queue.Count > 0)
                    if (context._Queue.TryTake(out var action, 10))
                        action();
                // Rethrows any failure or assertion from the body on the test thread.
                task.GetAwaiter().GetResult();
            }
            finally
            {
                // The previous context is restored even if the body throws.
                SetSynchronizationContext(previous);
            }
        }

        public static async Task Settle()
        {
            // Each Task.Yield posts its continuation through the queue, giving other queued work
            // 20 turns to run.
            for (var i = 0; i < 20; i++)
                await Task.Yield();
        }
    }

    public interface IGreeter : IService
    {
        string Greet();
    }

    public interface IClock : IService
    {
    }

    public interface IMissing : IService
    {
    }

    public class MvvmTests
    {
        /// <summary>
        /// Implements two service interfaces, so one instance can answer for both.
        /// </summary>
        private class Greeter : IGreeter, IClock
        {
            public string Greet() => "hello";
        }

        private class PageViewModel : ViewModel, IBroadcastListener<string>
        {
            public readonly List<string> Log = new List<string>();

            /// <summary>
            /// Injection fills both a property with a private setter and a private field.
            /// </summary>
            [Inject]
            public IGreeter Greeter { get; private set; }

            [Inject]
            private IClock _Clock;

            public IGreeter FromServices => Services.Get<IGreeter>();

            /// <summary>
            /// Logs whether both injections were in place by the time initialisation ran.
            /// </summary>
            protected override async Task InitializeAsync(IProgress<double> progress)
            {
                Log.Add("init " + Greeter?.Greet() + " " + (_Clock != null));
                await Task.Yield();
            }

            protected internal override void OnActivated() => Log.Add("activated");

            protected internal override void OnDeactivated() => Log.Add("deactivated");

            public Task ReceiveAsync(object sender, string payload)
            {
                Log.Add(payload);
                return Task.FromResult(0);
            }
        }

        private class OtherViewModel : ViewModel
        {
            [Inject]
            public IMissing Missing { get; set; }
        }

        [Fact]
        public void HostOpensInjectsActivatesAndBroadcasts()
        {
            var greeter = new Greeter();
            // Registered on the shared default container so that injection finds it.
            ServiceContainer.Default.Use(greeter);
            UiThread.Run(async () =>
            {
                var first = new PageViewModel();
                var second = new PageViewModel();
                // Opening a second view model in the same channel makes it current and deactivates
                // the first.
                Host.Open(first, "pages");
                Host.Open(second, "pages");
                await UiThread.Settle();

                var channel = Host.Current.GetChannelOrDefault("pages");
                Assert.Same(second, channel.Current);
                // The snapshot lists open view models in the order they were opened.
                Assert.Equal(new ViewModel[] { first, second }, channel.AllOpenViewModelsSnapshot);
                Assert.Same(greeter, second.Greeter);
                Assert.Same(greeter, second.FromServices);

                // The broadcast reaches every open listener, active or not; closing the current
                // view model reactivates the previous one.
                await Host.BroadcastAsync(this, "news");
                Host.Close(second, "pages");
                Assert.Same(first, channel.Current);
                // The first view model is initialised and activated, then deactivated when the
                // second opens. It then receives the broadcast and is activated again when the
                // second closes.
                Assert.Equal(new[] { "init hello True", "activated", "deactivated", "news", "activated" }, first.Log);
                Assert.Equal(new[] { "init hello True", "activated", "news", "deactivated" }, second.Log);
            });
        }

        [Fact]
        public void ChannelsShowExistingViewModelsAndCloseAll()
        {
            UiThread.Run(async () =>
            {
                var page = new PageViewModel();
                Host.Open(page, "show");
                await UiThread.Settle();
                // No OtherViewModel is open yet, so a new one is created; IMissing is not
                // registered, so its injected property stays null.
                Host.OpenNewOrShowExisting<OtherViewModel>("show");
                await UiThread.Settle();
                var channel = Host.Current.GetChannelOrDefault("show");
                var other = channel.Current;
                Assert.IsType<OtherViewModel>(other);
                Assert.Null(((OtherViewModel)other).Missing);

                // A PageViewModel is already open, so the existing page is shown again instead of
                // a new one, and the second call likewise reshows the existing OtherViewModel.
                // Neither call adds to the channel.
                Host.OpenOrShowExisting(() => new PageViewModel(), "show");
                Host.OpenNewOrShowExisting<OtherViewModel>("show");
                await UiThread.Settle();
                Assert.Same(other, channel.Current);
                Assert.Equal(new ViewModel[] { page, other }, channel.AllOpenViewModelsSnapshot);
                // The page was initialised once but activated twice: once on opening and once when
                // reshown.
                Assert.Single(page.Log, x => x.StartsWith("init"));
                Assert.Equal(2, page.Log.FindAll(x => x == "activated").Count);

                // CloseAll empties the channel, deactivating the page last.
                Host.CloseAll("show");
                Assert.Null(channel.Current);
                Assert.Empty(channel.AllOpenViewModelsSnapshot);
                Assert.Equal("deactivated", page.Log[page.Log.Count - 1]);

                // An unknown name gives the default channel. Reusing a channel name, passing a
                // null host or registering a host twice all throw.
                Assert.Same(Host.Current.Default, Host.Current.GetChannelOrDefault("no such channel"));
                Assert.Throws<InvalidOperationException>(() => Host.Current.CreateCustomChannel("show", channel));
                Assert.Throws<ArgumentNullException>(() => Host.RegisterHost(null));
                Assert.Throws<InvalidOperationException>(() => Host.RegisterHost(Host.Current));
            });
        }

        [Fact]
        public void ServiceContainerRegistersUnderServiceInterfaces()
        {
            // Use registers an instance under each IService-derived interface of the registered
            // type, but not under IService itself.
            var container = new ServiceContainer<IService>();
            var both = new Greeter();
            container.Use(both);
            Assert.Same(both, container.Get<IGreeter>());
            Assert.Same(both, container.Get(typeof(IClock)));
            Assert.Null(container.Get(typeof(IService)));

            // Registration follows the static type. Passed as IGreeter, the second instance
            // replaces only the IGreeter entry, and IClock still gives the first.
            IGreeter asInterface = new Greeter();
            container.Use(asInterface);
            Assert.Same(asInterface, container.Get<IGreeter>());
            Assert.Same(both, container.Get<IClock>());

            var lazy = new ServiceContainer<IService>();
            // Lazy registration builds one Greeter shared by both interfaces.
            lazy.Register<Greeter, IGreeter, IClock>();
            Assert.Same(lazy.Get<IGreeter>(), lazy.Get<IClock>());

            // Through the IServiceContainer view, a type that is not a service is ignored, removal
            // clears the entry, and a callback entry supplies the instance on request.
            System.ComponentModel.Design.IServiceContainer asContainer = lazy;
            asContainer.AddService(typeof(string), "not a service");
            Assert.Null(asContainer.GetService(typeof(string)));
            asContainer.RemoveService(typeof(IClock));
            Assert.Null(asContainer.GetService<IClock>());
            asContainer.AddService(typeof(IClock), (c, t) => both);
            Assert.Same(both, asContainer.GetService<IClock>());
        }

        /// <summary>
        /// Derives from MarshalByRefObject so that calls from the test cross into the other domain
        /// and run there.
        /// </summary>
        private sealed class DesignModeProbe : MarshalByRefObject
        {
            public bool[] Ask() => new[] { DesignTimeEx.IsInDesignMode(), DesignTimeEx.IsInDesignMode("WPF") };
        }

        [Fact]
        public void DesignModeIsOffWithoutAProvider()
        {
            // Ask where the application folder holds only the core, so that no provider is found.
            var folder = Path.Combine(Path.GetTempPath(), "melmerix-no-wpf-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Only the core library and its annotations dependency are copied; the test assembly
            // is loaded from its own path.
            foreach (var name in new[] { "MelmeRix.dll", "JetBrains.Annotations.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(folder, name));
            var domain = AppDomain.CreateDomain("no-wpf", null, new AppDomainSetup { ApplicationBase = folder });
            try
            {
                var probe = (DesignModeProbe)domain.CreateInstanceFromAndUnwrap(typeof(DesignModeProbe).Assembly.Location, typeof(DesignModeProbe).FullName);
                // Both the general check and the check for "WPF" report false.
                Assert.Equal(new[] { false, false }, probe.Ask());
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(folder, true);
            }
        }
    }
}
