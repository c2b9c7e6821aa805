/*
 * Base class for view models with one-time initialization. InitializeActualAsync first fills
 * dependencies from ServiceContainer, then awaits the overridable InitializeAsync, and only then
 * marks the instance initialized. Properties flagged through InjectAttribute during metadata
 * inspection are filled only while null, but fields carrying the attribute are assigned whenever
 * the container returns a service. A failure on one member is traced as a warning and does not
 * stop the others. Services exposes one shared lookup object over the same container.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using JetBrains.Annotations;
using MelmeRix.Mvvm.Infrastructure;
using MelmeRix.Mvvm.Services;
using MelmeRix.Threading;

namespace MelmeRix
{
	public abstract class ViewModel : Basis
	{
		private const string DependencyToInjectFlag = "DependencyToInject";

		internal bool IsInitialized { get; private set; }

		internal async Task InitializeActualAsync(IProgress<double> progress)
		{
			// IsInitialized becomes true only after InitializeAsync completes. So a second call
			// made while the first is still awaiting runs injection and InitializeAsync again, and
			// a throwing InitializeAsync leaves the flag false so a later call retries.
			if (IsInitialized)
				return;

			TryInjectDependencies();

			await InitializeAsync(progress);

			IsInitialized = true;
		}

		protected virtual Task InitializeAsync(IProgress<double> progress)
		{
			return TaskEx.Empty;
		}

		protected internal IViewDelegate View { get; internal set; }

		protected internal virtual void OnActivated()
		{
		}

		protected internal virtual void OnDeactivated()
		{
		}

		/// <summary>
		/// One instance serves all view models. It holds no state and asks ServiceContainer again
		/// on every member access.
		/// </summary>
		private static readonly Lazy<WellKnownServices> _Services = new Lazy<WellKnownServices>(() => new WellKnownServices());

		protected IWellKnownServices Services
		{
			get { return _Services.Value; }
		}

		private void TryInjectDependencies()
		{
			// Only properties whose metadata carries the flag set by InjectAttribute.Inspect and
			// that report CanBeSetForcefully are considered. A non-null current value is kept.
			foreach (var pm in Metadata.GetProperties().Where(x => x.Flags[DependencyToInjectFlag] && x.CanBeSetForcefully))
			{
				try
				{
					if (pm.GetValue(this) != null)
						continue;

					var svc = ServiceContainer.Get(pm.Property.PropertyType);
					if (svc != null)
						pm.SetValue(this, svc);
					else
						Trace.TraceWarning("Unable to inject property '" + pm.Property.Name + "' on type '" + Metadata.TargetType.FullName + "'. Cannot find service instance in container.");
				}
				catch (Exception ex)
				{
					Trace.TraceWarning("Unable to inject property '" + pm.Property.Name + "' on type '" + Metadata.TargetType.FullName + "'. Exception occurred: " + ex);
				}
			}

			// Fields are found by checking for the attribute directly, not through metadata flags,
			// and an existing value is overwritten. GetFields with these flags does not return
			// private fields declared in base classes of TargetType.
			foreach (var f in Metadata.TargetType.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Where(x => x.GetCustomAttribute<InjectAttribute>() != null))
			{
				try
				{
					var svc = ServiceContainer.Get(f.FieldType);
					if (svc != null)
						f.SetValue(this, svc);
					else
						Trace.TraceWarning("Unable to inject field '" + f.Name + "' on type '" + Metadata.TargetType.FullName + "'. Cannot find service instance in container.");
				}
				catch (Exception ex)
				{
					Trace.TraceWarning("Unable to inject property '" + f.Name + "' on type '" + Metadata.TargetType.FullName + "'. Exception occurred: " + ex);
				}
			}
		}

		private class WellKnownServices : IWellKnownServices
		{
			T IWellKnownServices.Get<T>()
			{
				return ServiceContainer.Get<T>();
			}

			IDialogService IWellKnownServices.Dialog
			{
				get { return ServiceContainer.Get<IDialogService>(); }
			}

			IFileDialogService IWellKnownServices.FileDialog
			{
				get { return ServiceContainer.Get<IFileDialogService>(); }
			}

			IToastService IWellKnownServices.Toast
			{
				get { return ServiceContainer.Get<IToastService>(); }
			}
		}

		[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
		[MeansImplicitUse]
		protected sealed class InjectAttribute : PropertyInspectorAttribute
		{
			/// <summary>
			/// Inspect only records a flag on property metadata. Field injection does not depend on
			/// it, since the field loop checks for the attribute itself.
			/// </summary>
			public override void Inspect(Meta.PropertyMetadata metadata)
			{
				metadata.Flags[DependencyToInjectFlag] = true;
			}
		}
	}
}
