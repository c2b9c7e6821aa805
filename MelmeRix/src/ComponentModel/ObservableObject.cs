/*
 * Raises PropertyChanging and PropertyChanged for setters that go through Set. Set skips equal
 * values; otherwise it raises the changing notifications, stores the value, then raises the
 * changed ones. After each name-based event it calls a typed hook, so subclasses can see old and
 * new values. Event argument objects are cached per property name.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;

namespace MelmeRix.ComponentModel
{
    /// <summary>
    /// Base class to for objects that implement <see cref="INotifyPropertyChanged"/>.
    /// </summary>
    public abstract class ObservableObject : INotifyPropertyChanged, INotifyPropertyChanging
    {
        public event PropertyChangedEventHandler PropertyChanged;
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "") =>
                // ReSharper disable once ExplicitCallerInfoArgument
                OnPropertyChanged(__ChangedEventArgses.GetOrAdd(propertyName, _ => new PropertyChangedEventArgs(_)));

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);

        private static readonly ConcurrentDictionary<string, PropertyChangedEventArgs> __ChangedEventArgses =
            new ConcurrentDictionary<string, PropertyChangedEventArgs>();

        public event PropertyChangingEventHandler PropertyChanging;
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = "") =>
                // ReSharper disable once ExplicitCallerInfoArgument
                OnPropertyChanging(__ChangingEventArgses.GetOrAdd(propertyName, _ => new PropertyChangingEventArgs(_)));

        protected virtual void OnPropertyChanging(PropertyChangingEventArgs args) => PropertyChanging?.Invoke(this, args);

        private static readonly ConcurrentDictionary<string, PropertyChangingEventArgs> __ChangingEventArgses =
            new ConcurrentDictionary<string, PropertyChangingEventArgs>();

        [NotifyPropertyChangedInvocator("propertyName")]
        [ContractAnnotation("value:null => null; value:notnull => notnull")]
        protected virtual T Set<T>(ref T storage, T value, [CallerMemberName] string propertyName = "")
        {
            // Equality uses object.Equals, so value types are boxed; on a match no event fires and
            // the unchanged storage is returned.
            if (Equals(storage, value)) return storage;

            var oldValue = storage;
            OnPropertyChanging(propertyName);
            // Both changing calls run while storage still holds the old value. Setting 3 over 5
            // raises PropertyChanging, then OnPropertyChanging(name, 5, 3), stores the value,
            // raises PropertyChanged, then calls OnPropertyChanged(name, 5, 3).
            OnPropertyChanging(propertyName, oldValue, value);
            storage = value;
            OnPropertyChanged(propertyName);
            OnPropertyChanged(propertyName, oldValue, value);

            return storage;
        }

        protected virtual void OnPropertyChanging<T>(string propertyName, T oldValue, T newValue) { }

        protected virtual void OnPropertyChanged<T>(string propertyName, T oldValue, T newValue) { }
    }
}
