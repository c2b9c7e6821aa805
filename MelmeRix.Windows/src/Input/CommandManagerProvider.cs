using System;
using System.Windows.Input;
using MelmeRix.ComponentModel;

namespace MelmeRix.Windows.Input
{
	/// <summary>
	/// Found by <see cref="CommandManagerEx"/> (the interface carries the export): forwards WPF's
	/// <see cref="CommandManager.RequerySuggested"/>, which holds its handlers weakly.
	/// </summary>
	public sealed class CommandManagerProvider : ICommandManagerProvider
	{
		public event EventHandler CanExecuteRequerySuggested
		{
			add => CommandManager.RequerySuggested += value;
			remove => CommandManager.RequerySuggested -= value;
		}
	}
}
