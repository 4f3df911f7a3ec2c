/*
 * Serves as the serializable base for a pool entry: an inspector-set prefab, its enum key and the
 * number of instances to preload, exposed through read-only properties.
 */
using System;
using UnityEngine;

namespace Pelsara.Galaga.Pooling
{
    [Serializable]
    public abstract class BasePoolData<T> 
        where T : struct, IConvertible
    {
        public GameObject Prefab { get { return prefab; } }
        public T Type { get { return type; } }
        public int PreloadAmount { get { return preloadAmount; } }

        [SerializeField]
        private GameObject prefab;

        [SerializeField]
        private T type;

        [SerializeField]
        private int preloadAmount;
    }
}
