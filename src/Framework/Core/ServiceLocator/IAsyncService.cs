namespace Pelsara.Framework.Core.ServiceLocator
{
    using System;

    /// <summary>
    ///   Implement this interface for every async loaded service.
    /// </summary>
    public interface IAsyncService
    {
        /// <summary>
        /// Invokes the callback including service as paramter when service is ready to use.
        /// Only Re-Invokes callback when WaitForInitialization is called again.
        /// Doesn't care if function is called multiple times.
        /// </summary>
        void WaitForInitialization(Action<IAsyncService> callback);

        /// <summary>
        ///   Service in ready to use.
        /// </summary>
        bool IsServiceReady { get; }
    }
}
