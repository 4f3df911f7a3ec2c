namespace Pelsara.Framework.Core.ServiceLocator
{
    using System;

    /// <summary>
    ///   Lazy handle on the service registered under T in <see cref="ServiceLocator.Instance"/>.
    ///   A struct, so a field of this type works without being assigned; the last resolved instance is kept by the
    ///   locator per T, so copies (readonly fields) share it.
    /// </summary>
    public struct ServiceReference<T> where T : class
    {
        /// <summary>
        ///   The service registered under T now (built on first request), or null.
        /// </summary>
        public T Reference
        {
            get { return ServiceLocator.Instance.GetService<T>(); }
        }

        /// <summary>
        ///   The last instance resolved for T, also after the service was removed; use it to unsubscribe in OnDestroy.
        /// </summary>
        public T CachedReference
        {
            get { return ServiceLocator.Instance.GetCachedService<T>(); }
        }

        /// <summary>
        ///   A live service is registered under T.
        /// </summary>
        public bool Exists
        {
            get { return ServiceLocator.IsAlive(Reference); }
        }

        /// <summary>
        ///   Calls back with the service now if it exists, otherwise once it gets registered.
        /// </summary>
        public void WaitForInstance(Action<T> callback)
        {
            ServiceLocator.Instance.WaitForService(callback);
        }
    }
}
