using System;
using System.ComponentModel;
using System.Windows;

namespace MelmeRix.Windows
{
	public static class EnvironmentInfo
	{
		private static readonly Lazy<bool> _IsInDesignMode =
			new Lazy<bool>(() => (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue);

		/// <summary>Tells whether the code runs inside a WPF designer rather than in the application.</summary>
		public static bool IsInDesignMode => _IsInDesignMode.Value;
	}
}
