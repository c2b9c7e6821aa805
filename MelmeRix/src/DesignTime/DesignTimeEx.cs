using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using JetBrains.Annotations;
using MelmeRix.Linq;

namespace MelmeRix.DesignTime
{
    /// <summary>
    /// Use this class to interogate if the execution is inside of a designer (e.g. Visual Studio).
    /// If a preferred platform is passed, the provider whose platform name is closest to it is asked;
    /// otherwise the first discovered provider is asked.
    /// </summary>
    public static class DesignTimeEx
    {
	    private static readonly CompositionContainer _Container;
		private static readonly CompositionTarget _Current;

		static DesignTimeEx()
		{
			_Current = new CompositionTarget();
			_Container = new CompositionContainer(new ApplicationCatalog());
			DoCompose();
		}

		private static void DoCompose()
		{
			_Container.ComposeParts(_Current);
		}

	    private class CompositionTarget
	    {
		    [ImportMany, UsedImplicitly]
			internal IEnumerable<Lazy<IDesignTimeInfoProvider, IDesignTimeInfoProviderMetadata>> Providers;
	    }

	    public static bool IsInDesignMode([CanBeNull] String preferredPlatform = null)
		{
			var providers = string.IsNullOrWhiteSpace(preferredPlatform)
				? _Current.Providers
				: _Current.Providers.OrderByStringDistance(x => x.Metadata.Platform, preferredPlatform);

			var provider = providers.FirstOrDefault();
			return provider?.Value.IsInDesignMode ?? false;
		}
    }
}
