using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using MelmeRix.ComponentModel;

namespace MelmeRix.Windows.Input
{
	/// <summary>
	/// Found by <see cref="CommandManagerEx"/> (the interface carries the export): forwards WPF's
	/// <see cref="CommandManager.RequerySuggested"/>, which holds its handlers weakly.
	/// Where WPF is not installed (as under Mono) nothing suggests a requery, and the handlers are not kept.
	/// </summary>
	public sealed class CommandManagerProvider : ICommandManagerProvider
	{
		public event EventHandler CanExecuteRequerySuggested
		{
			add
			{
				try { AddToWpf(value); }
				catch (FileNotFoundException) { }
			}
			remove
			{
				try { RemoveFromWpf(value); }
				catch (FileNotFoundException) { }
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void AddToWpf(EventHandler value) => CommandManager.RequerySuggested += value;

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RemoveFromWpf(EventHandler value) => CommandManager.RequerySuggested -= value;
	}
}
