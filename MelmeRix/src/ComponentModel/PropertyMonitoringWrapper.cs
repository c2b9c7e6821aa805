/*
 * Relays PropertyChanged from a replaceable target object, so subscribers don't have to
 * resubscribe when the target changes. Assigning Instance moves the internal handler from the old
 * object to the new one and raises InstanceChanged. While IsSuspended is true, relayed notices and
 * InstanceChanged are dropped, but the handler is still moved.
 */
using System;
using System.ComponentModel;

namespace MelmeRix.ComponentModel
{
    public class PropertyMonitoringWrapper<T>
        where T : class, INotifyPropertyChanged
    {
        private T _Instance;

        public PropertyMonitoringWrapper()
        {
        }

        public PropertyMonitoringWrapper(T instance)
        {
            Instance = instance;
        }

        public T Instance
        {
            get { return _Instance; }
            set
            {
                // The handler must leave the old object before the field changes; otherwise the
                // old object would keep forwarding its changes through this wrapper.
                if (_Instance != null)
                    _Instance.PropertyChanged -= OnInstancePropertyChanged;

                _Instance = value;

                if (_Instance != null)
                    _Instance.PropertyChanged += OnInstancePropertyChanged;

                if (!IsSuspended)
                    InstanceChanged?.Invoke(this, new EventArgs<T>(_Instance));
            }
        }

        private void OnInstancePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsSuspended)
                return;

            // The original sender is passed on, so handlers see the wrapped object rather than the
            // wrapper.
            PropertyChanged?.Invoke(sender, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<EventArgs<T>> InstanceChanged;

        public bool IsSuspended { get; set; }
    }
}
