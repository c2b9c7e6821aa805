using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;

namespace MelmeRix.Windows
{
	public static class EnvironmentInfo
	{
		private static readonly Lazy<bool> _IsInDesignMode = new Lazy<bool>(ReadIsInDesignMode);

		/// <summary>Tells whether the code runs inside a WPF designer rather than in the application.</summary>
		public static bool IsInDesignMode => _IsInDesignMode.Value;

		private static bool ReadIsInDesignMode()
		{
			try
			{
				return ReadIsInDesignModeFromWpf();
			}
			catch (FileNotFoundException)
			{
				// WPF is not installed (as under Mono), so no WPF designer hosts the code.
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool ReadIsInDesignModeFromWpf() =>
			(bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
	}
}
