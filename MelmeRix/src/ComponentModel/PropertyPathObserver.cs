/*
 * Watches a dotted property path on an object graph and tells a listener whenever any link along
 * it changes. The constructor turns the path into a linked list of prototypes: one property
 * prototype per segment, plus a collection prototype after each segment ending in "[*]". AttachTo
 * builds a live chain that mirrors it: a PathObserver root, property observers hooked to
 * PropertyChanged, and collection observers hooked to CollectionChanged that fan out one successor
 * per item. When a watched link changes, its observer rebuilds the chain below it and bubbles the
 * notice up to the root, which passes Tag to the listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using MelmeRix.Linq;

namespace MelmeRix.ComponentModel
{
    /// <summary>
    /// Describes a path without watching anything. One instance can be attached to many roots, and
    /// each AttachTo call builds its own chain that shares only the prototypes and Tag.
    /// </summary>
    public class PropertyPathObserver
    {
        public object Tag { get; }

        public PropertyPathObserver(string path, object tag = null)
        {
            Tag = tag;

            IChangeObserverPrototype prototype = null;
            // For example, "Items[*].Name" gives Items (property), then Items (collection), then
            // Name (property). The "[*]" suffix is cut off by its three characters, and a null
            // path throws at Split.
            foreach (var part in path
                .Split('.')
                .Select(part => part.EndsWith("[*]")
                    ? new { PropertyName = part.Substring(0, part.Length - 3), IsCollection = true }
                    : new { PropertyName = part, IsCollection = false }))
            {
                PropertyChangeObserverPrototype next = new PropertyChangeObserverPrototype(part.PropertyName);
                // The first prototype becomes the head of the list, and each later one is appended
                // to the current tail.
                if (prototype == null)
                    Successor = next;
                else
                    prototype.Successor = next;
                prototype = next;

                if (part.IsCollection)
                {
                    CollectionChangeObserverPrototype collectionPrototype = new CollectionChangeObserverPrototype(part.PropertyName);
                    prototype.Successor = collectionPrototype;
                    prototype = collectionPrototype;
                }
            }
        }

        private IChangeObserverPrototype Successor { get; }

        /// <summary>
        /// Disposing the returned handle unhooks every event subscribed along the chain. The
        /// listener is held only weakly, so the caller must keep it alive elsewhere.
        /// </summary>
        public IDisposable AttachTo(object instance, IPropertyPathChangeListener listener)
        {
            return new PathObserver(this, instance, listener);
        }

        public IDisposable AttachTo(object instance, Action<object> listener)
        {
            return new PathObserver(this, instance, new DelegatePropertyPathChangeListener(listener));
        }

        internal class DelegatePropertyPathChangeListener : IPropertyPathChangeListener
        {
            private readonly Action<object> _Delegate;

            public DelegatePropertyPathChangeListener(Action<object> @delegate)
            {
                _Delegate = @delegate;
            }

            public void Changed(object tag)
            {
                _Delegate(tag);
            }
        }

        internal class PathObserver : IChangeObserver
        {
            private readonly PropertyPathObserver _Prototype;
            /// <summary>
            /// Weak, so an attached chain does not keep its listener alive; once the listener is
            /// collected, changes are simply not delivered.
            /// </summary>
            private readonly WeakReference<IPropertyPathChangeListener> _Listener;
            // A listener made from a delegate in AttachTo has no other owner, so it is held here.
            private readonly DelegatePropertyPathChangeListener _DelegateListener;

            private WeakReference<object> _Instance;

            public PathObserver(PropertyPathObserver prototype, object instance, IPropertyPathChangeListener listener)
            {
                _Prototype = prototype;
                _Listener = new WeakReference<IPropertyPathChangeListener>(listener);
                _DelegateListener = listener as DelegatePropertyPathChangeListener;
                AttachTo(instance);
            }

            ~PathObserver()
            {
                Dispose(false);
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(bool isDisposing)
            {
                // Clearing Successor after the first call makes repeated Dispose calls do nothing.
                if (Successor == null)
                    return;

                Successor.Dispose();
                Successor = null;
            }

            public object Instance
            {
                get { return _Instance.GetTargetOrDefault(); }
                private set
                {
                    if (_Instance == null)
                        _Instance = new WeakReference<object>(value);
                    else _Instance.SetTarget(value);
                }
            }

            public IChangeObserver Predecessor => null;

            public IChangeObserver Successor { get; set; }

            /// <summary>
            /// Re-pointing the root disposes the old chain and then builds a new one from the first
            /// prototype. The result tells whether the new chain attached.
            /// </summary>
            public bool AttachTo(object predecessorValue)
            {
                Instance = predecessorValue;

                Successor?.Dispose();

                if (_Prototype.Successor.CreateInstance(this, predecessorValue, out var instance))
                {
                    Successor = instance;

                    return true;
                }

                return false;
            }

            public void BubbleUpChangeNotification()
            {
                // Reached from the first observer in the chain; the path's Tag goes to the
                // listener only if it is still alive.
                _Listener.DoIfTargetExists(x => x.Changed(_Prototype.Tag));
            }
        }

        internal class PropertyChangeObserverPrototype : IChangeObserverPrototype
        {
            public PropertyChangeObserverPrototype(string propertyName)
            {
                PropertyName = propertyName;
            }

            public string PropertyName { get; }
            public IChangeObserverPrototype Successor { get; set; }

            /// <summary>
            /// The observer is handed back through the out parameter even when AttachTo fails, so
            /// the caller can dispose it.
            /// </summary>
            public bool CreateInstance(IChangeObserver predecessor, object instance, out IChangeObserver observer)
            {
                observer = new PropertyChangeObserver(this, predecessor);
                return observer.AttachTo(instance);
            }
        }

        /// <summary>
        /// Watches one segment: hooks PropertyChanged on the object that owns the property and
        /// keeps a successor observing that property's current value.
        /// </summary>
        internal class PropertyChangeObserver : IChangeObserver
        {
            private readonly PropertyChangeObserverPrototype _Prototype;
            private IChangeObserver _Successor;
            /// <summary>
            /// Weak reference to the owner. While hooked, the owner's event keeps this observer
            /// alive, not the other way round.
            /// </summary>
            private WeakReference<object> _Instance;
            /// <summary>
            /// Looked up on the owner's runtime type, public or not, at each attach. It is null
            /// when the owner is null or has no such property, and then GetValue returns null.
            /// </summary>
            private PropertyInfo _LatestPropertyInfo;

            public PropertyChangeObserver(PropertyChangeObserverPrototype prototype, IChangeObserver predecessor)
            {
                _Prototype = prototype;
                Predecessor = predecessor;
            }

            ~PropertyChangeObserver()
            {
                Dispose(false);
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected void Dispose(bool isDisposing)
            {
                UnhookPropertyChanged();
                DisposeSuccessor();
            }

            private void DisposeSuccessor()
            {
                if (_Successor == null)
                    return;

                _Successor.Dispose();
                _Successor = null;
            }

            private void HookPropertyChanged()
            {
                if (Instance is INotifyPropertyChanged npc)
                    npc.PropertyChanged += OnInstancePropertyChanged;
            }

            private void UnhookPropertyChanged()
            {
                if (Instance is INotifyPropertyChanged npc)
                    npc.PropertyChanged -= OnInstancePropertyChanged;
            }

            private void OnInstancePropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Only the watched name counts. An event with another name, or a null or empty
                // name meaning all properties, is ignored.
                if (e.PropertyName != _Prototype.PropertyName)
                    return;

                // The property may now hold a different object, so the successor is moved to it
                // before the listener hears of the change.
                ReattachSuccessor();

                Predecessor.BubbleUpChangeNotification();
            }

            private object GetValue()
            {
                object instance = Instance;
                if (instance == null || _LatestPropertyInfo == null)
                    return null;

                return _LatestPropertyInfo.GetValue(instance);
            }

            public object Instance
            {
                get { return _Instance?.GetTargetOrDefault(); }
                private set
                {
                    if (_Instance == null)
                        _Instance = new WeakReference<object>(value);
                    else _Instance.SetTarget(value);
                }
            }

            public IChangeObserver Predecessor { get; }

            public IChangeObserver Successor
            {
                get { return _Successor; }
                set { _Successor = value; }
            }

            /// <summary>
            /// Unhook must run before Instance is replaced, because it reads Instance to find the
            /// object to detach from.
            /// </summary>
            public bool AttachTo(object newInstance)
            {
                UnhookPropertyChanged();
                Instance = newInstance;

                HookPropertyChanged();

                _LatestPropertyInfo = null;
                if (newInstance != null)
                    _LatestPropertyInfo = newInstance.GetType().GetProperty(
                        _Prototype.PropertyName,
                        BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic);

                // A null result (no further segment, or a value that cannot be observed) counts as
                // success; only an explicit false from below makes the attach fail.
                return ReattachSuccessor() != false;
            }

            public void BubbleUpChangeNotification()
            {
                Predecessor?.BubbleUpChangeNotification();
            }

            /// <summary>
            /// Returns null when there is nothing to observe below this segment, true when a
            /// successor is attached, and false when it failed and was disposed. For "A.B", after A
            /// changes to a new object, the existing B observer is re-pointed to that object rather
            /// than rebuilt.
            /// </summary>
            private bool? ReattachSuccessor()
            {
                if (_Prototype.Successor == null)
                    return null;

                object instance = GetValue();
                // A value that does not raise PropertyChanged ends the chain here, so for a "[*]"
                // segment the collection itself must implement INotifyPropertyChanged, as
                // ObservableCollection<T> does.
                if (!(instance is INotifyPropertyChanged npc))
                {
                    DisposeSuccessor();
                    return null;
                }

                if (_Successor != null)
                {
                    if (_Successor.AttachTo(npc))
                        return true;

                    DisposeSuccessor();
                    return false;
                }

                // The out argument writes straight into _Successor, so an observer that failed to
                // attach is still reachable by DisposeSuccessor.
                if (_Prototype.Successor.CreateInstance(this, instance, out _Successor))
                    return true;

                DisposeSuccessor();
                return false;
            }
        }

        internal class CollectionChangeObserverPrototype : IChangeObserverPrototype
        {
            public CollectionChangeObserverPrototype(string propertyName)
            {
                PropertyName = propertyName;
            }

            public string PropertyName { get; private set; }
            public IChangeObserverPrototype Successor { get; set; }

            public bool CreateInstance(IChangeObserver predecessor, object instance, out IChangeObserver observer)
            {
                observer = new CollectionChangeObserver(this, predecessor);
                return observer.AttachTo(instance);
            }
        }

        /// <summary>
        /// Watches a collection value: hooks CollectionChanged and keeps one successor observer per
        /// item, each built from the next prototype.
        /// </summary>
        internal class CollectionChangeObserver : IChangeObserver
        {
            private readonly CollectionChangeObserverPrototype _Prototype;
            /// <summary>
            /// Null when there is no next segment or no item is observed; the list is recreated
            /// when items arrive.
            /// </summary>
            private List<IChangeObserver> _Successors;

            private WeakReference<object> _Instance;

            public CollectionChangeObserver(CollectionChangeObserverPrototype prototype, IChangeObserver predecessor)
            {
                _Prototype = prototype;
                Predecessor = predecessor;
            }

            ~CollectionChangeObserver()
            {
                Dispose(false);
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected void Dispose(bool isDisposing)
            {
                UnhookCollectionChanged();
                DisposeSuccessors();
            }

            private void DisposeSuccessors()
            {
                if (_Successors == null)
                    return;

                foreach (IChangeObserver successor in _Successors.ToArray())
                    successor.Dispose();

                _Successors = null;
            }

            /// <summary>
            /// Items are matched by reference against each successor's Instance, and only the first
            /// match is removed. An item listed twice therefore loses one of its two observers for
            /// each removal reported.
            /// </summary>
            private void DisposeSuccessor(object successorInstance)
            {
                List<IChangeObserver> successors = _Successors;
                if (successors == null)
                    return;

                successors.FirstOrDefault(x => x.Instance == successorInstance)
                          .OnlyIfNotNull(x =>
                          {
                              x.Dispose();
                              _Successors.Remove(x);
                          });
            }

            private void HookCollectionChanged()
            {
                if (Instance is INotifyCollectionChanged npcc)
                    npcc.CollectionChanged += OnInstanceCollectionChanged;
            }

            private void UnhookCollectionChanged()
            {
                if (Instance is INotifyCollectionChanged npcc)
                    npcc.CollectionChanged -= OnInstanceCollectionChanged;
            }

            private void OnInstanceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // Reset carries no item lists, so every item's observer is rebuilt from the
                // current contents.
                if (e.Action == NotifyCollectionChangedAction.Reset)
                    ReattachSuccessor();

                // Move and Replace report items in both lists, so old observers are disposed and
                // new ones built; a moved item ends up observed again.
                if (e.OldItems != null && e.OldItems.Count > 0)
                {
                    foreach (object oldItem in e.OldItems)
                        DisposeSuccessor(oldItem);
                }

                if (_Prototype.Successor != null && e.NewItems != null && e.NewItems.Count > 0)
                {
                    // The list is null after attaching to an empty collection, so it is created
                    // here before the first add.
                    if (_Successors == null)
                        _Successors = new List<IChangeObserver>();

                    foreach (object newItem in e.NewItems)
                    {
                        if (_Prototype.Successor.CreateInstance(this, newItem, out var observer))
                            _Successors.Add(observer);
                        else
                            observer.Dispose();
                    }
                }

                // Every collection change is reported, even without a next segment, so a path
                // ending in "Items[*]" fires on each add or remove.
                Predecessor.BubbleUpChangeNotification();
            }

            public object Instance
            {
                get { return _Instance?.GetTargetOrDefault(); }
                private set
                {
                    if (_Instance == null)
                        _Instance = new WeakReference<object>(value);
                    else _Instance.SetTarget(value);
                }
            }

            public IChangeObserver Predecessor { get; }

            public bool AttachTo(object newInstance)
            {
                UnhookCollectionChanged();
                Instance = newInstance;

                HookCollectionChanged();

                return ReattachSuccessor() != false;
            }

            public void BubbleUpChangeNotification()
            {
                if (Predecessor != null)
                    Predecessor.BubbleUpChangeNotification();
            }

            /// <summary>
            /// Returns null for a trailing "[*]", false when the value is not enumerable, and true
            /// otherwise, including for an empty collection.
            /// </summary>
            private bool? ReattachSuccessor()
            {
                if (_Prototype.Successor == null)
                    return null;

                DisposeSuccessors();

                IEnumerable instance = Instance as IEnumerable<object> ?? Instance as IEnumerable;
                if (instance == null)
                    return false;

                _Successors = new List<IChangeObserver>();
                bool wasAttached = false;

                foreach (object item in instance)
                {
                    if (_Prototype.Successor.CreateInstance(this, item, out var observer))
                    {
                        _Successors.Add(observer);
                        wasAttached = true;
                    }
                    else observer.Dispose();
                }

                // If no item could be observed, the list goes back to null, but the attach still
                // counts as successful.
                if (!wasAttached)
                    DisposeSuccessors();

                return true;
            }
        }

        /// <summary>
        /// Contract for the live chain: AttachTo points an observer at a new value and rebuilds
        /// what lies below it, and BubbleUpChangeNotification follows Predecessor links up to the
        /// root.
        /// </summary>
        internal interface IChangeObserver : IDisposable
        {
            object Instance { get; }
            IChangeObserver Predecessor { get; }
            bool AttachTo(object predecessorValue);
            void BubbleUpChangeNotification();
        }

        /// <summary>
        /// A link of the parsed path, shared by every chain built from it; CreateInstance builds a
        /// live observer for one value and reports whether it attached.
        /// </summary>
        internal interface IChangeObserverPrototype
        {
            IChangeObserverPrototype Successor { get; set; }

            bool CreateInstance(IChangeObserver predecessor, object instance, out IChangeObserver observer);
        }
    }
}
