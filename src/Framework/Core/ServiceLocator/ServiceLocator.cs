namespace Pelsara.Framework.Core.ServiceLocator
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Object = UnityEngine.Object;

    /// <summary>
    ///   The game's service locator. A service is registered under a key type (and optionally an id) as a type to
    ///   build on first request, a prefab to instantiate on first request, or a ready instance. Keys are exact types:
    ///   a service is found only under the type it was registered with.
    /// </summary>
    public class ServiceLocator : IServiceLocator
    {
        private static readonly ServiceLocator instance = new ServiceLocator();

        private readonly Dictionary<(Type, object), Registration> registrations = new Dictionary<(Type, object), Registration>();
        private readonly Dictionary<Type, Registration> nullServices = new Dictionary<Type, Registration>();
        private readonly Dictionary<Type, object> lastResolved = new Dictionary<Type, object>();
        private readonly Dictionary<Type, List<Action>> waiting = new Dictionary<Type, List<Action>>();

        private ServiceLocator()
        {
        }

        /// <summary>
        ///   The one locator every caller and every <see cref="ServiceReference{T}"/> uses.
        /// </summary>
        public static ServiceLocator Instance
        {
            get { return instance; }
        }

        #region MAIN FUNCTIONS

        public T GetService<T>(bool allowNullService = true) where T : class
        {
            return GetService<T>(null, allowNullService);
        }

        /// <summary>
        ///   Falls back to the null service of T; with nothing found, returns null, or throws when allowNullService is false.
        /// </summary>
        public T GetService<T>(object id, bool allowNullService = true) where T : class
        {
            Registration registration;
            bool found = registrations.TryGetValue((typeof(T), id), out registration) || nullServices.TryGetValue(typeof(T), out registration);
            T service = found ? registration.GetInstance<T>() : null;
            if (service == null && !allowNullService)
            {
                throw new InvalidOperationException("No service registered for " + typeof(T).Name + (id == null ? "" : " with id " + id) + ".");
            }

            if (service != null && id == null)
            {
                lastResolved[typeof(T)] = service;
            }

            return service;
        }

        public void RegisterNullService<T, C>()
        {
            nullServices[typeof(T)] = new Registration(typeof(T), Checked<T, C>(), null, null);
        }

        public void Register<T, C>()
        {
            Register<T, C>(null);
        }

        public void RegisterPrefab<T>(Object prefab) where T : class
        {
            RegisterPrefab<T>(prefab, null);
        }

        public void RegisterInstance<T>(T instance)
        {
            RegisterInstance(instance, null);
        }

        /// <summary>
        ///   C is built on the first request: a Component on a new GameObject kept across scene loads (so it gets
        ///   its Unity messages), any other class through its parameterless constructor.
        /// </summary>
        public void Register<T, C>(object id)
        {
            Add(typeof(T), id, new Registration(typeof(T), Checked<T, C>(), null, null));
        }

        public void RegisterPrefab<T>(Object prefab, object id) where T : class
        {
            Add(typeof(T), id, new Registration(typeof(T), null, prefab, null));
        }

        public void RegisterInstance<T>(T instance, object id)
        {
            Add(typeof(T), id, new Registration(typeof(T), null, null, instance));
        }

        /// <summary>
        ///   Removes the service registered under T, whatever its implementation. Objects the locator built are destroyed.
        /// </summary>
        public void Remove<T>()
        {
            Remove(typeof(T), null, null);
        }

        /// <summary>
        ///   Removes the service registered under T when it is implemented by C.
        /// </summary>
        public void Remove<T, C>()
        {
            Remove(typeof(T), null, typeof(C));
        }

        public void Remove<T, C>(object id)
        {
            Remove(typeof(T), id, typeof(C));
        }

        /// <summary>
        ///   Forgets every registration, null services, cached references and pending WaitForInstance callbacks, for a
        ///   clean start. Objects the locator built are not destroyed here: they may belong to an engine already reset.
        /// </summary>
        public void RemoveAll()
        {
            registrations.Clear();
            nullServices.Clear();
            lastResolved.Clear();
            waiting.Clear();
        }

        #endregion

        #region SERVICE REFERENCE SUPPORT

        /// <summary>
        ///   The last instance resolved for T, kept after the service is removed (for unsubscribing in OnDestroy).
        /// </summary>
        internal T GetCachedService<T>() where T : class
        {
            object cached;
            return lastResolved.TryGetValue(typeof(T), out cached) ? (T)cached : GetService<T>();
        }

        /// <summary>
        ///   Calls back now when T is registered, otherwise once it gets registered; an IAsyncService is handed over when ready.
        /// </summary>
        internal void WaitForService<T>(Action<T> callback) where T : class
        {
            if (IsAlive(GetService<T>()))
            {
                Deliver(callback);
                return;
            }

            List<Action> callbacks;
            if (!waiting.TryGetValue(typeof(T), out callbacks))
            {
                waiting[typeof(T)] = callbacks = new List<Action>();
            }

            callbacks.Add(() => Deliver(callback));
        }

        /// <summary>
        ///   True for a live object; false for null and for a destroyed Unity object.
        /// </summary>
        internal static bool IsAlive(object service)
        {
            return service is Object unityObject ? (bool)unityObject : service != null;
        }

        #endregion

        private static Type Checked<T, C>()
        {
            if (!typeof(T).IsAssignableFrom(typeof(C)))
            {
                throw new ArgumentException(typeof(C).Name + " does not implement " + typeof(T).Name + ".");
            }

            return typeof(C);
        }

        private void Add(Type type, object id, Registration registration)
        {
            Registration previous;
            if (registrations.TryGetValue((type, id), out previous))
            {
                previous.Dispose();
            }

            registrations[(type, id)] = registration;
            List<Action> callbacks;
            if (id == null && waiting.TryGetValue(type, out callbacks))
            {
                waiting.Remove(type);
                callbacks.ForEach(callback => callback());
            }
        }

        private void Remove(Type type, object id, Type implementation)
        {
            Registration registration;
            if (registrations.TryGetValue((type, id), out registration) && (implementation == null || registration.IsImplementedBy(implementation)))
            {
                registrations.Remove((type, id));
                registration.Dispose();
            }
        }

        private void Deliver<T>(Action<T> callback) where T : class
        {
            T service = GetService<T>();
            var asyncService = service as IAsyncService;
            if (asyncService != null)
            {
                asyncService.WaitForInitialization(ready => callback(service));
            }
            else
            {
                callback(service);
            }
        }

        /// <summary>
        ///   Lazy handle on the service registered under T, as <c>ServiceLocator.ServiceReference&lt;T&gt;</c>; it behaves
        ///   as the namespace-level <see cref="Pelsara.Framework.Core.ServiceLocator.ServiceReference{T}"/>.
        /// </summary>
        public struct ServiceReference<T> where T : class
        {
            public T Reference
            {
                get { return Instance.GetService<T>(); }
            }

            public T CachedReference
            {
                get { return Instance.GetCachedService<T>(); }
            }

            public bool Exists
            {
                get { return IsAlive(Reference); }
            }

            public void WaitForInstance(Action<T> callback)
            {
                Instance.WaitForService(callback);
            }
        }

        /// <summary>
        ///   One registration: builds or instantiates its service on the first request; disposing it destroys the
        ///   GameObject the locator made for it.
        /// </summary>
        private sealed class Registration : IServiceRegistration
        {
            private readonly Type serviceType;
            private readonly Type implementationType;
            private readonly Object prefab;
            private object service;
            private GameObject ownedObject;

            public Registration(Type serviceType, Type implementationType, Object prefab, object service)
            {
                this.serviceType = serviceType;
                this.implementationType = implementationType;
                this.prefab = prefab;
                this.service = service;
            }

            public T GetInstance<T>() where T : class
            {
                if (service == null && implementationType != null)
                {
                    service = typeof(Component).IsAssignableFrom(implementationType) ? OwnedObject(new GameObject(implementationType.Name)).AddComponent(implementationType) : Activator.CreateInstance(implementationType);
                }
                else if (service == null && prefab != null)
                {
                    service = Find(Object.Instantiate(prefab), serviceType);
                    OwnedObject((service as Component)?.gameObject ?? service as GameObject);
                }

                return service as T;
            }

            public bool IsImplementedBy(Type implementation)
            {
                object implementer = service ?? (prefab != null ? Find(prefab, serviceType) : null);
                return implementation.IsAssignableFrom(implementer != null ? implementer.GetType() : implementationType);
            }

            public void Dispose()
            {
                if (ownedObject)
                {
                    Object.DestroyImmediate(ownedObject);
                }

                service = null;
                ownedObject = null;
            }

            private GameObject OwnedObject(GameObject gameObject)
            {
                ownedObject = gameObject;
                if (gameObject)
                {
                    Object.DontDestroyOnLoad(gameObject);
                }

                return gameObject;
            }

            private static object Find(Object source, Type type)
            {
                if (type.IsInstanceOfType(source))
                {
                    return source;
                }

                GameObject gameObject = source as GameObject ?? (source as Component)?.gameObject;
                return gameObject != null ? gameObject.GetComponent(type) : null;
            }
        }
    }
}
