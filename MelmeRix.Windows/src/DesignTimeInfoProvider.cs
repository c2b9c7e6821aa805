/*
 * Exports, through MEF, an IDesignTimeInfoProvider tagged with Platform "WPF" whose design-mode
 * flag is read from EnvironmentInfo on every access.
 */
using System.ComponentModel.Composition;
using MelmeRix.DesignTime;

namespace MelmeRix.Windows
{
	/// <summary>Answers <see cref="DesignTimeEx"/> for WPF, through <see cref="EnvironmentInfo"/>.</summary>
	[Export(typeof(IDesignTimeInfoProvider))]
	[ExportMetadata(nameof(IDesignTimeInfoProviderMetadata.Platform), "WPF")]
	public sealed class DesignTimeInfoProvider : IDesignTimeInfoProvider
	{
		public bool IsInDesignMode => EnvironmentInfo.IsInDesignMode;
	}
}
