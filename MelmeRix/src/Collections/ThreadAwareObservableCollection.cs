/*
 * An ObservableCollection that routes CollectionChanged through a pluggable synchronizer, plus a
 * read-only companion type that carries the same observable-list interfaces. The synchronizer is
 * fixed at construction, taken from an explicit provider or, if none is given, from the global
 * ThreadAwareObservableCollectionSynchronization.Provider.Current. DeferNotifications suppresses
 * change events until the returned object is disposed, then raises a single Reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using JetBrains.Annotations;
using MelmeRix.Delegates;

namespace MelmeRix.Collections
{
    public class ThreadAwareObservableCollection<T> : ObservableCollection<T>, IObservableList, IObservableList<T>
    {
        private readonly IObservableCollectionSynchronizer _Synchronizer;
        /// <summary>
        /// Created lazily, so the read-only wrapper exists only once requested; after that, the
        /// same instance is reused.
        /// </summary>
        private readonly Lazy<ReadOnlyObservableCollectionEx<T>> _ReadOnly;

        public ThreadAwareObservableCollection(
            IObservableCollectionSynchronizationProvider synchronizationProvider = null)
        {
            // Create(this) runs inside the constructor, so a provider that captures a context
            // captures the constructing thread's.
            _Synchronizer = (synchronizationProvider ?? ThreadAwareObservableCollectionSynchronization.Provider.Current)
                .Create(this);
            _ReadOnly = new Lazy<ReadOnlyObservableCollectionEx<T>>(() => new ReadOnlyObservableCollectionEx<T>(this));
        }

        public ThreadAwareObservableCollection(List<T> list,
            IObservableCollectionSynchronizationProvider synchronizationProvider = null) : base(list)
        {
            _Synchronizer = (synchronizationProvider ?? ThreadAwareObservableCollectionSynchronization.Provider.Current)
                .Create(this);
            _ReadOnly = new Lazy<ReadOnlyObservableCollectionEx<T>>(() => new ReadOnlyObservableCollectionEx<T>(this));
        }

        public ThreadAwareObservableCollection([NotNull] IEnumerable<T> collection,
            IObservableCollectionSynchronizationProvider synchronizationProvider = null) : base(collection)
        {
            _Synchronizer = (synchronizationProvider ?? ThreadAwareObservableCollectionSynchronization.Provider.Current)
                .Create(this);
            _ReadOnly = new Lazy<ReadOnlyObservableCollectionEx<T>>(() => new ReadOnlyObservableCollectionEx<T>(this));
        }

        /// <summary>
        /// When true, handlers run synchronously on the changing thread and the synchronizer is
        /// bypassed.
        /// </summary>
        public bool RaiseCollectionChangedOnCurrentThread { get; set; }

        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        private bool _IsDeferringNotifications;
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // While deferring, individual change events are dropped rather than queued. Only
            // CollectionChanged is affected; PropertyChanged from the base class still fires.
            if (_IsDeferringNotifications)
            {
                return;
            }
            
            using (BlockReentrancy())
            {
                var handler = CollectionChanged;
                if (handler != null)
                {
                    if (RaiseCollectionChangedOnCurrentThread)
                    {
                        handler(this, e);
                    }
                    else
                    {
                        _Synchronizer.ThreadSafeRaise(this, handler, e);
                    }
                }
            }
        }

        public IDisposable DeferNotifications()
        {
            _IsDeferringNotifications = true;
            // The action passed to DeferredAction clears the flag and calls OnCollectionChanged
            // with Reset, so listeners re-read the collection once. That Reset goes through the
            // synchronizer like any other change.
            return new DeferredAction(() =>
            {
                _IsDeferringNotifications = false;
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            });
        }

        [CollectionAccess(CollectionAccessType.ReadAccess)]
        public ReadOnlyObservableCollectionEx<T> DefaultReadOnlyInstance => _ReadOnly.Value;
    }

    /// <summary>
    /// Exposes an ObservableCollection read-only while implementing IObservableList and
    /// IObservableList&lt;T&gt;, so it can be used wherever those interfaces are expected.
    /// </summary>
    public class ReadOnlyObservableCollectionEx<T> : ReadOnlyObservableCollection<T>, IObservableList, IObservableList<T>
    {
        public ReadOnlyObservableCollectionEx([NotNull] ObservableCollection<T> list) : base(list)
        {
        }
    }
}
