using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using MelmeRix.Threading;
using MelmeRix.Validation;

namespace MelmeRix.Delegates
{
	/// <summary>
	/// Wrapper for cases where the overload can indicate cancellation and reporting progress.
	/// </summary>
	public class AsyncFuncWrapper
	{
		private readonly Func<Task> _Simple;
		private readonly Func<CancellationToken, Task> _Cancellation;
		private readonly Func<IProgress<double>, Task> _Progress;
		private readonly Func<CancellationToken, IProgress<double>, Task> _Full;

		public AsyncFuncWrapper([NotNull] Func<Task> func)
		{
			ArgumentValidation.VerifyNotNull(func, nameof(func));
			_Simple = func;
		}

		public AsyncFuncWrapper([NotNull] Func<CancellationToken, Task> func)
		{
			ArgumentValidation.VerifyNotNull(func, nameof(func));
			_Cancellation = func;
		}

		public AsyncFuncWrapper([NotNull] Func<IProgress<double>, Task> func)
		{
			ArgumentValidation.VerifyNotNull(func, nameof(func));
			_Progress = func;
		}

		public AsyncFuncWrapper([NotNull] Func<CancellationToken, IProgress<double>, Task> func)
		{
			ArgumentValidation.VerifyNotNull(func, nameof(func));
			_Full = func;
		}

		public bool SupportsCancellation => _Full != null || _Cancellation != null;

		public bool SupportsProgress => _Full != null || _Progress != null;

		/// <summary>
		/// Starts/invokes the underlying delegate.
		/// </summary>
		/// <returns></returns>
		public Task InvokeAsync()
		{
			if (_Full != null)
				return _Full(CancellationToken.None, NullProgress<double>.Default);
			if (_Cancellation != null)
				return _Cancellation(CancellationToken.None);
			if (_Progress != null)
				return _Progress(NullProgress<double>.Default);
			if (_Simple != null)
				return _Simple();
			else
				return TaskEx.Empty;
		}

		/// <summary>
		/// Starts/invokes the underlying delegate.
		/// </summary>
		/// <param name="cancellationToken">Cancellation token (if the underlying delegate supports cancellation).</param>
		/// <returns></returns>
		public Task InvokeAsync(CancellationToken cancellationToken)
		{
			if (_Full != null)
				return _Full(cancellationToken, NullProgress<double>.Default);
			if (_Cancellation != null)
				return _Cancellation(cancellationToken);
			if (_Progress != null)
				return _Progress(NullProgress<double>.Default);
			if (_Simple != null)
				return _Simple();
			else
				return TaskEx.Empty;
		}

		/// <summary>
		/// Starts/invokes the underlying delegate.
		/// </summary>
		/// <param name="progress">Progress reporting (if the underlying delegate supports it).</param>
		/// <returns></returns>
		public Task InvokeAsync(IProgress<double> progress)
		{
			if (_Full != null)
				return _Full(CancellationToken.None, progress);
			if (_Cancellation != null)
				return _Cancellation(CancellationToken.None);
			if (_Progress != null)
				return _Progress(progress);
			if (_Simple != null)
				return _Simple();
			else
				return TaskEx.Empty;
		}

		/// <summary>
		/// Starts/invokes the underlying delegate.
		/// </summary>
		/// <param name="cancellationToken">Cancellation token (if the underlying delegate supports cancellation).</param>
		/// <param name="progress">Progress reporting (if the underlying delegate supports it).</param>
		/// <returns></returns>
		public Task InvokeAsync(CancellationToken cancellationToken, IProgress<double> progress)
		{
			if (_Full != null)
				return _Full(cancellationToken, progress);
			if (_Cancellation != null)
				return _Cancellation(cancellationToken);
			if (_Progress != null)
				return _Progress(progress);
			if (_Simple != null)
				return _Simple();
			else
				return TaskEx.Empty;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public TaskAwaiter GetAwaiter()
		{
			return InvokeAsync().GetAwaiter();
		}
	}

	/// <summary>
	/// This wrapper is for cases where the overload can indicate cancellation and reporting progress.
	/// </summary>
	/// <typeparam name="T">The type of the result of the operation.</typeparam>
	public class AsyncFuncWrapper<T>
	{
		private readonly Func<Task<T>> _Simple;
		private readonly Func<CancellationToken, Task<T>> _Cancellation;
		private readonly Func<IProgress<double>, Task<T>> _Progress;
		private readonly Func<CancellationToken, IProgress<double>, Task<T>> _Full;

		public AsyncFuncWrapper([NotNull] Func<Task<T>> func)
		{
			ArgumentValidation.VerifyNotNull(func, nameof(func));
			_Simple = func;
		}

		public AsyncFuncWrapper([NotNull] Func<CancellationToken, Task<T>> func)
		{
			ArgumentValidation.VerifyNotNull(func, nameof(func));
			_Cancellation = func;
		}

		public AsyncFuncWrapper([NotNull] Func<IProgress<double>, Task<T>> func)
		{
			ArgumentValidation.VerifyNotNull(func, nameof(func));
			_Progress = func;
		}

		public AsyncFuncWrapper([NotNull] Func<CancellationToken, IProgress<double>, Task<T>> func)
		{
			ArgumentValidation.VerifyNotNull(func, nameof(func));
			_Full = func;
		}

		public bool SupportsCancellation => _Full != null || _Cancellation != null;

		public bool SupportsProgress => _Full != null || _Progress != null;

		/// <summary>
		/// Starts the underlying delegate.
		/// </summary>
		/// <returns></returns>
		public Task<T> InvokeAsync()
		{
			if (_Full != null)
				return _Full(CancellationToken.None, NullProgress<double>.Default);
			if (_Cancellation != null)
				return _Cancellation(CancellationToken.None);
			if (_Progress != null)
				return _Progress(NullProgress<double>.Default);
			if (_Simple != null)
				return _Simple();
			else
				return TaskEx<T>.Empty;
		}

		/// <summary>
		/// Starts the underlying delegate.
		/// </summary>
		/// <param name="cancellationToken">Cancellation token (if the underlying delegate supports cancellation).</param>
		/// <returns></returns>
		public Task<T> InvokeAsync(CancellationToken cancellationToken)
		{
			if (_Full != null)
				return _Full(cancellationToken, NullProgress<double>.Default);
			if (_Cancellation != null)
				return _Cancellation(cancellationToken);
			if (_Progress != null)
				return _Progress(NullProgress<double>.Default);
			if (_Simple != null)
				return _Simple();
			else
				return TaskEx<T>.Empty;
		}

		/// <summary>
		/// Starts the underlying delegate.
		/// </summary>
		/// <param name="progress">Progress reporting (if the underlying delegate supports it).</param>
		/// <returns></returns>
		public Task<T> InvokeAsync(IProgress<double> progress)
		{
			if (_Full != null)
				return _Full(CancellationToken.None, progress);
			if (_Cancellation != null)
				return _Cancellation(CancellationToken.None);
			if (_Progress != null)
				return _Progress(progress);
			if (_Simple != null)
				return _Simple();
			else
				return TaskEx<T>.Empty;
		}

		/// <summary>
		/// Starts the underlying delegate.
		/// </summary>
		/// <param name="cancellationToken">Cancellation token (if the underlying delegate supports cancellation).</param>
		/// <param name="progress">Progress reporting (if the underlying delegate supports it).</param>
		/// <returns></returns>
		public Task<T> InvokeAsync(CancellationToken cancellationToken, IProgress<double> progress)
		{
			if (_Full != null)
				return _Full(cancellationToken, progress);
			if (_Cancellation != null)
				return _Cancellation(cancellationToken);
			if (_Progress != null)
				return _Progress(progress);
			if (_Simple != null)
				return _Simple();
			else
				return TaskEx<T>.Empty;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public TaskAwaiter<T> GetAwaiter()
		{
			return InvokeAsync().GetAwaiter();
		}
	}

	/// <summary>
	/// This wrapper support cases where the output report type is different than the input progress type. This allows easy mapping of them.
	///  This is for cases where the overload can indicate cancellation and reporting progress.
	/// </summary>
	/// <typeparam name="TResult">The type of the result of the operation.</typeparam>
	/// <typeparam name="TProgress">The type of the progress.</typeparam>
	public class AsyncFuncWrapper<TResult, TProgress>
	{
		private readonly Func<Task<TResult>> _Simple;
		private readonly Func<CancellationToken, Task<TResult>> _Cancellation;
		private readonly Func<IProgress<TProgress>, Task<TResult>> _Progress;
		private readonly Func<CancellationToken, IProgress<TProgress>, Task<TResult>> _Full;

		public AsyncFuncWrapper([NotNull] Func<Task<TResult>> func)
		{
			ArgumentValidation.VerifyNotNull(func, nameof(func));
			_Simple = func;
		}

		public AsyncFuncWrapper([NotNull] Func<CancellationToken, Task<TResult>> func)
		{
			ArgumentValidation.VerifyNotNull(func, nameof(func));
			_Cancellation = func;
		}

		public AsyncFuncWrapper([NotNull] Func<IProgress<TProgress>, Task<TResult>> func)
		{
			ArgumentValidation.VerifyNotNull(func, nameof(func));
			_Progress = func;
		}

		public AsyncFuncWrapper([NotNull] Func<CancellationToken, IProgress<TProgress>, Task<TResult>> func)
		{
			ArgumentValidation.VerifyNotNull(func, nameof(func));
			_Full = func;
		}

		public bool SupportsCancellation => _Full != null || _Cancellation != null;

		public bool SupportsProgress => _Full != null || _Progress != null;

		/// <summary>
		/// Starts (invokes) the underlying delegate.
		/// </summary>
		/// <returns></returns>
		public Task<TResult> InvokeAsync()
		{
			if (_Full != null)
				return _Full(CancellationToken.None, NullProgress<TProgress>.Default);
			if (_Cancellation != null)
				return _Cancellation(CancellationToken.None);
			if (_Progress != null)
				return _Progress(NullProgress<TProgress>.Default);
			if (_Simple != null)
				return _Simple();
			else
				return TaskEx<TResult>.Empty;
		}

		/// <summary>
		/// Starts (invokes) the underlying delegate.
		/// </summary>
		/// <param name="cancellationToken">Cancellation token (if the underlying delegate supports cancellation).</param>
		/// <returns></returns>
		public Task<TResult> InvokeAsync(CancellationToken cancellationToken)
		{
			if (_Full != null)
				return _Full(cancellationToken, NullProgress<TProgress>.Default);
			if (_Cancellation != null)
				return _Cancellation(cancellationToken);
			if (_Progress != null)
				return _Progress(NullProgress<TProgress>.Default);
			if (_Simple != null)
				return _Simple();
			else
				return TaskEx<TResult>.Empty;
		}

		/// <summary>
		/// Starts (invokes) the underlying delegate.
		/// </summary>
		/// <param name="progress">Progress reporting (if the underlying delegate supports it).</param>
		/// <returns></returns>
		public Task<TResult> InvokeAsync(IProgress<TProgress> progress)
		{
			if (_Full != null)
				return _Full(CancellationToken.None, progress);
			if (_Cancellation != null)
				return _Cancellation(CancellationToken.None);
			if (_Progress != null)
				return _Progress(progress);
			if (_Simple != null)
				return _Simple();
			else
				return TaskEx<TResult>.Empty;
		}

		/// <summary>
		/// Starts (invokes) the underlying delegate.
		/// </summary>
		/// <param name="cancellationToken">Cancellation token (if the underlying delegate supports cancellation).</param>
		/// <param name="progress">Progress reporting (if the underlying delegate supports it).</param>
		/// <returns></returns>
		public Task<TResult> InvokeAsync(CancellationToken cancellationToken, IProgress<TProgress> progress)
		{
			if (_Full != null)
				return _Full(cancellationToken, progress);
			if (_Cancellation != null)
				return _Cancellation(cancellationToken);
			if (_Progress != null)
				return _Progress(progress);
			if (_Simple != null)
				return _Simple();
			else
				return TaskEx<TResult>.Empty;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public TaskAwaiter<TResult> GetAwaiter()
		{
			return InvokeAsync().GetAwaiter();
		}
	}
}
