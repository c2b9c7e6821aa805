/*
 * An observable collection that also forwards PropertyChanged from each item through its own
 * ItemPropertyChanged event, with the item as sender. Subscriptions follow membership. The
 * constructors hook items supplied up front, and OnCollectionChanged unhooks OldItems and hooks
 * NewItems on every add, remove, replace or move. ClearItems unhooks everything first, because the
 * Reset event it raises lists no items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;

namespace MelmeRix.Collections
{
    public class PropertyMonitoringObservableCollection<T> : ThreadAwareObservableCollection<T>
        where T : INotifyPropertyChanged
    {
        public PropertyMonitoringObservableCollection(
            IObservableCollectionSynchronizationProvider synchronizationProvider = null) : base(
            synchronizationProvider)
        {
            // Runs after the base constructor has copied in the initial items, so those items are
            // subscribed to as well.
            HookItemPropertyChanged();
        }

        public PropertyMonitoringObservableCollection(List<T> list,
            IObservableCollectionSynchronizationProvider synchronizationProvider = null) : base(
            list, synchronizationProvider)
        {
            HookItemPropertyChanged();
        }

        public PropertyMonitoringObservableCollection([NotNull] IEnumerable<T> collection,
            IObservableCollectionSynchronizationProvider synchronizationProvider = null) : base(
            collection, synchronizationProvider)
        {
            HookItemPropertyChanged();
        }

        public event PropertyChangedEventHandler ItemPropertyChanged;

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemPropertyChanged.Raise(sender, e);
        }

        protected override void ClearItems()
        {
            UnhookItemPropertyChanged();
            base.ClearItems();
        }

        /// <summary>
        /// Hooks are adjusted before the base call, which may return early while notifications are
        /// deferred, so tracking stays correct even then. A Move lists the same item in OldItems
        /// and NewItems, so it is unhooked and then hooked again, leaving one subscription.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            UnhookItemPropertyChanged(e.OldItems);
            HookItemPropertyChanged(e.NewItems);
            base.OnCollectionChanged(e);
        }

        private void HookItemPropertyChanged()
        {
            HookItemPropertyChanged(this);
        }

        private void HookItemPropertyChanged(IEnumerable items)
        {
            // OfType<T> skips entries that aren't T, nulls included, so null items are never
            // subscribed to.
            HookItemPropertyChanged(items?.OfType<T>());
        }

        private void HookItemPropertyChanged(IEnumerable<T> items)
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    // An item present twice is hooked twice and raises ItemPropertyChanged twice
                    // per change; each removal undoes one of those subscriptions.
                    item.PropertyChanged += OnItemPropertyChanged;
                }
            }
        }

        private void UnhookItemPropertyChanged()
        {
            UnhookItemPropertyChanged(this);
        }

        private void UnhookItemPropertyChanged(IEnumerable items)
        {
            UnhookItemPropertyChanged(items?.OfType<T>());
        }


        private void UnhookItemPropertyChanged(IEnumerable<T> items)
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    item.PropertyChanged -= OnItemPropertyChanged;
                }
            }
        }
    }
}
