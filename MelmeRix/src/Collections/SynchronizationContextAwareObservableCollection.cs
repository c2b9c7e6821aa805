/*
 * An obsolete ObservableCollection whose CollectionChanged event goes through a
 * SynchronizationContext chosen at construction, by default the one AsyncOperationManager reports
 * for the constructing thread. Each change event is posted to that context unless
 * RaiseCollectionChangedOnCurrentThread is set. In that case, handlers run synchronously on the
 * thread making the change. PropertyChanged keeps the base behaviour and is raised on the changing
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using JetBrains.Annotations;

namespace MelmeRix.Collections
{
    [Obsolete("Use ThreadAwareObservableCollection instead.")]
    public class SynchronizationContextAwareObservableCollection<T> : ObservableCollection<T>
    {
        private readonly SynchronizationContext _SynchronizationContext;

        public SynchronizationContextAwareObservableCollection() : this(AsyncOperationManager.SynchronizationContext)
        {
            
        }

        public SynchronizationContextAwareObservableCollection(List<T> list) : this(list,
            AsyncOperationManager.SynchronizationContext)
        {
            
        }

        public SynchronizationContextAwareObservableCollection([NotNull]IEnumerable<T> collection) : this(collection,
            AsyncOperationManager.SynchronizationContext)
        {
            
        }

        public SynchronizationContextAwareObservableCollection(SynchronizationContext synchronizationContext)
        {
            _SynchronizationContext = synchronizationContext;
        }

        public SynchronizationContextAwareObservableCollection(List<T> list,
            SynchronizationContext synchronizationContext) : base(list)
        {
            _SynchronizationContext = synchronizationContext;
        }

        public SynchronizationContextAwareObservableCollection([NotNull] IEnumerable<T> collection,
            SynchronizationContext synchronizationContext) : base(collection)
        {
            _SynchronizationContext = synchronizationContext;
        }

        /// <summary>
        /// Read on every change, so it can be switched at any time.
        /// </summary>
        public bool RaiseCollectionChangedOnCurrentThread { get; set; }

        /// <summary>
        /// Because the event is overridden, subscribers attach here, and OnCollectionChanged reads
        /// this event rather than the base one.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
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
                        // The same event args object is handed over. By the time the handler runs,
                        // the collection may have changed further.
                        _SynchronizationContext.Post(state => handler(this, e), null);
                    }
                }
            }
        }
    }
}
