/*
 * Defers a computation until its task is first requested, then shares that one Task<T> with every
 * caller through the base class's TaskCore2, and raises a change notice for IsValueCreated when
 * the task completes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using MelmeRix.Threading;

namespace MelmeRix
{
	public sealed class AsyncLazy<T> : AsyncOperationBase<T>
	{
		private readonly Lazy<Task<T>> _Instance;

		public AsyncLazy(Func<T> factory)
		{
			_Instance = new Lazy<Task<T>>(() => System.Threading.Tasks.Task.Run(factory));
		}

		public AsyncLazy(Func<Task<T>> factory, bool forceRunOnBackgroundThread = false)
		{
			// Without the flag the factory runs synchronously on the first reader's thread up to
			// its first await; with it, Task.Run starts it on the thread pool.
			_Instance = forceRunOnBackgroundThread ? new Lazy<Task<T>>(() => System.Threading.Tasks.Task.Run(factory)) : new Lazy<Task<T>>(factory);
		}

		public AsyncLazy(Func<Task<T>> factory, LazyThreadSafetyMode threadSafetyMode, bool forceRunOnBackgroundThread = false)
		{
			_Instance = forceRunOnBackgroundThread ? new Lazy<Task<T>>(() => System.Threading.Tasks.Task.Run(factory), threadSafetyMode) : new Lazy<Task<T>>(factory, threadSafetyMode);
		}

		protected override Task<T> TaskCore2
		{
			get { return _Instance.Value; }
		}

		public bool IsValueCreated
		{
			// True only after the task exists and has finished, faulted or canceled included; the
			// first test keeps this getter from starting the factory.
			get { return _Instance.IsValueCreated && _Instance.Value.IsCompleted; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public new TaskAwaiter<T> GetAwaiter()
		{
			return Task.GetAwaiter();
		}

		protected override void OnCompleted()
		{
			base.OnCompleted();

			OnPropertyChanged(this, PropertyChangedEventArgsIsValueCreated);
		}

		private static readonly PropertyChangedEventArgs PropertyChangedEventArgsIsValueCreated = new PropertyChangedEventArgs(nameof(IsValueCreated));
	}
}
