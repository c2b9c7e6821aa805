/*
 * Wraps a plain Task or Task<T> in a private sealed subclass of AsyncOperationBase and returns it
 * as IAsyncOperation or IAsyncOperation<T>. The GetAwaiter extension methods make those interfaces
 * awaitable by handing back the awaiter of the operation's Task property.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MelmeRix.Validation;

namespace MelmeRix.Threading
{
	public static class AsyncOperation
	{
		private sealed class AsyncOperationImpl : AsyncOperationBase
		{
			public AsyncOperationImpl(Task task)
			{
				this.TaskCore = task;
				EnsureCompletionHook();
			}

			protected override Task TaskCore { get; }
		}

		private sealed class AsyncOperationImpl<T> : AsyncOperationBase<T>
		{
			public AsyncOperationImpl(Task<T> task)
			{
				this.TaskCore2 = task;
				EnsureCompletionHook();
			}

			protected override Task<T> TaskCore2 { get; }
		}
		public static IAsyncOperation Create(Task task)
		{
			return new AsyncOperationImpl(task);
		}
		public static IAsyncOperation<T> Create<T>(Task<T> task)
		{
			return new AsyncOperationImpl<T>(task);
		}

		/// <summary>
		/// EditorBrowsable Never hides this method from IntelliSense, but the compiler still finds
		/// extension GetAwaiter methods, so `await op` compiles.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static TaskAwaiter GetAwaiter(this IAsyncOperation op)
		{
			return op.Task.GetAwaiter();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static TaskAwaiter<T> GetAwaiter<T>(this IAsyncOperation<T> op)
		{
			return op.Task.GetAwaiter();
		}
	}
}
