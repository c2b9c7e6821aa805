/*
 * A channel keeps its open view models in the order they were shown. Opening initializes the view
 * model first; the one shown last is Current, and when it closes the one shown before it becomes
 * Current again. Current receives OnActivated, the one it replaces OnDeactivated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelmeRix.Mvvm.Infrastructure;
using MelmeRix.Threading;

namespace MelmeRix.Mvvm.Hosting
{
	internal class ViewModelChannel : IViewModelChannel
	{
		private readonly object _Lock = new object();
		private readonly List<ViewModel> _Open = new List<ViewModel>();

		public ViewModelChannel(string name)
		{
			Name = name;
		}

		public string Name { get; }

		public ViewModel Current { get; private set; }

		public IEnumerable<ViewModel> AllOpenViewModelsSnapshot
		{
			get
			{
				lock (_Lock)
					return _Open.ToArray();
			}
		}

		public async void Open(ViewModel vm)
		{
			await vm.InitializeActualAsync(NullProgress<double>.Default);

			lock (_Lock)
			{
				_Open.Remove(vm);
				_Open.Add(vm);
			}

			MakeCurrent(vm);
		}

		public void OpenOrShowExisting<T>(Func<T> vm)
			where T : ViewModel
		{
			var existing = AllOpenViewModelsSnapshot.OfType<T>().LastOrDefault();
			Open(existing ?? vm());
		}

		public void OpenNewOrShowExisting<T>()
			where T : ViewModel
		{
			OpenOrShowExisting(Activator.CreateInstance<T>);
		}

		public void Close(ViewModel vm)
		{
			ViewModel next;
			lock (_Lock)
			{
				if (!_Open.Remove(vm))
					return;

				next = _Open.LastOrDefault();
			}

			if (Current == vm)
				MakeCurrent(next);
		}

		public void CloseAll()
		{
			lock (_Lock)
				_Open.Clear();

			MakeCurrent(null);
		}

		public Task BroadcastAsync<T>(object sender, T payload)
		{
			return Task.WhenAll(AllOpenViewModelsSnapshot.OfType<IBroadcastListener<T>>().Select(x => x.ReceiveAsync(sender, payload)));
		}

		private void MakeCurrent(ViewModel vm)
		{
			var previous = Current;
			if (previous == vm)
				return;

			Current = vm;
			previous?.OnDeactivated();
			vm?.OnActivated();
		}
	}
}
