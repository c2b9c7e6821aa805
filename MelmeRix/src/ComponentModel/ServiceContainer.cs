/*
 * Maps service types to Lazy entries in a concurrent dictionary and resolves them on lookup. Use
 * stores an existing instance, while Register stores a factory that builds TImpl on the first
 * lookup. Both put one shared Lazy under every listed type, so all of those types resolve to the
 * same object. A later registration for a type replaces the earlier one. The IServiceContainer
 * members accept only types assignable to TMarker, silently skip the rest, and ignore promote.
 */
using System;
using System.ComponentModel.Design;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using MelmeRix.Linq;

namespace MelmeRix.ComponentModel
{

    public class ServiceContainer<TMarker> : IServiceContainer
    {

        /// <summary>
        /// Several keys may point at the same Lazy object; that sharing is what lets one instance
        /// answer for many service types.
        /// </summary>
        readonly IDictionary<Type, Lazy<TMarker>> _Services;

        public ServiceContainer()
        {
            // ConcurrentDictionary lets registrations and lookups run from different threads.
            _Services = new ConcurrentDictionary<Type, Lazy<TMarker>>();
        }


        /// <summary>
        /// Reading Value is what runs a Register or callback factory, so the first lookup of such a
        /// type constructs the service.
        /// </summary>
        public TMarker Get(Type type)
        {
            return _Services.GetValueOrDefault(type).OnlyIfNotNull(x => x.Value);
        }

        /// <summary>
        /// Looks up by typeof(TSrv) only; an object registered under another key is not found here
        /// even if it implements TSrv.
        /// </summary>
        public TSrv Get<TSrv>() where TSrv : TMarker
        {
            return _Services.GetValueOrDefault(typeof(TSrv)).OnlyIfNotNull(x => (TSrv)x.Value);
        }


        /// <summary>
        /// Example with TMarker IService: IFoo deriving from IService gives true, while IService
        /// itself and IDisposable both give false.
        /// </summary>
        static Boolean IsServiceInterfaceType(Type interfaceType)
        {

            var markerType = typeof(TMarker);

            // Excluding the marker keeps Use<TImpl> from keying every service under TMarker, where
            // later registrations would overwrite each other.
            return interfaceType != markerType && markerType.IsAssignableFrom(interfaceType);

        }

        /// <summary>
        /// Registers under TImpl and each of its interfaces that pass IsServiceInterfaceType.
        /// Example: class Foo : IFoo, IDisposable, with IFoo deriving from IService, becomes
        /// reachable as IFoo and as Foo, but not as IDisposable or IService.
        /// </summary>
        public void Use<TImpl>(TImpl serviceInstance) where TImpl : TMarker
        {

            // Value just hands back the given instance; nothing is constructed.
            var containedService = new Lazy<TMarker>(() => serviceInstance);

            // TImpl itself is added to the interface list before filtering, so a class type can be
            // a key too.
            foreach (var interfaceType in typeof(TImpl).GetInterfaces().Append(typeof(TImpl)).Where(IsServiceInterfaceType))
            {
                _Services[interfaceType] = containedService;
            }
        }

        /// <summary>
        /// Keys only the one listed type; unlike Use&lt;TImpl&gt;, neither TImpl nor its other
        /// interfaces are scanned.
        /// </summary>
        public void Use<TImpl, TSrv1>(TImpl serviceInstance)
            where TImpl : TSrv1
            where TSrv1 : TMarker
        {
            var containedService = new Lazy<TMarker>(() => serviceInstance);

            // Indexer assignment replaces any entry already stored under this type.
            _Services[typeof(TSrv1)] = containedService;

        }

        /// <summary>
        /// Both types get the same Lazy, so lookups through TSrv1 and TSrv2 return one object.
        /// </summary>
        public void Use<TImpl, TSrv1, TSrv2>(TImpl serviceInstance)
            where TImpl : TSrv1, TSrv2
            where TSrv1 : TMarker
            where TSrv2 : TMarker
        {
            var containedService = new Lazy<TMarker>(() => serviceInstance);

            _Services[typeof(TSrv1)] = containedService;
            _Services[typeof(TSrv2)] = containedService;

        }

        /// <summary>
        /// Three keys share one entry; the overloads up to eight types follow the same pattern.
        /// </summary>
        public void Use<TImpl, TSrv1, TSrv2, TSrv3>(TImpl serviceInstance)
            where TImpl : TSrv1, TSrv2, TSrv3
            where TSrv1 : TMarker
            where TSrv2 : TMarker
            where TSrv3 : TMarker
        {
            var containedService = new Lazy<TMarker>(() => serviceInstance);

            _Services[typeof(TSrv1)] = containedService;
            _Services[typeof(TSrv2)] = containedService;
            _Services[typeof(TSrv3)] = containedService;

        }

        public void Use<TImpl, TSrv1, TSrv2, TSrv3, TSrv4>(TImpl serviceInstance)
            where TImpl : TSrv1, TSrv2, TSrv3, TSrv4
            where TSrv1 : TMarker
            where TSrv2 : TMarker
            where TSrv3 : TMarker
            where TSrv4 : TMarker
        {
            var containedService = new Lazy<TMarker>(() => serviceInstance);

            _Services[typeof(TSrv1)] = containedService;
            _Services[typeof(TSrv2)] = containedService;
            _Services[typeof(TSrv3)] = containedService;
            _Services[typeof(TSrv4)] = containedService;

        }

        public void Use<TImpl, TSrv1, TSrv2, TSrv3, TSrv4, TSrv5>(TImpl serviceInstance)
            where TImpl : TSrv1, TSrv2, TSrv3, TSrv4, TSrv5
            where TSrv1 : TMarker
            where TSrv2 : TMarker
            where TSrv3 : TMarker
            where TSrv4 : TMarker
            where TSrv5 : TMarker
        {
            var containedService = new Lazy<TMarker>(() => serviceInstance);

            _Services[typeof(TSrv1)] = containedService;
            _Services[typeof(TSrv2)] = containedService;
            _Services[typeof(TSrv3)] = containedService;
            _Services[typeof(TSrv4)] = containedService;
            _Services[typeof(TSrv5)] = containedService;

        }

        public void Use<TImpl, TSrv1, TSrv2, TSrv3, TSrv4, TSrv5, TSrv6>(TImpl serviceInstance)
            where TImpl : TSrv1, TSrv2, TSrv3, TSrv4, TSrv5, TSrv6
            where TSrv1 : TMarker
            where TSrv2 : TMarker
            where TSrv3 : TMarker
            where TSrv4 : TMarker
            where TSrv5 : TMarker
            where TSrv6 : TMarker
        {
            var containedService = new Lazy<TMarker>(() => serviceInstance);

            _Services[typeof(TSrv1)] = containedService;
            _Services[typeof(TSrv2)] = containedService;
            _Services[typeof(TSrv3)] = containedService;
            _Services[typeof(TSrv4)] = containedService;
            _Services[typeof(TSrv5)] = containedService;
            _Services[typeof(TSrv6)] = containedService;

        }

        public void Use<TImpl, TSrv1, TSrv2, TSrv3, TSrv4, TSrv5, TSrv6, TSrv7>(TImpl serviceInstance)
            where TImpl : TSrv1, TSrv2, TSrv3, TSrv4, TSrv5, TSrv6, TSrv7
            where TSrv1 : TMarker
            where TSrv2 : TMarker
            where TSrv3 : TMarker
            where TSrv4 : TMarker
            where TSrv5 : TMarker
            where TSrv6 : TMarker
            where TSrv7 : TMarker
        {
            var containedService = new Lazy<TMarker>(() => serviceInstance);

            _Services[typeof(TSrv1)] = containedService;
            _Services[typeof(TSrv2)] = containedService;
            _Services[typeof(TSrv3)] = containedService;
            _Services[typeof(TSrv4)] = containedService;
            _Services[typeof(TSrv5)] = containedService;
            _Services[typeof(TSrv6)] = containedService;
            _Services[typeof(TSrv7)] = containedService;

        }

        public void Use<TImpl, TSrv1, TSrv2, TSrv3, TSrv4, TSrv5, TSrv6, TSrv7, TSrv8>(TImpl serviceInstance)
            where TImpl : TSrv1, TSrv2, TSrv3, TSrv4, TSrv5, TSrv6, TSrv7, TSrv8
            where TSrv1 : TMarker
            where TSrv2 : TMarker
            where TSrv3 : TMarker
            where TSrv4 : TMarker
            where TSrv5 : TMarker
            where TSrv6 : TMarker
            where TSrv7 : TMarker
            where TSrv8 : TMarker
        {
            var containedService = new Lazy<TMarker>(() => serviceInstance);

            _Services[typeof(TSrv1)] = containedService;
            _Services[typeof(TSrv2)] = containedService;
            _Services[typeof(TSrv3)] = containedService;
            _Services[typeof(TSrv4)] = containedService;
            _Services[typeof(TSrv5)] = containedService;
            _Services[typeof(TSrv6)] = containedService;
            _Services[typeof(TSrv7)] = containedService;
            _Services[typeof(TSrv8)] = containedService;

        }

        /// <summary>
        /// Unlike Use, nothing is built now: TImpl's parameterless constructor runs on the first
        /// lookup of any listed type, and never runs if none is looked up.
        /// </summary>
        public void Register<TImpl, TSrv1>()
            where TImpl : TSrv1, new()
            where TSrv1 : TMarker
        {
            // Lazy's default mode runs the factory once even if lookups race, and later reads
            // return the cached object.
            var containedService = new Lazy<TMarker>(() => new TImpl());

            _Services[typeof(TSrv1)] = containedService;

        }

        /// <summary>
        /// Calling Get&lt;TSrv1&gt; after Get&lt;TSrv2&gt; yields the instance the first lookup
        /// built, not a second one.
        /// </summary>
        public void Register<TImpl, TSrv1, TSrv2>()
            where TImpl : TSrv1, TSrv2, new()
            where TSrv1 : TMarker
            where TSrv2 : TMarker
        {
            var containedService = new Lazy<TMarker>(() => new TImpl());

            _Services[typeof(TSrv1)] = containedService;
            _Services[typeof(TSrv2)] = containedService;

        }

        public void Register<TImpl, TSrv1, TSrv2, TSrv3>()
            where TImpl : TSrv1, TSrv2, TSrv3, new()
            where TSrv1 : TMarker
            where TSrv2 : TMarker
            where TSrv3 : TMarker
        {
            var containedService = new Lazy<TMarker>(() => new TImpl());

            _Services[typeof(TSrv1)] = containedService;
            _Services[typeof(TSrv2)] = containedService;
            _Services[typeof(TSrv3)] = containedService;

        }

        public void Register<TImpl, TSrv1, TSrv2, TSrv3, TSrv4>()
            where TImpl : TSrv1, TSrv2, TSrv3, TSrv4, new()
            where TSrv1 : TMarker
            where TSrv2 : TMarker
            where TSrv3 : TMarker
            where TSrv4 : TMarker
        {
            var containedService = new Lazy<TMarker>(() => new TImpl());

            _Services[typeof(TSrv1)] = containedService;
            _Services[typeof(TSrv2)] = containedService;
            _Services[typeof(TSrv3)] = containedService;
            _Services[typeof(TSrv4)] = containedService;

        }

        /// <summary>
        /// Five keys share one lazily built instance, as in the overloads above.
        /// </summary>
        public void Register<TImpl, TSrv1, TSrv2, TSrv3, TSrv4, TSrv5>()
            where TImpl : TSrv1, TSrv2, TSrv3, TSrv4, TSrv5, new()
            where TSrv1 : TMarker
            where TSrv2 : TMarker
            where TSrv3 : TMarker
            where TSrv4 : TMarker
            where TSrv5 : TMarker
        {
            var containedService = new Lazy<TMarker>(() => new TImpl());

            _Services[typeof(TSrv1)] = containedService;
            _Services[typeof(TSrv2)] = containedService;
            _Services[typeof(TSrv3)] = containedService;
            _Services[typeof(TSrv4)] = containedService;
            _Services[typeof(TSrv5)] = containedService;

        }

        public void Register<TImpl, TSrv1, TSrv2, TSrv3, TSrv4, TSrv5, TSrv6>()
            where TImpl : TSrv1, TSrv2, TSrv3, TSrv4, TSrv5, TSrv6, new()
            where TSrv1 : TMarker
            where TSrv2 : TMarker
            where TSrv3 : TMarker
            where TSrv4 : TMarker
            where TSrv5 : TMarker
            where TSrv6 : TMarker
        {
            var containedService = new Lazy<TMarker>(() => new TImpl());

            _Services[typeof(TSrv1)] = containedService;
            _Services[typeof(TSrv2)] = containedService;
            _Services[typeof(TSrv3)] = containedService;
            _Services[typeof(TSrv4)] = containedService;
            _Services[typeof(TSrv5)] = containedService;
            _Services[typeof(TSrv6)] = containedService;

        }

        public void Register<TImpl, TSrv1, TSrv2, TSrv3, TSrv4, TSrv5, TSrv6, TSrv7>()
            where TImpl : TSrv1, TSrv2, TSrv3, TSrv4, TSrv5, TSrv6, TSrv7, new()
            where TSrv1 : TMarker
            where TSrv2 : TMarker
            where TSrv3 : TMarker
            where TSrv4 : TMarker
            where TSrv5 : TMarker
            where TSrv6 : TMarker
            where TSrv7 : TMarker
        {
            var containedService = new Lazy<TMarker>(() => new TImpl());

            _Services[typeof(TSrv1)] = containedService;
            _Services[typeof(TSrv2)] = containedService;
            _Services[typeof(TSrv3)] = containedService;
            _Services[typeof(TSrv4)] = containedService;
            _Services[typeof(TSrv5)] = containedService;
            _Services[typeof(TSrv6)] = containedService;
            _Services[typeof(TSrv7)] = containedService;

        }

        /// <summary>
        /// Up to eight service types can share one lazily built TImpl.
        /// </summary>
        public void Register<TImpl, TSrv1, TSrv2, TSrv3, TSrv4, TSrv5, TSrv6, TSrv7, TSrv8>()
            where TImpl : TSrv1, TSrv2, TSrv3, TSrv4, TSrv5, TSrv6, TSrv7, TSrv8, new()
            where TSrv1 : TMarker
            where TSrv2 : TMarker
            where TSrv3 : TMarker
            where TSrv4 : TMarker
            where TSrv5 : TMarker
            where TSrv6 : TMarker
            where TSrv7 : TMarker
            where TSrv8 : TMarker
        {
            var containedService = new Lazy<TMarker>(() => new TImpl());

            _Services[typeof(TSrv1)] = containedService;
            _Services[typeof(TSrv2)] = containedService;
            _Services[typeof(TSrv3)] = containedService;
            _Services[typeof(TSrv4)] = containedService;
            _Services[typeof(TSrv5)] = containedService;
            _Services[typeof(TSrv6)] = containedService;
            _Services[typeof(TSrv7)] = containedService;
            _Services[typeof(TSrv8)] = containedService;

        }



        #region IServiceProvider Members

        /// <summary>
        /// Types outside TMarker's hierarchy return null without touching the dictionary. TMarker
        /// itself is allowed here, though Use&lt;TImpl&gt; never keys it.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            if (!typeof (TMarker).IsAssignableFrom(serviceType))
            {
                return null;
            }

            // An entry that is registered but never resolved is built here, the same as through
            // Get.
            return _Services.GetValueOrDefault(serviceType).OnlyIfNotNull(x => x.Value);
        }

        /// <summary>
        /// Silently drops a service type not assignable to TMarker, or an instance that is not a
        /// TMarker; the instance is not compared with serviceType itself.
        /// </summary>
        void IServiceContainer.AddService(Type serviceType, object serviceInstance)
        {
            if (!typeof(TMarker).IsAssignableFrom(serviceType))
            {
                return;
            }

            // Checked before storing, so the cast inside the Lazy always succeeds for the kept
            // instance.
            if (!(serviceInstance is TMarker))
            {
                return;
            }

            // Replaces any earlier entry for this type, including one shared with other keys;
            // those other keys keep the old entry.
            _Services[serviceType] = new Lazy<TMarker>(() => (TMarker) serviceInstance);
        }

        /// <summary>
        /// promote has no effect; this behaves like the two-argument overload.
        /// </summary>
        void IServiceContainer.AddService(Type serviceType, object serviceInstance, bool promote)
        {

            if (!typeof(TMarker).IsAssignableFrom(serviceType))
            {
                return;
            }

            if (!(serviceInstance is TMarker))
            {
                return;
            }

            _Services[serviceType] = new Lazy<TMarker>(() => (TMarker)serviceInstance);


        }

        /// <summary>
        /// The callback is stored, not called: it runs on the first lookup with this container and
        /// the requested type, and its result is cast to TMarker at that point.
        /// </summary>
        void IServiceContainer.AddService(Type serviceType, ServiceCreatorCallback callback)
        {

            if (!typeof(TMarker).IsAssignableFrom(serviceType))
            {
                return;
            }

            // Each lookup after the first gets the object the callback returned the first time.
            _Services[serviceType] = new Lazy<TMarker>(() => (TMarker)callback(this, serviceType));

        }

        /// <summary>
        /// promote is ignored, as in the instance overload.
        /// </summary>
        void IServiceContainer.AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
        {

            if (!typeof(TMarker).IsAssignableFrom(serviceType))
            {
                return;
            }

            _Services[serviceType] = new Lazy<TMarker>(() => (TMarker)callback(this, serviceType));

        }

        /// <summary>
        /// Removes just this key; other types registered with the same Lazy still resolve to the
        /// instance. Removing an absent type does nothing.
        /// </summary>
        void IServiceContainer.RemoveService(Type serviceType)
        {
            _Services.Remove(serviceType);
        }

        /// <summary>
        /// promote is ignored.
        /// </summary>
        void IServiceContainer.RemoveService(Type serviceType, bool promote)
        {
            _Services.Remove(serviceType);
        }

        #endregion
    }
}
