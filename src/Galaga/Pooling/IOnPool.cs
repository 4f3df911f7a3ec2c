namespace Pelsara.Galaga.Pooling
{

    /// <summary>
    /// Interface providing a callback for when a pooled GameObject is pooled
    /// </summary>
    public interface IOnPool
    {
        /// <summary>
        /// Called when this GameObject is pooled.
        /// </summary>
        void OnPool();
    }
}
