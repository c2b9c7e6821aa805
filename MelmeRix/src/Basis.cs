/*
 * Base class that drives change notification, validation, command exposure and cleanup for derived
 * observable types, using reflection metadata built once per concrete type by Meta.For and cached
 * for the life of the process. Meta scans properties for dependency paths, taken from DependsOn
 * attributes and from IL parsing of getters, and also finds validator methods, command methods and
 * AutoDispose members. A write through Set stores the value, raises PropertyChanged for that
 * property and, recursively, for every property that lists it as a simple dependency path, then
 * runs the validators bound to it. Those validators report back through IDataValidationHost, which
 * fills a per-property result list and raises ErrorsChanged. Commands and validation states are
 * created per instance on first access, and subscribing to PropertyChanged is what first attaches
 * observers for complex (dotted or [*]) dependency paths.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using JetBrains.Annotations;
using MelmeRix.Collections;
using MelmeRix.Collections.Specialized;
using MelmeRix.ComponentModel;
using MelmeRix.Linq;
using MelmeRix.Reflection;
using MelmeRix.Reflection.IL;
using MelmeRix.Validation;

namespace MelmeRix
{
	/// <summary>
	/// Provides infrastructure for change notification and delivery and automatic management of dependency property paths for observable types.
	/// </summary>
	[DataContract(IsReference=true, Namespace = "http://data.melmerix.example")]
	public abstract class Basis : INotifyPropertyChanged, IPropertyPathChangeListener, IDataValidationHost, IDataErrorInfo, INotifyDataErrorInfo, IDisposable
	{
		/// <summary>
		/// True once DisposeInternal has run to its finally block, even when the derived Dispose
		/// hook or a member's Dispose threw.
		/// </summary>
		[IgnoreDataMember]
		protected bool IsDisposed
		{
			get
			{
				return _IsDisposed;
			}
		}

		/// <summary>
		/// Allows asserting that the current instance is not disposed and throw an exception if it is.
		/// </summary>
		/// <exception cref="System.ObjectDisposedException">The current instance is disposed.</exception>
		protected void VerifyNotDisposed()
		{
			if (_IsDisposed)
			{
				throw new ObjectDisposedException(null);
			}
		}

		/// <summary>
		/// Runs only when IDisposable.Dispose was never called, because that call suppresses
		/// finalization. Passing false lets a derived Dispose(bool) know it is running on the
		/// finalizer thread.
		/// </summary>
		~Basis()
		{
			Trace.TraceWarning("Undisposed Basis reached finalization, type '" + this.GetType().FullName + "'.");

			DisposeInternal(false);
		}

		/// <summary>
		/// Implemented explicitly, so callers reach it only through an IDisposable reference or a
		/// using block. Finalization is suppressed only after cleanup has returned.
		/// </summary>
		void IDisposable.Dispose()
		{
			DisposeInternal(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Hook for derived cleanup. Any exception it throws is swallowed by DisposeInternal, so
		/// path observers and AutoDispose members are still disposed.
		/// </summary>
		protected virtual void Dispose(bool isDisposing) { }

		/// <summary>
		/// Cleanup runs in a fixed order: the derived hook, then path observers, then AutoDispose
		/// members. Each step is wrapped in its own try block so one failure does not skip the
		/// rest, and the finally block marks the instance disposed whatever happened.
		/// </summary>
		private void DisposeInternal(bool isDisposing)
		{
			if (_IsDisposed) return;

			try
			{
				Dispose(isDisposing);
			}
			catch { }

			try
			{
				if (_PropertyPathObserverInstances != null)
				{
					foreach (var observer in _PropertyPathObserverInstances)
					{
						try
						{
							observer.Dispose();
						}
						catch { }
					}
				}

				// Yields the current values of this type's [AutoDispose] properties and fields
				// that implement IDisposable. Values that are null or fail to read are filtered
				// out inside GetInstanceDisposables.
				foreach (var prop in Metadata.GetInstanceDisposables(this))
				{
					try
					{
						prop.Dispose();
					}
					catch { }
				}
			}
			finally
			{
				_IsDisposed = true;
			}
		}
		[NonSerialized]
		private bool _IsDisposed;

		#region INotifyPropertyChanged (and PropertyPath observation code)
		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		/// <remarks>
		/// You should almost never raise this event directly. Instead, call the <see cref="OnPropertyChanged"/> method.
		/// </remarks>
		public event PropertyChangedEventHandler PropertyChanged
		{
			// The first subscriber is what triggers creation of the complex-path observers. An
			// instance that nobody listens to never attaches any.
			add
			{
				EnsurePropertyPathObserversAreActive();

				ActualPropertyChanged += value;
			}
			remove
			{
				ActualPropertyChanged -= value;
			}
		}

		/// <summary>
		/// Raises the PropertyChanged event on subscribing object if advised to do so by the metadata of this object or its derivatives.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
		{
			// Routes through the same path as Set, so dependants are notified and non-public
			// properties raise nothing externally. Unlike Set, it runs no validation.
			RaisePropertyChangedFor(propertyName);
		}

		/// <summary>
		/// The field: target puts NonSerialized on the compiler-generated delegate field, so
		/// formatters that honour the attribute do not try to serialize subscribers.
		/// </summary>
		[field: NonSerialized]
		private event PropertyChangedEventHandler ActualPropertyChanged;

		/// <summary>
		/// Shared by every Basis type and instance. It holds one args object per distinct property
		/// name, which is reused for every raise.
		/// </summary>
		private static readonly ConcurrentDictionary<string, PropertyChangedEventArgs> _CachedPropertyChangedEventArgs = new ConcurrentDictionary<string, PropertyChangedEventArgs>();

		/// <summary>
		/// The event is raised only when the metadata lists the property as publicly readable, but
		/// recursion into dependants happens either way. Example: if FullName's getter reads
		/// FirstName, setting FirstName raises FirstName and then FullName. A private property read
		/// by a public one still causes the public one to be raised.
		/// </summary>
		private void RaisePropertyChangedFor(string propertyName)
		{
			if (Metadata.GetRaisesExternalChangeNotifications(propertyName))
			{
				RaisePropertyChangedActual(propertyName);
			}

			foreach(var affected in Metadata.GetPropertyAffectsSimple(propertyName))
			{
				RaisePropertyChangedFor(affected);
			}
		}

		private void RaisePropertyChangedActual(string propertyName)
		{
			ActualPropertyChanged?.Invoke(this, GetOrCreatePropertyChangedEventArgs(propertyName));
		}

		private void EnsurePropertyPathObserversAreActive()
		{
			// Fast exit when observers already exist or when no property of this type has a
			// complex dependency path.
			if (_PropertyPathObserverInstances != null || !Metadata.RequiresPropertyPathObservers) return;

			// Creates the lock object only when none exists. CompareExchange ensures racing
			// threads all end up locking the same object.
			Interlocked.CompareExchange(ref _PropertyPathObserverInstancesLocker, new object(), null);

			lock (_PropertyPathObserverInstancesLocker)
			{
				if (_PropertyPathObserverInstances == null)
				{
					// An empty array is published before observers are generated. Monitor locks
					// are re-entrant, so if attaching an observer subscribes to this instance's
					// PropertyChanged on the same thread, that nested call sees a non-null value
					// at the first check and returns instead of generating observers again.
					_PropertyPathObserverInstances = new IDisposable[0];
					// The generated sequence is lazy. ToArray makes each property's observers
					// attach to this instance exactly once, before the array is published.
					Volatile.Write(ref _PropertyPathObserverInstances, Metadata.GetProperties().SelectMany(x => x.GeneratePropertyPathObservers(this)).ToArray());
				}

				// Once the array is set, later callers return at the null check and never reach
				// the lock, so the lock object is dropped.
				_PropertyPathObserverInstancesLocker = null;
			}
		}

		private static PropertyChangedEventArgs GetOrCreatePropertyChangedEventArgs(string propertyName)
		{
			// Returns the cached args for a name, creating and caching them on first use.
			return _CachedPropertyChangedEventArgs.GetOrAdd(propertyName, x => new System.ComponentModel.PropertyChangedEventArgs(x));
		}

		/// <summary>
		/// Sets a property with systematic check for rule complience and validation, and raising property change notification.
		/// </summary>
		/// <typeparam name="T">Type of the property.</typeparam>
		/// <param name="setter">A method that invokes the appropriate setter of a property.</param>
		/// <param name="value">The new value of the property.</param>
		/// <param name="propertyName">Name of the property.</param>
		[NotifyPropertyChangedInvocator("propertyName")]
		protected void Set<T>(Action<T> setter, T value, [CallerMemberName]string propertyName = "")
		{
			setter(value);
			RaisePropertyChangedFor(propertyName);
			ValidateProperty(value, propertyName);
		}

		/// <summary>
		/// GeneratePropertyPathObservers builds each observer with the dependent property's name
		/// and attaches it with this instance as the listener. When the observed path changes, that
		/// name comes back here as the tag and is raised like a direct change. Tags that are not
		/// strings are ignored.
		/// </summary>
		void IPropertyPathChangeListener.Changed(object tag)
		{
			var propertyName = tag as string;
			if (propertyName != null)
			{
				RaisePropertyChangedFor(propertyName);
			}
		}

		/// <summary>
		/// Sets a property with systematic check for rule complience and validation, and raising property change notification
		/// if the <paramref name="value"/> differs from current.
		/// </summary>
		/// <typeparam name="T">Type of the property.</typeparam>
		/// <param name="field">A reference to the backing field of the property.</param>
		/// <param name="value">The new value of the property.</param>
		/// <param name="propertyName">Name of the property.</param>
		/// <returns><see langword="true"/> if the set succeeded and value is different from prior; <see langword="false"/> otherwise.
		/// Note that if the set succeeds and the property value is the same no operation will be performed.</returns>
		[NotifyPropertyChangedInvocator("propertyName")]
		protected bool Set<T>(ref T field, T value, [CallerMemberName]string propertyName = "")
		{
			// BeforeSet sees every attempted write, including ones that would change nothing.
			// Example: the field holds 5 and value is 5, so BeforeSet is called, the equality
			// check then fails, and false is returned with no notification or validation.
			if(!BeforeSet(field, value, propertyName))
			{
				return false;
			}

			if (!EqualityComparer<T>.Default.Equals(field, value))
			{
				// The field is stored before notifying, so handlers that read the property see the
				// new value. Validation then receives the same value explicitly.
				field = value;
				RaisePropertyChangedFor(propertyName);
				ValidateProperty(value, propertyName);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Override to veto a write: returning false leaves the field unchanged and makes Set
		/// return false.
		/// </summary>
		protected virtual bool BeforeSet<T>(T currentValue, T newValue,  string propertyName)
		{
			return true;
		}

		/// <summary>
		/// Returns null while a serializer is writing this object, so a getter wrapped in it writes
		/// an empty member. Outside serialization, the value passes through unchanged.
		/// </summary>
		protected T NoSerialize<T>(T value) where T : class => IsSerializing ? default(T) : value;
		#endregion

		#region IDataValidationHost
		/// <summary>
		/// Gets the validation state of this instance.
		/// </summary>
		[NotNull]
		[IgnoreDataMember]
		public IValidationStateManager ValidationState
		{
			// Created on first access with the same double-checked pattern as the other lazy
			// members. After deserialization the field starts null, because the DataContract
			// serializer does not run constructors.
			get
			{
				if (_ValidationStateManager == null)
				{
					Interlocked.CompareExchange(ref _ValidationStateManagerLocker, new object(), null);

					lock (_ValidationStateManagerLocker)
					{
						if (_ValidationStateManager == null)
						{
							Volatile.Write(ref _ValidationStateManager, new BasisValidationStateManager(this));
						}

						_ValidationStateManagerLocker = null;
					}
				}

				return _ValidationStateManager;
			}
		}

		/// <summary>
		/// Hands out one state object per name, created on first request. TryGet never creates one,
		/// so error changes only notify states that some caller has already asked for.
		/// </summary>
		private class BasisValidationStateManager : IValidationStateManager
		{
			private readonly Basis _Owner;
			private readonly ConcurrentDictionary<string, IValidationState> _Delegates = new ConcurrentDictionary<string, IValidationState>();

			public BasisValidationStateManager(Basis owner)
			{
				_Owner = owner;
			}

			/// <summary>
			/// GetOrAdd may run the factory more than once under a race, but only one state per
			/// name is ever stored and returned.
			/// </summary>
			public IValidationState this[string name] => this._Delegates.GetOrAdd(name, n => new BasisValidationState(this._Owner, n));

			internal BasisValidationState TryGet(string name)
			{
				return this._Delegates.GetValueOrDefault(name) as BasisValidationState;
			}
		}

		/// <summary>
		/// Stores no flags of its own. HasErrors and HasWarnings are recomputed from the owner's
		/// result lists each time they are read, and FireValidationChange tells listeners to
		/// re-read both.
		/// </summary>
		private sealed class BasisValidationState : IValidationState
		{
			private static readonly PropertyChangedEventArgs __HasErrorsPropertyChangedArgs = new System.ComponentModel.PropertyChangedEventArgs("HasErrors");
			private static readonly PropertyChangedEventArgs __HasWarningsPropertyChangedArgs = new System.ComponentModel.PropertyChangedEventArgs("HasWarnings");
			private readonly Basis _Owner;
			private readonly string _Name;

			public BasisValidationState(Basis owner, string name)
			{
				this._Owner = owner;
				this._Name = name;
			}

			public bool HasErrors => this._Owner.HasErrors(this._Name);

			public bool HasWarnings => this._Owner.HasWarnings(this._Name);

			internal void FireValidationChange()
			{
				this.PropertyChanged.Raise(this, __HasErrorsPropertyChangedArgs);
				this.PropertyChanged.Raise(this, __HasWarningsPropertyChangedArgs);
			}

			private static readonly PropertyChangedEventArgs __IsValidatingPropertyChangedArgs = new System.ComponentModel.PropertyChangedEventArgs("IsValidating");
			private bool _IsValidating;
			/// <summary>
			/// Set by ValidatorMetadata around each validator call. Every set raises
			/// PropertyChanged, even when the value is unchanged.
			/// </summary>
			public bool IsValidating
			{
				get
				{
					return this._IsValidating;
				}
				internal set
				{
					this._IsValidating = value;

					this.PropertyChanged.Raise(this, __IsValidatingPropertyChangedArgs);
				}
			}

			public event PropertyChangedEventHandler PropertyChanged;
		}

		/// <summary>
		/// Returns a disposable object that suspends notification for error changes when disposed.
		/// This can allow sequential mutation of validation outcomes for a property before notifications are raised.
		/// </summary>
		/// <returns>A disposable object to be disposed when deferral is no longer necessary.</returns>
		protected IDisposable SuspendErrorChangeNotifications()
		{
			// While a deferral is active, further calls return the same object. Whichever Dispose
			// runs first clears the field and raises the collected notifications.
			var toReturn = this._ErrorChangeNotificationDeferral;

			if (toReturn == null)
			{
				toReturn = this._ErrorChangeNotificationDeferral = new ErrorChangeNotificationDeferral(this);
			}

			return toReturn;
		}

		/// <summary>
		/// Volatile, so AddValidationOnProperty and ClearErrors on other threads see whether a
		/// deferral is active.
		/// </summary>
		[NonSerialized]
		private volatile ErrorChangeNotificationDeferral _ErrorChangeNotificationDeferral;

		private class ErrorChangeNotificationDeferral : IDisposable
		{
			private readonly Basis _Owner;
			/// <summary>
			/// A set, so a property that is cleared and then given new results within one deferral
			/// raises ErrorsChanged once at the end.
			/// </summary>
			private readonly HashSet<string> _Properties = new System.Collections.Generic.HashSet<string>();

			public ErrorChangeNotificationDeferral(Basis owner)
			{
				this._Owner = owner;
			}

			public void Add(string propertyName)
			{
				this._Properties.Add(propertyName);
			}

			#region Implementation of IDisposable
			public void Dispose()
			{
				// Cleared before raising, so error changes made by handlers are notified
				// immediately instead of being added to a set that has already been flushed.
				this._Owner._ErrorChangeNotificationDeferral = null;

				foreach (var prop in this._Properties)
				{
					this._Owner.OnInternalDataErrorsChanged(prop);
				}
			}
			#endregion
		}

		/// <summary>
		/// Each DataValidationScope receives this host at construction, and validator results
		/// arrive here. Results are appended, not replaced: old results are removed earlier by
		/// ClearErrors. A null or empty sequence adds nothing and raises nothing.
		/// </summary>
		void IDataValidationHost.AddValidationOnProperty(string propertyName, IEnumerable<DataValidationResult> results)
		{
			// With a null sequence, the null-conditional yields a null bool?, and
			// GetValueOrDefault turns that into false.
			if ((results?.Any()).GetValueOrDefault())
			{
				GetErrorsContainerList(propertyName).AddRange(results);
				if (_ErrorChangeNotificationDeferral != null)
				{
					_ErrorChangeNotificationDeferral.Add(propertyName);
				}
				else
				{
					this.OnInternalDataErrorsChanged(propertyName);
				}
			}
		}

		bool IDataValidationHost.HasErrorsOn(string propertyName)
		{
			return this.HasErrors(propertyName);
		}

		/// <summary>
		/// A property never validated, or an instance with no results at all, yields an empty array
		/// and so false.
		/// </summary>
		protected bool HasErrors(string propertyName)
		{
			return (from x in this._PropertyErrors?.GetValueOrDefault(propertyName) ?? new DataValidationResult[0]
						where x.IsError
						select x).Any();
		}

		bool IDataValidationHost.HasWarningsOn(string propertyName)
		{
			return this.HasWarnings(propertyName);
		}

		protected bool HasWarnings(string propertyName)
		{
			return (from x in this._PropertyErrors?.GetValueOrDefault(propertyName) ?? new DataValidationResult[0]
						where x.IsWarning
						select x).Any();
		}

		/// <summary>
		/// Gets a value indicating whether all validation delegates mapped to this instance have succeeded.
		/// </summary>
		[IgnoreDataMember]
		public bool IsValid
		{
			// Only results flagged IsError count, so warnings alone leave the instance valid. An
			// instance never validated is valid.
			get
			{
				if (this._PropertyErrors != null)
				{
					return !this._PropertyErrors.Values.Any(x => x.Any(z => z.IsError));
				}

				return true;
			}
		}

		/// <summary>
		/// The dictionary is created on first use behind a transient lock. Each property gets its
		/// own list, created on its first result.
		/// </summary>
		private ICollection<DataValidationResult> GetErrorsContainerList(string propertyName)
		{
			if (this._PropertyErrors == null)
			{
				Interlocked.CompareExchange(ref this._PropertyErrorsLocker, new object(), null);

				lock (this._PropertyErrorsLocker)
				{
					if (this._PropertyErrors == null)
					{
						Volatile.Write(ref this._PropertyErrors, new ConcurrentDictionary<string, ICollection<DataValidationResult>>());
					}

					this._PropertyErrorsLocker = null;
				}
			}

			return this._PropertyErrors.GetOrAdd(propertyName, n => new LinkedList<DataValidationResult>());
		}

		/// <summary>
		/// Gets an <see cref="IEnumerable{T}" />, with <see cref="DataValidationResult"/> transactions obtained from
		/// the most recent mapped validation delegate for this property.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <returns>An <see cref="IEnumerable{T}" />, with <see cref="DataValidationResult"/> transactions obtained from
		/// the most recent mapped validation delegate for this property.
		/// The result set is pre-materialized at the time of invockation of this method.</returns>
		public IEnumerable<DataValidationResult> GetErrors(string propertyName)
		{
			// An unknown property, or an instance with no results, gives an empty sequence.
			// Otherwise the results are copied into an array, so later validation runs do not
			// change what the caller holds.
			if (this._PropertyErrors == null || !this._PropertyErrors.TryGetValue(propertyName, out ICollection<DataValidationResult> results))
			{
				return Enumerable.Empty<DataValidationResult>();
			}

			return new ReadOnlyICollection<DataValidationResult>(results.ToArray());
		}

		/// <summary>
		/// Erases all existing error data from a given property.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		protected void ClearErrors(string propertyName)
		{
			// A notification is queued or raised whenever a list existed for the property, even if
			// that list was already empty.
			if (ClearErrorsInternal(propertyName))
			{
				if (this._ErrorChangeNotificationDeferral != null)
				{
					this._ErrorChangeNotificationDeferral.Add(propertyName);
				}
				else
				{
					this.OnInternalDataErrorsChanged(propertyName);
				}
			}
		}

		/// <summary>
		/// Returns true whenever an entry exists for the name, whether or not anything was removed.
		/// </summary>
		private bool ClearErrorsInternal(string propertyName)
		{
			if (this._PropertyErrors == null) return false;

			if (!this._PropertyErrors.TryGetValue(propertyName, out var errors)) return false;

			errors.Clear();
			return true;
		}

		/// <summary>
		/// Builds a scope holding the new value for the property being set, and scopes holding
		/// current values for every other property its validators also take. It then clears errors
		/// on all of them and runs the validators, inside one deferral so each property raises
		/// ErrorsChanged once. Example: a validator taking start and end, bound to Start and End;
		/// setting Start to 3 gives a Start scope holding 3 and an End scope holding the current
		/// End value.
		/// </summary>
		private void ValidateProperty(object newValue, string propertyName)
		{
			var propMeta = Metadata.GetProperty(propertyName);
			if (propMeta == null) return; //sanity, we don't break publicly visible APIs

			if (!propMeta.Validators.Any()) return; //nothing to validate there

			// Keys compare by reference, since PropertyMetadata does not override Equals. Each
			// property has exactly one metadata object per type.
			var scopes = new Dictionary<Meta.PropertyMetadata, IDataValidationScope>();
			scopes.Add(propMeta, GenerateDataValidationScope(propMeta, newValue));

			// The property being set is excluded, so its new-value scope is not replaced by one
			// read back from the getter.
			var validatorsOfOtherProps = propMeta.Validators.SelectMany(x => x.ForProperties).Distinct().Except(new[] { propMeta });

			foreach (var item in validatorsOfOtherProps)
			{
				scopes[item] = GenerateDataValidationScope(item);
			}

			using (SuspendErrorChangeNotifications())
			{
				foreach (var prop in scopes.Keys)
				{
					ClearErrors(prop.Name);
				}

				foreach(var validator in propMeta.Validators)
				{
					validator.InvokeWithScopes(this, scopes);
				}
			}
		}

		/// <summary>
		/// Invokes all validators for a given property and repopulates its validation data into this instance.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		/// <returns><see langword="true"/> if the validation for that property did not produce any errors; <see langword="false"/> otherwise.</returns>
		/// <remarks>
		/// Note that an asynchronous validator will not produce any results immediately and will produce a positive result.
		/// </remarks>
		protected bool ValidateProperty(string propertyName)
		{
			// An unknown name returns true. Unlike the private overload, no deferral is opened, so
			// each ClearErrors raises its notification at once.
			return ValidateProperty(Metadata.GetProperty(propertyName));
		}

		private bool ValidateProperty(Meta.PropertyMetadata prop)
		{
			if (prop == null) return true; //sanity, we don't break publicly visible APIs

			if (!prop.Validators.Any()) return true; //nothing to validate there

			// Every property named by any of these validators gets a scope holding its current
			// getter value. The validated property is among them, because a validator is added to
			// a property only together with that property's entry in ForProperties.
			var scopes = prop.Validators.SelectMany(x => x.ForProperties).Distinct().ToDictionary(x => x, GenerateDataValidationScope);

			foreach (var item in scopes.Keys)
			{
				ClearErrors(item.Name);
			}

			foreach (var validator in prop.Validators)
			{
				validator.InvokeWithScopes(this, scopes);
			}

			// True only if no scope recorded an error during this call. Results from asynchronous
			// validators that are still running are not counted.
			return scopes.Values.All(x => !x.HasErrors);
		}

		private IDataValidationScope GenerateDataValidationScope(Type propertyType, string propertyName, object value)
		{
			// Closes DataValidationScope<T> over the property's declared type, finds its
			// (IDataValidationHost, T, string) constructor, and invokes it with this host, the
			// value and the name.
			return (IDataValidationScope)typeof(DataValidationScope<>).MakeGenericType(propertyType).GetConstructor(new[] { typeof(IDataValidationHost), propertyType, typeof(string) }).Invoke(new[] { this, value, propertyName });
		}

		private IDataValidationScope GenerateDataValidationScope(Meta.PropertyMetadata prop, object value)
		{
			return GenerateDataValidationScope(prop.Property.PropertyType, prop.Name, value);
		}

		private IDataValidationScope GenerateDataValidationScope(Meta.PropertyMetadata prop)
		{
			return GenerateDataValidationScope(prop.Property.PropertyType, prop.Name, prop.GetValue(this));
		}

		/// <summary>
		/// Invokes all validators across all properties of the current object and repopulates its validation data into this instance.
		/// </summary>
		/// <returns><see langword="true"/> if the validation for this object did not produce any errors; <see langword="false" /> otherwise.</returns>
		/// <remarks>
		/// Note that an asynchronous validator will not produce any results immediately and will produce a positive result.
		/// </remarks>
		protected bool ValidateAll()
		{
			// Builds a scope for every property of the type, reading every getter, including
			// non-public ones. All errors are cleared before any validator runs.
			var dict = Metadata.GetProperties().ToDictionary(x => x, GenerateDataValidationScope);

			foreach (var item in dict.Keys)
			{
				ClearErrors(item.Name);
			}

			// Distinct makes a validator bound to several properties run once per call, although
			// InvokeWithScopes may still split it into one invocation per property.
			foreach (var validator in Metadata.GetProperties().SelectMany(x => x.Validators).Distinct())
			{
				validator.InvokeWithScopes(this, dict);
			}

			return dict.Values.All(x => !x.HasErrors);
		}
		#endregion

		#region IDataErrorInfo & INotifyDataErrorInfo Members
		/// <summary>
		/// Joins the string forms of the property's results with newlines. A property with no
		/// results gives an empty string.
		/// </summary>
		string IDataErrorInfo.this[string propertyName] => String.Join(Environment.NewLine, this.GetErrors(propertyName).EmptyIfNull());

		/// <summary>
		/// No object-level message is ever produced; errors are reported only per property.
		/// </summary>
		string IDataErrorInfo.Error => null;

		/// <summary>
		/// Defined as the negation of IsValid, so warnings alone leave it false.
		/// </summary>
		bool INotifyDataErrorInfo.HasErrors => !this.IsValid;

		/// <summary>
		/// Occurs when the validation frontier has changed for a specified property or for the entire object graph.
		/// </summary>
		event EventHandler<DataErrorsChangedEventArgs> INotifyDataErrorInfo.ErrorsChanged
		{
			add
			{
				// Subscriptions go to a private event, which is raised only by
				// OnInternalDataErrorsChanged.
				this.InternalDataErrorsChanged += value;
			}
			remove
			{
				this.InternalDataErrorsChanged -= value;
			}
		}

		IEnumerable INotifyDataErrorInfo.GetErrors(string propertyName)
		{
			return this.GetErrors(propertyName);
		}

		private static readonly ConcurrentDictionary<string, DataErrorsChangedEventArgs> _CachedDataErrorsChangedEventArgs = new ConcurrentDictionary<string, DataErrorsChangedEventArgs>();

		[field: NonSerialized]
		private event EventHandler<DataErrorsChangedEventArgs> InternalDataErrorsChanged;

		/// <summary>
		/// The external ErrorsChanged event is raised only for publicly readable properties. Any
		/// validation state already handed out for the name is refreshed in every case.
		/// </summary>
		private void OnInternalDataErrorsChanged(string propertyName)
		{
			if (Metadata.GetRaisesExternalChangeNotifications(propertyName))
			{
				InternalDataErrorsChanged?.Invoke(this, GetOrCreateDataErrorsChangedEventArgs(propertyName));
			}

			_ValidationStateManager?.TryGet(propertyName)?.FireValidationChange();
		}

		private static DataErrorsChangedEventArgs GetOrCreateDataErrorsChangedEventArgs(string propertyName)
		{
			return _CachedDataErrorsChangedEventArgs.GetOrAdd(propertyName, x => new DataErrorsChangedEventArgs(x));
		}

		/// <summary>
		/// Stays null until the first validation result is added. Readers treat null as "no
		/// results".
		/// </summary>
		[NonSerialized]
		private ConcurrentDictionary<string, ICollection<DataValidationResult>> _PropertyErrors;

		/// <summary>
		/// Null means observers have not yet been generated for this instance.
		/// </summary>
		[NonSerialized]
		private IList<IDisposable> _PropertyPathObserverInstances;

		/// <summary>
		/// Exists only while an instance's observers are being created; it is dropped once they are
		/// published. The two locker fields below follow the same pattern.
		/// </summary>
		[NonSerialized]
		private object _PropertyPathObserverInstancesLocker;

		[NonSerialized]
		private BasisValidationStateManager _ValidationStateManager;

		[NonSerialized]
		private object _ValidationStateManagerLocker;

		[NonSerialized]
		private object _PropertyErrorsLocker;

		[NonSerialized]
		private BasisCommandManager _CommandManager;

		[NonSerialized]
		private object _CommandManagerLocker;
		#endregion

		#region Deserialization and Serialization Callbacks/Hooks
		/// <summary>
		/// True between the serializer's OnDeserializing and OnDeserialized callbacks. Derived code
		/// can check it to skip side effects while members are being restored.
		/// </summary>
		[IgnoreDataMember]
		protected bool IsDeserializing { get; private set; }

		/// <summary>
		/// The serializer calls these private hooks. Each sets the flag before invoking the
		/// protected virtual, so overrides already see the new state.
		/// </summary>
		[OnDeserializing]
		private void OnDeserializingHook(StreamingContext ctx)
		{
			this.IsDeserializing = true;
			this.OnDeserializing(ctx);
		}

		protected virtual void OnDeserializing(StreamingContext context) { }

		[OnDeserialized]
		private void OnDeserializedHook(StreamingContext ctx)
		{
			IsDeserializing = false;
			this.OnDeserialized(ctx);
		}

		protected virtual void OnDeserialized(StreamingContext context) { }

		[IgnoreDataMember]
		protected bool IsSerializing { get; private set; }

		[OnSerializing]
		private void OnSerializingHook(StreamingContext ctx)
		{
			this.IsSerializing = true;
			this.OnSerializing(ctx);
		}

		protected virtual void OnSerializing(StreamingContext context) { }

		[OnSerialized]
		private void OnSerializedHook(StreamingContext ctx)
		{
			this.IsSerializing = false;
			this.OnSerialized(ctx);
		}

		protected virtual void OnSerialized(StreamingContext context) { }
		#endregion

		[NotNull]
		[IgnoreDataMember]
		public ICommandManager Commands
		{
			// Lazily creates the manager with the same double-checked pattern used for
			// ValidationState.
			get
			{
				if (_CommandManager == null)
				{
					Interlocked.CompareExchange(ref _CommandManagerLocker, new object(), null);

					lock (_CommandManagerLocker)
					{
						if (_CommandManager == null)
						{
							Volatile.Write(ref _CommandManager, new BasisCommandManager(this));
						}

						_CommandManagerLocker = null;
					}
				}

				return _CommandManager;
			}
		}

		/// <summary>
		/// Builds and caches metadata ahead of first use, so the reflection and IL parsing do not
		/// happen on the first notification or property set.
		/// </summary>
		public static void Warmup(params Type[] types) => Warmup((IEnumerable<Type>)types);

		public static void Warmup(IEnumerable<Type> types)
		{
			ArgumentValidation.VerifyNotNull(types, nameof(types));

			// Types not derived from Basis are skipped silently here, where Meta.For would throw
			// for them.
			foreach(var type in types.Where(x => typeof(Basis).IsAssignableFrom(x)))
			{
				Meta.For(type);
			}
		}

		/// <summary>
		/// Looked up from the static cache by runtime type on every access, so each derived type
		/// gets its own metadata.
		/// </summary>
		protected Meta Metadata => Meta.For(this.GetType());

		public interface ICommandManager
		{
			ICommandEx this[string name] { get; }

			bool AreAnyCommandsExecuting { get; }
		}

		public interface IValidationState : INotifyPropertyChanged
		{
			bool HasErrors { get; }

			bool HasWarnings { get; }

			bool IsValidating { get; }
		}

		public interface IValidationStateManager
		{
			IValidationState this[string name] { get; }
		}

		/// <summary>
		/// When the type declares no commands, _Commands stays null, the indexer returns null, and
		/// AreAnyCommandsExecuting is false.
		/// </summary>
		private class BasisCommandManager : ICommandManager, INotifyPropertyChanged
		{
			private readonly Basis _Instance;
			private readonly Dictionary<Meta.CommandMetadata, ICommandEx> _Commands;

			public BasisCommandManager(Basis instance)
			{
				this._Instance = instance;
				if (this._Instance.Metadata.HasCommands)
				{

					this._Commands = new Dictionary<Meta.CommandMetadata, ICommandEx>(this._Instance.Metadata.CommandCount);
				}
			}

			public ICommandEx this[string name]
			{
				get
				{
					if (this._Commands == null)
					{
						return null;
					}

					// GetCommand also finds names registered as Async aliases, so both names map
					// to the same metadata and the same command object.
					var metadata = this._Instance.Metadata.GetCommand(name);
					if(metadata == null)
					{
						return null;
					}

					// The dictionary is read without the lock first and checked again under it.
					// The memory barrier makes the new command's fields visible before it is
					// published to readers that find it without locking.
					if (!this._Commands.TryGetValue(metadata, out var toReturn))
					{
						lock (this)
						{
							if (!this._Commands.TryGetValue(metadata, out toReturn))
							{
								toReturn = new BasisCommand(this, metadata, this._Instance);
								Thread.MemoryBarrier();
								this._Commands[metadata] = toReturn;
							}
						}
					}

					return toReturn;
				}
			}

			public bool AreAnyCommandsExecuting
			{
				get
				{
					// Only commands that have already been requested through the indexer are
					// checked.
					return this._Commands?.Values.Any(x => x.IsExecuting) == true;
				}
			}

			private static readonly PropertyChangedEventArgs _AreAnyCommandsExecutingPropertyChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("AreAnyCommandsExecuting");

			/// <summary>
			/// Called from BasisCommand's IsExecuting setter, so bindings to
			/// AreAnyCommandsExecuting update whenever any command starts or stops.
			/// </summary>
			internal void CommandExecutionStateChanged()
			{
				this.PropertyChanged?.Invoke(this, _AreAnyCommandsExecutingPropertyChangedEventArgs);
			}

			#region INotifyPropertyChanged
			public event PropertyChangedEventHandler PropertyChanged;
			#endregion
		}

		public interface ICommandEx : ICommand, INotifyPropertyChanged
		{
			bool IsExecuting { get; }

			double Progress { get; }

			bool IsProgressUnknown { get; }

			string Message { get; }

			bool SupportsCancellation { get; }

			bool SupportsProgress { get; }

			bool SupportsMessages { get; }

			bool IsConcurrent { get; }

			void Cancel();

			void Execute(object parameter = null);

			Exception LastException { get; }

			void RefreshCanExecute();
		}

		/// <summary>
		/// Command implementation that provides rules provided by <see cref="Basis.CommandAttribute"/> to its parent <see cref="Meta.CommandMetadata"/>.
		/// </summary>
		private sealed class BasisCommand : ICommandEx, IProgress<double>, IProgress<string>
		{
			private readonly BasisCommandManager _Manager;
			private readonly Meta.CommandMetadata _Metadata;
			private readonly WeakReference<Basis> _InstanceRef;
			private CancellationTokenSource _LatestExecuteCancellationTokenSource;
			/// <summary>
			/// Result of the last completed asynchronous can-execute evaluation. The next
			/// CanExecute call returns it once and clears it.
			/// </summary>
			private bool? _LatestCachedOnceCanExecuteValue;
			private CancellationTokenSource _LatestCanExecuteCancellationTokenSource;

			internal BasisCommand(BasisCommandManager manager, Meta.CommandMetadata metadata, Basis instance)
			{
				this._Manager = manager;
				this._Metadata = metadata;
				this._InstanceRef = new WeakReference<Basis>(instance);
			}

			public void Execute(object parameter)
			{
				// CanExecute runs first, and it may consume a cached asynchronous can-execute
				// result.
				if (!this.CanExecute(parameter)) return;

				if (!this._InstanceRef.TryGetTarget(out var inst))
				{
					return;
				}

				//Async actual command
				if (this._Metadata.Execute.IsAsync)
				{
					ExecuteActualAsync(inst, parameter);
				}
				//Sync actual command
				else
				{
					// In the synchronous case IsExecuting is true only for the duration of the
					// call. An exception still resets it and then propagates to the caller.
					try
					{
						IsExecuting = true;
						this._Metadata.Execute.Invoke(inst, parameter);
					}
					finally
					{
						IsExecuting = false;
					}
				}
			}

			/// <summary>
			/// Fire-and-forget: failures are stored in LastException rather than thrown, and
			/// cancellation only resets Progress. LastException is assigned only here, so it keeps
			/// the most recent failure even after later successful runs.
			/// </summary>
			private async void ExecuteActualAsync(Basis instance, object parameter)
			{
				try
				{
					IsExecuting = true;
					this.Progress = 0;
					// This instance is passed as both progress reporters. Reports land in
					// Progress, IsProgressUnknown and Message through the IProgress
					// implementations below.
					await this._Metadata.Execute.InvokeAsync(instance, parameter, GetOrCreateExecuteCancellationToken(), this, this);
					this.Progress = 1;
					await Task.Delay(50); //arbitrary, just to ensure that any lingering ReadOnlyDependency change notifications are processed by WPF
					this.IsExecuting = false;
					this.Progress = 0;
				}
				catch (OperationCanceledException)
				{
					this.Progress = 0;
				}
				catch (Exception ex)
				{
					this.LastException = ex;
				}
				finally
				{
					// Runs even after the success path already cleared the flag, so listeners may
					// see IsExecuting become false twice.
					IsExecuting = false;
				}
			}

			/// <summary>
			/// Runs started before a cancellation share one source, so Cancel stops all of them.
			/// The first run after a cancellation gets a fresh source.
			/// </summary>
			private CancellationToken GetOrCreateExecuteCancellationToken()
			{
				if(this._LatestExecuteCancellationTokenSource == null || this._LatestExecuteCancellationTokenSource.IsCancellationRequested)
				{
					this._LatestExecuteCancellationTokenSource = new CancellationTokenSource();
				}

				return this._LatestExecuteCancellationTokenSource.Token;
			}

			public void Cancel()
			{
				this._LatestExecuteCancellationTokenSource?.Cancel();
			}

			/// <summary>
			/// Asynchronous can-execute uses a round trip. The first query starts an evaluation and
			/// returns false. The completion caches the result and raises CanExecuteChanged, and
			/// the next query returns the cached value and clears it. Example: for an evaluation
			/// resolving true, the queries return false, true, then false again while a new
			/// evaluation runs.
			/// </summary>
			public bool CanExecute(object parameter)
			{
				// The cached result is checked before the IsExecuting rule below, so it is
				// returned even while a non-concurrent command is running.
				if (this._LatestCachedOnceCanExecuteValue != null)
				{
					var toReturn = this._LatestCachedOnceCanExecuteValue.Value;
					this._LatestCachedOnceCanExecuteValue = null;
					return toReturn;
				}

				if (this.IsExecuting && !this.IsConcurrent) return false;
				if (this._Metadata.CanExecute == null) return true;

				if (!this._InstanceRef.TryGetTarget(out var inst))
				{
					return false;
				}

				if (!this._Metadata.CanExecute.IsAsync)
				{
					return this._Metadata.CanExecute.Evaluate(inst, parameter);
				}

				// Completion cancels and drops the shared source. Other pending evaluations that
				// took the same token then never deliver their continuations.
				this._Metadata.CanExecute.EvaluateAsync(inst, parameter, GetOrCreateCanExecuteCancellationToken(), b =>
				{
					if(this._LatestCanExecuteCancellationTokenSource != null)
					{
						this._LatestCanExecuteCancellationTokenSource.Cancel();
						this._LatestCanExecuteCancellationTokenSource = null;
					}

					this._LatestCachedOnceCanExecuteValue = b;

					RefreshCanExecute();
				});

				return false;
			}

			private CancellationToken GetOrCreateCanExecuteCancellationToken()
			{
				if (this._LatestCanExecuteCancellationTokenSource == null || this._LatestCanExecuteCancellationTokenSource.IsCancellationRequested)
				{
					this._LatestCanExecuteCancellationTokenSource = new CancellationTokenSource();
				}

				return this._LatestCanExecuteCancellationTokenSource.Token;
			}

			public bool IsConcurrent
			{
				get
				{
					// Synchronous commands are never concurrent. Asynchronous ones are concurrent
					// only when the Command attribute set AllowConcurrentAsyncCalls.
					return this._Metadata.Execute.IsAsync && this._Metadata.AllowsConcurrentExecutionIfAsync;
				}
			}

			public bool SupportsCancellation => this._Metadata.Execute.SupportsCancellation;

			public bool SupportsProgress => this._Metadata.Execute.SupportsProgress;

			public bool SupportsMessages => this._Metadata.Execute.SupportsMessages;

			private bool _IsExecuting;
			public bool IsExecuting
			{
				get
				{
					return this._IsExecuting;
				}
				// Raises the command's own IsExecuting, then the manager's
				// AreAnyCommandsExecuting, then CanExecuteChanged, so bound controls re-query now
				// that the IsExecuting rule may give a different answer.
				private set
				{
					this._IsExecuting = value;

					NotifyProperty();
					_Manager.CommandExecutionStateChanged();

					RefreshCanExecute();
				}
			}

			private double _Progress;
			public double Progress
			{
				get
				{
					return _Progress;
				}
				private set
				{
					this._Progress = value;

					this.NotifyProperty();
				}
			}

			private bool _IsProgressUnknown;
			public bool IsProgressUnknown
			{
				get
				{
					return this._IsProgressUnknown;
				}
				private set
				{
					this._IsProgressUnknown = value;

					this.NotifyProperty();
				}
			}

			private string _Message;
			public string Message
			{
				get
				{
					return _Message;
				}
				private set
				{
					this._Message = value;

					this.NotifyProperty();
				}
			}

			private Exception _LastException;
			public Exception LastException
			{
				get
				{
					return _LastException;
				}
				private set
				{
					this._LastException = value;

					this.NotifyProperty();
				}
			}

			public void RefreshCanExecute()
			{
				// Raises only this command's handlers, not the shared requery event.
				this.CanExecuteChangedInternal.Raise(this);
			}

			private event EventHandler CanExecuteChangedInternal;

			public event EventHandler CanExecuteChanged
			{
				// Each handler is added both to this command's event and to
				// CommandManagerEx.CanExecuteRequerySuggested, so it is re-queried by
				// RefreshCanExecute and by any global requery.
				add
				{
					CanExecuteChangedInternal += value;
					ComponentModel.CommandManagerEx.CanExecuteRequerySuggested += value;
				}
				remove
				{
					CanExecuteChangedInternal -= value;
					ComponentModel.CommandManagerEx.CanExecuteRequerySuggested -= value;
				}
			}

			#region INotifyPropertyChanged
			[NotifyPropertyChangedInvocator]
			private void NotifyProperty([CallerMemberName]string propertyName = null)
			{
				// Allocates fresh args on each raise, unlike Basis, which caches them per name.
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}

			public event PropertyChangedEventHandler PropertyChanged;
			#endregion

			#region IProgress<double>
			void IProgress<double>.Report(double value)
			{
				// A negative report marks progress as unknown. Example: Report(-1) sets
				// IsProgressUnknown to true, and Report(0.4) sets it back to false. The value
				// passes through EnsureBetween(0, 1) before it is stored.
				this.IsProgressUnknown = value < 0;
				this.Progress = value.EnsureBetween(0, 1);
			}
			#endregion

			#region IProgress<string>

			void IProgress<string>.Report(string value)
			{
				this.Message = value;
			}
			#endregion
		}

		/// <summary>
		/// Declares that a property is bound to one or more property paths,
		/// which would prompt the Basis infrastructure to keep track and raise
		/// NotifyPropertyChanged event on observing instances whenever a change is detected within those paths.
		/// </summary>
		[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
		protected internal sealed class DependsOnAttribute : Attribute
		{
			public IEnumerable<string> Paths { get; }

			/// <summary>
			/// Initializes a new instance of the <see cref="DependsOnAttribute"/> class.
			/// </summary>
			/// <param name="commaSeparatedPaths">
			/// A comma-separated list of property paths to depend the property value on.
			/// Alternatively, individual paths can be also delimited by a semicolon instead of a comma.
			/// </param>
			public DependsOnAttribute(string commaSeparatedPaths)
			{
				Contract.Requires(commaSeparatedPaths != null);

				// Example: "Order.Total; Name" splits into "Order.Total" and " Name", which
				// PrepareProperties trims to "Name".
				this.Paths = commaSeparatedPaths.Split(',', ';');
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="DependsOnAttribute"/> class.
			/// </summary>
			/// <param name="paths">Paths to depend the property value on.</param>
			public DependsOnAttribute(IEnumerable<string> paths)
			{
				Contract.Requires(paths != null);

				this.Paths = paths;
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="DependsOnAttribute"/> class.
			/// </summary>
			/// <param name="paths">Paths to depend the property value on.</param>
			public DependsOnAttribute(params string[] paths)
			{
				Contract.Ensures(paths != null);

				this.Paths = paths;
			}

		}

		/// <summary>
		/// Applying this attribute to a property signifies that the property value
		/// is whollly composed from the values of object's current state, the structure of which would not be possible
		/// to discern by reflection, such as via a cached field.
		/// </summary>
		[AttributeUsage(AttributeTargets.Property)]
		protected sealed class ManualDependencyAttribute : Attribute
		{
		}

		/// <summary>
		/// Applying this attribute to a class indicates that changes in the structure
		/// of the type do require re-evaluation of all property paths for the type.
		/// </summary>
		/// <remarks>
		/// This attribute will apply unmodified to derived classes. A different implementation
		/// would require persisting the list of names of properties with manual dependency tracking, as part of the metadata logic.
		/// </remarks>
		[AttributeUsage(AttributeTargets.Class, Inherited = false)]
		protected sealed class ManualMetadataAttribute : Attribute
		{
		}

		/// <summary>
		/// Declares a method as a command handler, which would subsequently be bindable to a command object visible to the outside world.
		/// The command will be like and have the same name as this method.
		/// </summary>
		/// <remarks>
		/// If an asynchronous method is qualified with this attribute, the following must be true:
		/// 1) The command is an asynchronous command with whose state and associated notifications can be observed
		/// 2) If the method name does not conclude with "Async", then its command will be exposed both under its name and and an alias without the "Async" suffix.
		/// </remarks>
		[AttributeUsage(AttributeTargets.Method, Inherited = false)]
		protected sealed class CommandAttribute : Attribute
		{
			/// <summary>
			/// Gets or sets the name of a synchronous or asynchronous method or non-public property qualified with <see cref="CanExecuteAttribute"/>.
			/// Alternatively, leave unspecified and let it be resolved by naming convention (Execute---CanExecute).
			/// </summary>
			/// <value>
			/// The name of the can execute.
			/// </value>
			public string CanExecute { get; set; }

			/// <summary>
			/// Copied into CommandMetadata. It affects only Task-returning commands, through
			/// BasisCommand.IsConcurrent.
			/// </summary>
			public bool AllowConcurrentAsyncCalls { get; set; }
		}

		/// <summary>
		/// With target names, the method is bound to each named property that exists. Without them,
		/// ValidatorMetadata binds it by a "Validate" name prefix or by its parameter names.
		/// </summary>
		[AttributeUsage(AttributeTargets.Method, Inherited = false)]
		[MeansImplicitUse]
		protected sealed class ValidatorAttribute : Attribute
		{
			public ValidatorAttribute()
			{
			}

			public ValidatorAttribute(params string[] targetProperties)
			{
				this.TargetProperties = targetProperties;
			}

			public IEnumerable<string> TargetProperties { get; }
		}

		/// <summary>
		/// During PrepareProperties, each attribute derived from this gets Inspect called with the
		/// property's metadata before that metadata is stored. This lets it fill Flags or
		/// AdditionalMetadata.
		/// </summary>
		[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
		protected abstract class PropertyInspectorAttribute : Attribute
		{
			public abstract void Inspect(Meta.PropertyMetadata metadata);
		}

		/// <summary>
		/// Members marked with this are disposed by DisposeInternal, using values read through
		/// Meta.GetInstanceDisposables.
		/// </summary>
		[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
		[MeansImplicitUse]
		protected sealed class AutoDisposeAttribute : Attribute { }
		#region Nested type: Meta
		/// <summary>
		/// One instance per concrete Basis type. Everything is filled in the constructor and only
		/// read afterwards, except each PropertyMetadata's lazily built observer set.
		/// </summary>
		protected class Meta
		{
			/// <summary>
			/// Wrapping each Meta in a Lazy with ExecutionAndPublication means that, even if
			/// GetOrAdd races and creates two Lazy objects, only the stored one runs and exactly
			/// one Meta is built per type.
			/// </summary>
			private static readonly ConcurrentDictionary<Type, System.Lazy<Meta>> _MetadataTypes = new ConcurrentDictionary<Type, System.Lazy<Meta>>();

			private readonly DelegateKeyedCollection<string, PropertyMetadata> _Properties = new DelegateKeyedCollection<string, PropertyMetadata>(x => x.Name);
			private readonly Dictionary<string, HashSet<string>> _PropertyAffectsSimpleMap = new Dictionary<string, HashSet<string>>();
			private readonly HashSet<string> _PropertiesThatRaiseExternalChangeNotifications = new HashSet<string>();
			/// <summary>
			/// Maps command names, including Async aliases, to metadata. _Commands below holds each
			/// command once.
			/// </summary>
			private readonly Dictionary<string, CommandMetadata> _CommandNames = new Dictionary<string, CommandMetadata>();
			private readonly List<CommandMetadata> _Commands = new List<CommandMetadata>();
			private readonly HashSet<ValidatorMetadata> _AllValidators = new HashSet<ValidatorMetadata>();
			private readonly HashSet<FieldInfo> _DisposableFields = new HashSet<FieldInfo>();
			private readonly HashSet<PropertyInfo> _DisposableProperties = new HashSet<PropertyInfo>();

			private Meta(Type targetType, bool initialize = true)
			{
				this.TargetType = targetType;

				if (!initialize) return;

				// Properties are prepared first because ValidatorMetadata looks up
				// PropertyMetadata by name and attaches itself to it.
				PrepareProperties();
				PrepareValidators();
				PrepareCommands();
				PrepareDisposables();
			}

			public static Meta For<T>() where T : Basis => For(typeof(T));

			internal static Meta For(Type type)
			{
				ArgumentValidation.VerifyNotNull(type, nameof(type));

				if (!typeof(Basis).IsAssignableFrom(type))
				{
					// Thrown for any type outside the Basis hierarchy, before anything is cached.
					throw new ArgumentException("Types not derived from '" + typeof(Basis).FullName + "' are not supported.", nameof(type));
				}

				return _MetadataTypes.GetOrAdd(type, t => new System.Lazy<Meta>(() => new Meta(t, true), LazyThreadSafetyMode.ExecutionAndPublication)).Value;
			}

			#region Data Properties
			public bool HasProperties => this._Properties.Count > 0;

			public PropertyMetadata GetProperty(string name) => this._Properties.GetValueOrDefault(name);

			public IEnumerable<PropertyMetadata> GetProperties() => this._Properties.HideBehindEnumerable();

			internal IEnumerable<string> GetPropertyAffectsSimple(string propertyName) => this._PropertyAffectsSimpleMap.GetValueOrDefault(propertyName) ?? Enumerable.Empty<string>();

			internal bool GetRaisesExternalChangeNotifications(string propertyName) => this._PropertiesThatRaiseExternalChangeNotifications.Contains(propertyName);

			public Type TargetType { get; }

			/// <summary>
			/// Set during PrepareProperties when any property ends up with a complex dependency
			/// path. It decides whether subscribing to PropertyChanged creates observers.
			/// </summary>
			public bool RequiresPropertyPathObservers { get; private set; }

			private void PrepareProperties()
			{
				// ManualMetadata is declared with Inherited = false, so only the type that carries
				// it skips IL parsing; its derived types are parsed normally.
				bool isAutomaticMeta = TargetType.GetCustomAttribute<ManualMetadataAttribute>() == null;

				var typeofBasis = typeof(Basis);

				// Includes non-public instance properties but excludes those declared on Basis
				// itself. Reflection does not return private properties declared on base classes,
				// so those are not scanned.
				foreach (var prop in TargetType.GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Where(x => x.DeclaringType != typeofBasis))
				{
					var propertyMetadata = new PropertyMetadata(this, prop);
					if (propertyMetadata.RaisesExternalChangeNotifications)
						this._PropertiesThatRaiseExternalChangeNotifications.Add(propertyMetadata.Name);

					var dependsOns = prop.GetCustomAttributes<DependsOnAttribute>();
					if (dependsOns != null)
					{
						foreach (var path in dependsOns.SelectMany(x => x.Paths).Select(x => x.Trim()).Where(x => !String.IsNullOrWhiteSpace(x)))
						{
							propertyMetadata.AddDependencyPath(path);
						}
					}

					if (isAutomaticMeta && prop.GetCustomAttribute<ManualDependencyAttribute>() == null)
					{
						// Paths are read from the getter's IL. A property marked ManualDependency
						// relies only on its DependsOn paths.
						var paths = ILParser.ExtractPropertyPathsFromGetter(prop);

						foreach (var path in paths)
						{
							propertyMetadata.AddDependencyPath(path);
						}
					}

					if (propertyMetadata.HasComplexDependencyPaths)
					{
						RequiresPropertyPathObservers = true;
					}

					// Builds the reverse map used by RaisePropertyChangedFor. Example: FullName
					// with simple paths FirstName and LastName adds FullName to the sets for both
					// FirstName and LastName.
					if (propertyMetadata.SimpleDependencyPaths.Count > 0)
					{
						foreach (var path in propertyMetadata.SimpleDependencyPaths)
						{
							if (!this._PropertyAffectsSimpleMap.TryGetValue(path, out var dependants))
							{
								this._PropertyAffectsSimpleMap[path] = dependants = new HashSet<string>();
							}

							dependants.Add(propertyMetadata.Name);
						}
					}

					var attrs = prop.GetCustomAttributes().Select(x => x as PropertyInspectorAttribute).WhereNotNull();
					foreach (var attr in attrs)
					{
						attr.Inspect(propertyMetadata);
					}

					this._Properties.Add(propertyMetadata);
				}
			}

			public class PropertyMetadata
			{
				/// <summary>
				/// Observer prototypes are built once per property per type and then attached
				/// separately to each instance.
				/// </summary>
				private ISet<PropertyPathObserver> _PropertyPathObservers;

				private readonly SortedSet<string> _AllDependencyPaths = new SortedSet<string>();
				private readonly SortedSet<string> _SimpleDependencyPaths = new SortedSet<string>();
				private readonly SortedSet<string> _ComplexDependencyPaths = new SortedSet<string>();
				private readonly HashSet<ValidatorMetadata> _Validators = new HashSet<ValidatorMetadata>();
				private readonly FieldInfo _BackingFieldForSetPurposes;

				internal PropertyMetadata(Meta ownerMetadata, PropertyInfo property)
				{
					this.OwnerMetadata = ownerMetadata;
					this.Property = property;

					this.AllDependencyPaths = new ReadOnlyICollection<string>(this._AllDependencyPaths);
					this.SimpleDependencyPaths = new ReadOnlyICollection<string>(this._SimpleDependencyPaths);
					this.ComplexDependencyPaths = new ReadOnlyICollection<string>(this._ComplexDependencyPaths);
					this.Validators = new ReadOnlyICollection<ValidatorMetadata>(this._Validators);
					this.Flags = new Flags<string>();
					this.AdditionalMetadata = new Dictionary<string, object>();

					// Only a public getter makes the property raise PropertyChanged or
					// ErrorsChanged externally. Non-public properties still pass changes on to
					// their dependants.
					this.RaisesExternalChangeNotifications = property.GetGetMethod()?.IsPublic == true;
					this.CanBeSetNaturally = property.GetSetMethod() != null;
					// True when there is a setter of any visibility, or when an auto-property's
					// compiler-generated backing field can be found.
					this.CanBeSetForcefully = CheckCanBeSetForcefully(property, out _BackingFieldForSetPurposes);
				}

				private static bool CheckCanBeSetForcefully(PropertyInfo property, out FieldInfo backingField)
				{
					backingField = null;
					if (property.GetSetMethod(true) != null) return true;

					var getter = property.GetGetMethod(true);
					if (getter == null || !getter.IsDefined(typeof(CompilerGeneratedAttribute), inherit: false)) return false;

					// Uses the compiler's "<Name>k__BackingField" naming for auto-property fields,
					// looked up on the declaring type. This applies only to getter-only
					// auto-properties, since any property with a setter returned earlier.
					backingField = property.DeclaringType?.GetField($"<{property.Name}>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance);
					return backingField != null;
				}

				internal void AddDependencyPath(string path)
				{
					// Only the longest path in each prefix chain is kept. A new path is ignored if
					// it equals a stored path or is a prefix of one. Example: with "Order.Total"
					// stored, adding "Order" does nothing.
					if (this._AllDependencyPaths.Any(x => x == path || x.StartsWith(path + ".") || x.StartsWith(path + "["))) return;

					// Because no stored path is a prefix of another, at most one stored path can
					// be a prefix of the new one. Example: with "Order" stored, adding
					// "Order.Total" removes "Order".
					var matchingPath = this._AllDependencyPaths.FirstOrDefault(x => path.StartsWith(x + ".") || path.StartsWith(x + "["));
					if (matchingPath != null)
					{
						this._AllDependencyPaths.Remove(matchingPath);
						this._SimpleDependencyPaths.Remove(matchingPath);
						this._ComplexDependencyPaths.Remove(matchingPath);
					}

					this._AllDependencyPaths.Add(path);

					// A dot or "[*]" marks the path as complex and needing an observer. A name
					// with only a fixed index, such as "Items[0]", stays simple.
					if (path.Contains(".") || path.Contains("[*]"))
					{
						this._ComplexDependencyPaths.Add(path);
						return;
					}

					this._SimpleDependencyPaths.Add(path);
				}

				internal IEnumerable<IDisposable> GeneratePropertyPathObservers(Basis instance)
				{
					if (!this.HasComplexDependencyPaths) return Enumerable.Empty<IDisposable>();

					if (this._PropertyPathObservers == null)
					{
						this._PropertyPathObservers = new HashSet<PropertyPathObserver>(this.ComplexDependencyPaths.Select(x => new PropertyPathObserver(x, this.Name)));
					}

					// Returns a lazy sequence. Each element attaches an observer to the instance
					// only when enumerated, which EnsurePropertyPathObserversAreActive does
					// exactly once per instance.
					return this._PropertyPathObservers.Select(x => x.AttachTo(instance, instance));
				}

				public bool RaisesExternalChangeNotifications { get; }

				public ICollection<string> AllDependencyPaths { get; }

				public ICollection<string> SimpleDependencyPaths { get; }

				public ICollection<string> ComplexDependencyPaths { get; }

				public bool HasComplexDependencyPaths => this._ComplexDependencyPaths.Count > 0;

				public ICollection<ValidatorMetadata> Validators { get; }

				public IFlags<string> Flags { get; }

				public IDictionary<string, object> AdditionalMetadata { get; }

				internal bool AddValidator(ValidatorMetadata validator)
				{
					// Returns false when this validator is already bound to the property.
					return this._Validators.Add(validator);
				}

				public Meta OwnerMetadata { get; }

				public PropertyInfo Property { get; }

				public string Name => this.Property.Name;

				public bool CanBeSetNaturally { get; }

				public bool CanBeSetForcefully { get; }

				public object GetValue(Basis instance) => this.Property.GetValue(instance);

				/// <summary>
				/// The backing field is set only for getter-only auto-properties. Writing it raises
				/// no notification and runs no validation. Otherwise the property's setter, public
				/// or not, is invoked through reflection.
				/// </summary>
				public void SetValue(Basis instance, object value)
				{
					if (this._BackingFieldForSetPurposes != null)
					{
						this._BackingFieldForSetPurposes.SetValue(instance, value);
					}
					else
					{
						this.Property.SetValue(instance, value);
					}
				}
			}
			#endregion

			#region Commands
			public int CommandCount => this._Commands.Count;

			public bool HasCommands => this._Commands.Count > 0;

			public CommandMetadata GetCommand(string name) => this._CommandNames.GetValueOrDefault(name);

			public IEnumerable<CommandMetadata> GetCommands() => this._Commands.HideBehindEnumerable();

			/// <summary>
			/// Only public instance methods are scanned. The default can-execute name is "Can" plus
			/// the full method name. Example: SaveAsync looks for CanSaveAsync, not CanSave.
			/// </summary>
			private void PrepareCommands()
			{
				foreach (var method in TargetType.GetMethods(BindingFlags.Instance | BindingFlags.Public))
				{
					var commandAttr = method.GetCustomAttribute<CommandAttribute>();

					if (commandAttr != null)
					{
						var isAsyncCommand = typeof(Task).IsAssignableFrom(method.ReturnType);

						// An explicit empty or whitespace CanExecute name skips the lookup
						// entirely, giving a command that is always executable.
						var canExecuteName = commandAttr.CanExecute ?? "Can" + method.Name;

						CommandMetadata commandMetadata;

						if (!String.IsNullOrWhiteSpace(canExecuteName))
						{
							MethodInfo canExecuteMethod;
							// Methods are searched before properties, and static methods are
							// included. GetMethod by name alone throws AmbiguousMatchException
							// when the name is overloaded.
							if (null != (canExecuteMethod = TargetType.GetMethod(canExecuteName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)))
							{
								commandMetadata = new CommandMetadata(this, method, canExecuteMethod, commandAttr.AllowConcurrentAsyncCalls);
							}
							else
							{
								PropertyInfo canExecuteProperty;
								if (null != (canExecuteProperty = TargetType.GetProperty(canExecuteName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)))
								{
									commandMetadata = new CommandMetadata(this, method, canExecuteProperty, commandAttr.AllowConcurrentAsyncCalls);
								}
								else
								{
									commandMetadata = new CommandMetadata(this, method, commandAttr.AllowConcurrentAsyncCalls);
								}
							}
						}
						else
						{
							commandMetadata = new CommandMetadata(this, method, commandAttr.AllowConcurrentAsyncCalls);
						}

						this._Commands.Add(commandMetadata);
						// Indexer assignment means a later command with the same name takes over
						// the name lookup, while _Commands still lists both.
						this._CommandNames[commandMetadata.Name] = commandMetadata;

						// Example: a Task-returning SaveAsync is also registered as "Save" unless
						// that name is already taken. A real Save command processed later
						// overwrites the alias at the assignment above.
						if (isAsyncCommand && commandMetadata.Name.EndsWith("Async"))
						{
							var secondName = commandMetadata.Name.StripFromEnd("Async".Length);
							if (!this._CommandNames.ContainsKey(secondName))
							{
								this._CommandNames[secondName] = commandMetadata;
							}
						}
					}
				}
			}

			public class CommandMetadata
			{
				public bool AllowsConcurrentExecutionIfAsync { get; }

				public Meta OwnerMetadata { get; private set; }

				public ExecuteMetadata Execute { get; set; }

				public CanExecuteMetadata CanExecute { get; set; }

				public string Name => this.Execute.Method.Name;

				internal CommandMetadata(Meta ownerMetadata, MethodInfo executeMethod, bool allowConcurrentExecutionIfAsync)
				{
					this.OwnerMetadata = ownerMetadata;
					this.AllowsConcurrentExecutionIfAsync = allowConcurrentExecutionIfAsync;
					this.Execute = new ExecuteMetadata(executeMethod);
				}

				internal CommandMetadata(Meta ownerMetadata, MethodInfo executeMethod, MethodInfo canExecute, bool allowConcurrentExecutionIfAsync) : this(ownerMetadata, executeMethod, allowConcurrentExecutionIfAsync)
				{
					// Accepted return types are bool and Task<bool>. Any other type is only
					// logged, which leaves CanExecute null, so BasisCommand treats the command as
					// always executable.
					if (canExecute.ReturnType == typeof(bool) || canExecute.ReturnType == typeof(Task<bool>))
					{
						this.CanExecute = new CanExecuteMetadata(canExecute);
					}
					else
					{
						Trace.WriteLine("Basis.Meta: Can execute method '" + canExecute.Name + "' for command '" + executeMethod.Name + "' on type '" + ownerMetadata.TargetType.FullName + "' does not return boolean and will be disregarded.");
					}
				}

				internal CommandMetadata(Meta ownerMetadata, MethodInfo executeMethod, PropertyInfo canExecute, bool allowConcurrentExecutionIfAsync) : this(ownerMetadata, executeMethod, allowConcurrentExecutionIfAsync)
				{
					if (canExecute.PropertyType == typeof(bool))
					{
						this.CanExecute = new CanExecuteMetadata(canExecute);
					}
					else
					{
						Trace.WriteLine("Basis.Meta: Can execute property '" + canExecute.Name + "' for command '" + executeMethod.Name + "' on type '" + ownerMetadata.TargetType.FullName + "' does not return boolean and will be disregarded.");
					}
				}

				public class CanExecuteMetadata
				{
					/// <summary>
					/// One slot per parameter: Type.Missing for optional parameters, so reflection
					/// supplies their declared defaults, and CreateDefaultValue of the type for
					/// required ones.
					/// </summary>
					private readonly object[] _ParametersTemplate;

					public CanExecuteMetadata(PropertyInfo property)
					{
						this.Property = property;
					}

					public CanExecuteMetadata(MethodInfo method)
					{
						this.Method = method;
						this.IsAsync = method.ReturnType == typeof(Task<bool>);

						var parameters = method.GetParameters();
						// The command parameter is passed only when the first parameter is
						// required, and it always goes into slot 0.
						this.AcceptsParameter = parameters.Length > 0 && !parameters[0].IsOptional;
						this._ParametersTemplate = parameters.Select(x => x.IsOptional ? Type.Missing : x.ParameterType.CreateDefaultValue()).ToArray();
					}

					public MethodInfo Method { get; }

					public PropertyInfo Property { get; }

					public bool AcceptsParameter { get; }

					public bool IsAsync { get; }

					internal bool Evaluate(Basis instance, object commandParameter)
					{
						// The property form is read directly. For a method, the async or missing
						// cases report true here because BasisCommand evaluates them through
						// EvaluateAsync instead.
						if (this.Property != null) return (bool)this.Property.GetValue(instance);

						return this.Method == null || this.IsAsync || (bool)this.Method.Invoke(instance, GenerateInvokeParameters(commandParameter));
					}

					internal void EvaluateAsync(Basis instance, object commandParameter, CancellationToken cancellationToken, Action<bool> onValueAvailable)
					{
						if (this.Method == null || !this.IsAsync) return;

						var invokeParams = GenerateInvokeParameters(commandParameter);

						// The continuation runs only when the task completes successfully and the
						// token is still uncancelled. It runs on the synchronization context
						// current at this call, and FromCurrentSynchronizationContext throws
						// InvalidOperationException when there is none. A faulted task never calls
						// back, so CanExecute keeps returning false until queried again.
						Task<bool> task = (Task<bool>)this.Method.Invoke(instance, invokeParams);
						task.ContinueWith(t => {

							onValueAvailable(t.Result);

						}, cancellationToken, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
					}

					private object[] GenerateInvokeParameters(object commandParameter)
					{
						// The shared template is returned as is when there is nothing to
						// substitute. Otherwise it is copied, so the command parameter never ends
						// up in the shared array.
						if (!this.AcceptsParameter) return this._ParametersTemplate;
						if (this._ParametersTemplate == null) return this._ParametersTemplate;
						if (this._ParametersTemplate.Length == 0) return this._ParametersTemplate;

						var toReturn = new object[this._ParametersTemplate.Length];
						Array.Copy(this._ParametersTemplate, toReturn, toReturn.Length);

						toReturn[0] = commandParameter;

						return toReturn;
					}
				}

				public class ExecuteMetadata
				{
					/// <summary>
					/// Each index is the position of the first parameter of that type. Supports*
					/// treat a negative index as meaning the method has no such parameter.
					/// </summary>
					private readonly int _ParameterIndexOfProgress;
					private readonly int _ParameterIndexOfMessages;
					private readonly int _ParameterIndexOfCancellation;

					private readonly object[] _ParametersTemplate;

					public ExecuteMetadata(MethodInfo method)
					{
						Method = method;
						// Any Task-returning method counts, including Task<T>. The result value of
						// a Task<T> is ignored.
						IsAsync = typeof(Task).IsAssignableFrom(method.ReturnType);

						var parameters = method.GetParameters();
						// If the first required parameter is itself a CancellationToken,
						// AcceptsParameter is also true. The token assignment in
						// GenerateInvokeParameters runs after the command parameter is written, so
						// the token wins that slot.
						AcceptsParameter = parameters.Length > 0 && !parameters[0].IsOptional;
						_ParameterIndexOfCancellation = parameters.IndexOf(x => x.ParameterType == typeof(CancellationToken));
						_ParameterIndexOfProgress = parameters.IndexOf(x => typeof(IProgress<double>).IsAssignableFrom(x.ParameterType));
						_ParameterIndexOfMessages = parameters.IndexOf(x => typeof(IProgress<string>).IsAssignableFrom(x.ParameterType));

						_ParametersTemplate = parameters.Select(x => x.IsOptional ? Type.Missing : x.ParameterType.CreateDefaultValue()).ToArray();
					}

					public MethodInfo Method { get; }

					public bool AcceptsParameter { get; }

					public bool IsAsync { get; }

					public int ParameterIndexOfProgress => this._ParameterIndexOfProgress;

					public bool SupportsProgress => this._ParameterIndexOfProgress >= 0;

					public int ParameterIndexOfMessages => this._ParameterIndexOfMessages;

					public bool SupportsMessages => this._ParameterIndexOfMessages >= 0;

					public int ParameterIndexOfCancellation => this._ParameterIndexOfCancellation;

					public bool SupportsCancellation => this._ParameterIndexOfCancellation >= 0;

					/// <summary>
					/// Any CancellationToken, progress or message parameter receives default or
					/// null here. Exceptions from the method arrive wrapped in
					/// TargetInvocationException.
					/// </summary>
					internal void Invoke(Basis instance, object parameter)
					{
						Method.Invoke(instance, GenerateInvokeParameters(parameter));
					}

					internal Task InvokeAsync(Basis instance, object parameter, CancellationToken cancellationToken, IProgress<double> progress, IProgress<string> messages)
					{
						// A throw before the method returns its Task surfaces here wrapped in
						// TargetInvocationException. Faults inside the Task surface only when it
						// is awaited.
						return (Task)Method.Invoke(instance, GenerateInvokeParameters(parameter, cancellationToken, progress, messages));
					}

					private object[] GenerateInvokeParameters(object commandParameter, CancellationToken cancellationToken = default, IProgress<double> progress = null, IProgress<string> messages = null)
					{
						if (this._ParametersTemplate == null) return this._ParametersTemplate;
						if (this._ParametersTemplate.Length == 0) return this._ParametersTemplate;
						if (!AcceptsParameter && !SupportsCancellation && !SupportsProgress && !SupportsMessages) return this._ParametersTemplate;

						// Example: Run(object p, CancellationToken ct, IProgress<double> pr) has a
						// template of [default, default token, null] and yields [commandParameter,
						// token, progress].
						var toReturn = new object[this._ParametersTemplate.Length];
						Array.Copy(this._ParametersTemplate, toReturn, toReturn.Length);

						if (AcceptsParameter)
						{
							toReturn[0] = commandParameter;
						}

						if (SupportsCancellation)
						{
							toReturn[ParameterIndexOfCancellation] = cancellationToken;
						}

						if (SupportsProgress)
						{
							toReturn[ParameterIndexOfProgress] = progress;
						}

						if (SupportsMessages)
						{
							toReturn[ParameterIndexOfMessages] = messages;
						}

						return toReturn;
					}
				}
			}
			#endregion

			#region Validators
			public bool HasValidators => this._AllValidators.Count > 0;

			private void PrepareValidators()
			{
				// Static methods are included. Each ValidatorMetadata constructor binds itself to
				// its properties, so _Properties must already be filled.
				this._AllValidators.AddRange(TargetType.GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
					.Where(x => x.GetCustomAttribute<ValidatorAttribute>() != null)
					.Select(x => new ValidatorMetadata(this, x)));
			}

			internal IEnumerable<ValidatorMetadata> GetValidators() => this._AllValidators.HideBehindEnumerable();
			#endregion

			#region Disposables
			private void PrepareDisposables()
			{
				// Reflection does not return private fields or properties declared on base
				// classes, so only members visible from TargetType are collected.
				this._DisposableProperties.AddRange(TargetType.GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Where(x => x.GetCustomAttribute<AutoDisposeAttribute>() != null));
				this._DisposableFields.AddRange(TargetType.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Where(x => x.GetCustomAttribute<AutoDisposeAttribute>() != null));
			}

			public IEnumerable<IDisposable> GetInstanceDisposables(Basis instance)
			{
				if (instance == null) return Enumerable.Empty<IDisposable>();

				// Evaluated lazily. A getter or field read that throws is logged and skipped, so
				// one bad member does not stop the others from being disposed.
				var fromProperties = this._DisposableProperties.Select(x =>
				{
					try
					{
						return x.GetValue(instance) as IDisposable;
					}
					catch (Exception ex)
					{
						Trace.TraceError("Basis.Metadata: Exception when attempting to fetch AutoDisposable property '" + x.Name + "' on type '" + TargetType.FullName + "'.\r\n" + ex);
						return null;
					}
				}).WhereNotNull();

				var fromFields = this._DisposableFields.Select(x =>
				{
					try
					{
						return x.GetValue(instance) as IDisposable;
					}
					catch (Exception ex)
					{
						Trace.TraceError("Basis.Metadata: Exception when attempting to fetch AutoDisposable field '" + x.Name + "' on type '" + TargetType.FullName + "'.\r\n" + ex);
						return null;
					}
				}).WhereNotNull();

				// Union removes duplicates, so an object reachable from both an [AutoDispose]
				// property and an [AutoDispose] field is yielded once.
				return fromProperties.Union(fromFields);
			}
			#endregion

			public class ValidatorMetadata
			{
				/// <summary>
				/// One entry per DataValidationScope parameter, with null for a name that matched
				/// no property, so positions line up with the scope arguments. The list below keeps
				/// only the properties that did resolve.
				/// </summary>
				private readonly List<PropertyMetadata> _PropertiesInActualParameterPositions = new List<PropertyMetadata>();
				private readonly List<PropertyMetadata> _PropertiesInParameterOrder = new List<PropertyMetadata>();

				internal ValidatorMetadata(Meta ownerMetadata, MethodInfo method)
				{
					this.OwnerMetadata = ownerMetadata;
					this.Method = method;
					this.IsAsync = typeof(Task).IsAssignableFrom(method.ReturnType);

					var mn = method.Name;
					var args = method.GetParameters();
					// A method with no parameters binds to no property.
					if (args.Length == 0) return;

					// Binding by attribute targets comes first, then a "Validate" name prefix,
					// then the parameter name. A name starting with "Validate" that does not match
					// never falls through to the parameter name. Example:
					// ValidateAge(DataValidationScope<int> x) binds Age.
					if(args.Length == 1)
					{
						var attr = method.GetCustomAttribute<ValidatorAttribute>();
						PropertyMetadata prop;
						if (typeof(DataValidationScope<>).IsAssignableFrom(args[0].ParameterType.IsGenericType ? args[0].ParameterType.GetGenericTypeDefinition() : args[0].ParameterType))
						{
							// Example: [Validator("Min", "Max")] on a one-scope method records two
							// positions for one parameter, which makes InvokeWithScopes call it
							// once per property. The scope type is not checked against the
							// property types here.
							if(attr?.TargetProperties != null && attr.TargetProperties.Any())
							{
								foreach (var item in attr.TargetProperties.Select(ownerMetadata.GetProperty).WhereNotNull())
								{
									this._PropertiesInActualParameterPositions.Add(item);
									this._PropertiesInParameterOrder.Add(item);
									item.AddValidator(this);
								}
							}
							else if (mn.StartsWith("Validate", StringComparison.InvariantCultureIgnoreCase))
							{
								var tail = mn.Substring("Validate".Length);
								if (!String.IsNullOrEmpty(tail))
								{
									prop = this.OwnerMetadata.GetProperty(tail);
									if(prop != null && typeof(DataValidationScope<>).MakeGenericType(prop.Property.PropertyType).IsAssignableFrom(args[0].ParameterType))
									{
										this._PropertiesInActualParameterPositions.Add(prop);
										this._PropertiesInParameterOrder.Add(prop);
										prop.AddValidator(this);
										return;
									}
								}
							}
							else if ((prop = GetPotentialPropertyFromParameterName(args[0].Name)) != null
								&& typeof(DataValidationScope<>).MakeGenericType(prop.Property.PropertyType).IsAssignableFrom(args[0].ParameterType))
							{
								this._PropertiesInActualParameterPositions.Add(prop);
								this._PropertiesInParameterOrder.Add(prop);
								prop.AddValidator(this);
								return;
							}
						}
					}
					else
					{
						// Each scope parameter is resolved by name alone. An unresolved one is
						// recorded as null and later passed as Type.Missing.
						foreach (var mp in args)
						{
							if (typeof(DataValidationScope<>).IsAssignableFrom(mp.ParameterType.IsGenericType ? mp.ParameterType.GetGenericTypeDefinition() : mp.ParameterType))
							{
								var prop = GetPotentialPropertyFromParameterName(mp.Name);
								if (prop != null)
								{
									this._PropertiesInParameterOrder.Add(prop);
									prop.AddValidator(this);
								}

								this._PropertiesInActualParameterPositions.Add(prop);
							}
						}
					}
				}

				private PropertyMetadata GetPotentialPropertyFromParameterName(string name)
				{
					if (String.IsNullOrWhiteSpace(name)) return null;

					// Candidate names are tried in order: first letter upper-cased, as written,
					// all lower, all upper. Example: "firstName" finds FirstName; "id" tries Id,
					// id, id, ID.
					var firstCharArr = name.ToCharArray();
					if (Char.IsLower(firstCharArr[0]))
					{
						firstCharArr[0] = Char.ToUpper(firstCharArr[0]);
					}

					return new[] { new String(firstCharArr), name, name.ToLower(), name.ToUpper() }.Select(x => this.OwnerMetadata.GetProperty(x)).FirstOrDefault(x => x != null);
				}

				/// <summary>
				/// Both accessors return copies, so callers cannot change the binding lists.
				/// </summary>
				internal IEnumerable<PropertyMetadata> ParametersTemplate => this._PropertiesInActualParameterPositions.ToArray();

				public MethodInfo Method { get; }

				public bool IsAsync { get; }

				public IEnumerable<PropertyMetadata> ForProperties => this._PropertiesInParameterOrder.ToArray();

				/// <summary>
				/// Synchronous validators finish before this returns. Asynchronous ones are started
				/// and not awaited, so ValidateProperty reports its result before their results
				/// arrive.
				/// </summary>
				internal void InvokeWithScopes(Basis instance, IDictionary<PropertyMetadata, IDataValidationScope> scopes)
				{
					//a one-parameter validator that names several properties runs once for each of them
					if (this._PropertiesInActualParameterPositions.Count > this.Method.GetParameters().Length)
					{
						foreach (var prop in this._PropertiesInActualParameterPositions)
						{
							InvokeWithScopes(instance, scopes, new[] { prop });
						}

						return;
					}

					InvokeWithScopes(instance, scopes, this._PropertiesInActualParameterPositions);
				}

				private void InvokeWithScopes(Basis instance, IDictionary<PropertyMetadata, IDataValidationScope> scopes, IEnumerable<PropertyMetadata> positions)
				{
					if (this.IsAsync)
					{
						InvokeWithScopesAsyncActual(instance, scopes, positions);
					}
					else
					{
						// Every property in positions must have a scope in the dictionary,
						// otherwise the indexer throws KeyNotFoundException. Null positions become
						// Type.Missing.
						var args = positions.Select(prop => prop == null ? Type.Missing : (object)scopes[prop]).ToArray();

						foreach (var item in args.OfType<IDataValidationScope>().Select(x => x.PropertyName))
						{
							// Sets IsValidating only on states that TryGet finds, meaning states
							// already handed out through ValidationState.
							Conditional.OnlyIfNotNull(Conditional.OnlyIfNotNull(instance._ValidationStateManager, x => x.TryGet(item), null), x => x.IsValidating = true, false);
						}

						// An exception from the validator reaches the caller wrapped in
						// TargetInvocationException.
						Method.Invoke(instance, args);

						foreach (var item in args.OfType<IDataValidationScope>().Select(x => x.PropertyName))
						{
							Conditional.OnlyIfNotNull(Conditional.OnlyIfNotNull(instance._ValidationStateManager, x => x.TryGet(item), null), x => x.IsValidating = false, false);
						}

					}
				}

				/// <summary>
				/// An awaitable form of the asynchronous dispatch. The calls, split per property
				/// when needed, run one after another, and any failure is recorded as an Error on
				/// every scope passed in.
				/// </summary>
				internal async Task InvokeWithScopesAsync(Basis instance, IDictionary<PropertyMetadata, IDataValidationScope> scopes)
				{
					var propsInPos = this._PropertiesInActualParameterPositions.Select(prop => prop == null ? Type.Missing : (object)scopes[prop]).ToArray();
					try
					{
						foreach (var item in propsInPos.OfType<IDataValidationScope>().Select(x => x.PropertyName))
						{
							Conditional.OnlyIfNotNull(Conditional.OnlyIfNotNull(instance._ValidationStateManager, x => x.TryGet(item), null), x => x.IsValidating = true, false);
						}

						//a one-parameter validator that names several properties runs once for each of them
						foreach (var args in propsInPos.Length > this.Method.GetParameters().Length ? propsInPos.Select(x => new[] { x }) : new[] { propsInPos })
						{
							await (Task)Method.Invoke(instance, args);
						}

						foreach (var item in propsInPos.OfType<IDataValidationScope>().Select(x => x.PropertyName))
						{
							Conditional.OnlyIfNotNull(Conditional.OnlyIfNotNull(instance._ValidationStateManager, x => x.TryGet(item), null), x => x.IsValidating = false, false);
						}
					}
					catch(Exception ex)
					{
						foreach(var item in propsInPos.OfType<IDataValidationScope>())
						{
							item.Error(ex.ToString());
						}
					}
				}

				/// <summary>
				/// async void: nothing can await it. Failures are turned into an Error holding the
				/// exception text on each scope involved, which then reaches the host's result
				/// lists.
				/// </summary>
				private async void InvokeWithScopesAsyncActual(Basis instance, IDictionary<PropertyMetadata, IDataValidationScope> scopes, IEnumerable<PropertyMetadata> positions)
				{
					var propsInPos = positions.Select(prop => prop == null ? Type.Missing : (object)scopes[prop]).ToArray();
					try
					{
						foreach (var item in propsInPos.OfType<IDataValidationScope>().Select(x => x.PropertyName))
						{
							Conditional.OnlyIfNotNull(Conditional.OnlyIfNotNull(instance._ValidationStateManager, x => x.TryGet(item), null), x => x.IsValidating = true, false);
						}

						await (Task)Method.Invoke(instance, positions.Select(prop => prop == null ? Type.Missing : (object)scopes[prop]).ToArray());

						foreach (var item in propsInPos.OfType<IDataValidationScope>().Select(x => x.PropertyName))
						{
							Conditional.OnlyIfNotNull(Conditional.OnlyIfNotNull(instance._ValidationStateManager, x => x.TryGet(item), null), x => x.IsValidating = false, false);
						}
					}
					catch (Exception ex)
					{
						foreach (var item in propsInPos.OfType<IDataValidationScope>())
						{
							item.Error(ex.ToString());
						}
					}
				}

				/// <summary>
				/// The Meta whose properties this validator was bound to during construction.
				/// </summary>
				public Meta OwnerMetadata { get; }
			}
		}
		#endregion
	}
}
