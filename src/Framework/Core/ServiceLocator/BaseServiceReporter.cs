namespace Pelsara.Framework.Core.ServiceLocator
{
    using UnityEngine;

    /// <summary>
    ///   A scene's composition root: registers the scene's services when the scene starts and removes them when it
    ///   ends. Its Awake runs before every other Awake of the scene, so the others find their services.
    /// </summary>
    [DefaultExecutionOrder(-32000)]
    public abstract class BaseServiceReporter : MonoBehaviour
    {
        protected abstract void RegisterServices(ServiceLocator locator);

        protected abstract void RemoveServices(ServiceLocator locator);

        private void Awake()
        {
            RegisterServices(ServiceLocator.Instance);
        }

        private void OnDestroy()
        {
            RemoveServices(ServiceLocator.Instance);
        }
    }
}
