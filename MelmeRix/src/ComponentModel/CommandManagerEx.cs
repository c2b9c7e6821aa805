/*
 * Forwards subscriptions to one static requery event onto every ICommandManagerProvider found
 * through MEF composition. The static constructor runs before any member is used. It loads exports
 * from MelmeRix.Windows.dll and fills CompositionTarget.Providers once. The event's add and remove
 * accessors then loop over that fixed set, so with no exporting providers a subscription has no
 * effect.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;

using JetBrains.Annotations;

namespace MelmeRix.ComponentModel
{
	public static class CommandManagerEx
	{
		private static readonly CompositionContainer _Container;
		private static readonly CompositionTarget _Current;

		static CommandManagerEx()
		{
			// The DLL path is built from this assembly's own location, so the file must sit in the
			// same directory. An exception thrown here makes every later use of the class throw
			// TypeInitializationException.
			_Container = new CompositionContainer(new AssemblyCatalog(Path.Combine(Path.GetDirectoryName(typeof(CommandManagerEx).Assembly.Location), "MelmeRix.Windows.dll")));
			_Current = new CompositionTarget();
			DoCompose();
		}

		private static void DoCompose()
		{
			_Container.ComposeParts(_Current);
		}

		public static event EventHandler CanExecuteRequerySuggested
		{
			add => AddCanExecuteRequerySuggestedHandler(value);
			remove => RemoveCanExecuteRequerySuggestedHandler(value);
		}

		private static void AddCanExecuteRequerySuggestedHandler(EventHandler value)
		{
			foreach (ICommandManagerProvider provider in _Current.Providers)
				provider.CanExecuteRequerySuggested += value;
		}

		private static void RemoveCanExecuteRequerySuggestedHandler(EventHandler value)
		{
			foreach (ICommandManagerProvider provider in _Current.Providers)
				provider.CanExecuteRequerySuggested -= value;
		}

		private class CompositionTarget
		{
			[UsedImplicitly, ImportMany]
			internal System.Collections.Generic.IEnumerable<ICommandManagerProvider> Providers;
		}
	}
}
