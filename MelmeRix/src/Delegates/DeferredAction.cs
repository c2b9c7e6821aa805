using System;
using MelmeRix.Validation;

namespace MelmeRix.Delegates
{
	/// <summary>
	/// Allows initializing the action now but invoking it later.
	/// </summary>
	/// <seealso cref="System.IDisposable" />
	public class DeferredAction : IDisposable
	{
		private readonly Action _Action;

		public DeferredAction(Action action)
		{
			ArgumentValidation.VerifyNotNull(action, nameof(action));
			_Action = action;
		}


		/// <summary>
		/// Executes the action.
		/// </summary>
		public void Dispose()
		{
			_Action();
		}
	}
}
