/*
 * A Unity component that, in Awake, registers itself with SimplePool under its enum type. It then
 * indexes its inspector-set entries by enum key and preloads each entry's prefab into the pool.
 * Afterwards, prefabs can be fetched by key or by position, and OnDestroy unregisters the
 * controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pelsara.Galaga.Pooling
{
    public abstract class BasePoolController<TData, TEnum> : MonoBehaviour, IPoolController
        where TData : BasePoolData<TEnum>
        where TEnum : struct, IConvertible
    {
        /// <summary>
        /// Counts the indexed entries, not the serialized list, which can hold skipped or duplicate
        /// entries.
        /// </summary>
        public int Length { get { return dataDictionary.Count; } }

        [SerializeField]
        private List<TData> data;

        private Dictionary<TEnum, TData> dataDictionary;

        private void Awake()
        {
            SimplePool.RegisterPoolController<TEnum>(this);

            dataDictionary = new Dictionary<TEnum, TData>();

            foreach (TData pooldata in data)
            {
                // Entries whose key name is "none" in any letter case are not indexed. For
                // duplicate keys the first entry wins. Every entry is still preloaded, including
                // skipped ones.
                if(pooldata.Type.ToString().ToLower() != "none" && !dataDictionary.ContainsKey(pooldata.Type))
                {
                    dataDictionary.Add(pooldata.Type, pooldata);
                }

                SimplePool.AddObjectsToPool(pooldata.Prefab, pooldata.PreloadAmount);
            }
        }

        public GameObject GetPrefab<T>(T type) where T : struct, IConvertible
        {
            TData poolData;

            // The boxing round trip converts the caller's enum type to TEnum. If T is a different
            // type, the unboxing throws InvalidCastException.
            if (dataDictionary.TryGetValue((TEnum)(object)type, out poolData))
            {
                return poolData.Prefab;
            }

            // Null is returned for keys that were never indexed, such as "none" or duplicate
            // entries.
            return null;            
        }

        public GameObject GetPrefab(int index)
        {
            // The index follows the dictionary's enumeration order. An index outside 0 to Length -
            // 1 throws.
            var element = dataDictionary.ElementAt(index);

            TData poolData = element.Value;

            return poolData.Prefab;
        }

        private void OnDestroy()
        {
            SimplePool.UnregisterPoolController<TEnum>();
        }
    }
}
