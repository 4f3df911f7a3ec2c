using UnityEngine;

namespace Pelsara.Framework.Pooling
{
    /// <summary>
    /// Marks a GameObject as an item of an IPoolService pool; the service hands these out and takes
    /// them back.
    /// </summary>
    public class PoolItem : MonoBehaviour
    {
    }
}
