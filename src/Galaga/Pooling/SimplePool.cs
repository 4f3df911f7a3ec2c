using System;
using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Routines;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Pelsara.Galaga.Pooling
{
    /// <summary>
    /// Reuses instances of prefabs. A pool per prefab is made on first use; SpawnType finds the
    /// prefab through the IPoolController registered for the key's enum type. A new instance gets
    /// IOnPool once, right after it is instantiated; every spawn moves the instance into place,
    /// activates it and calls IOnSpawn; a despawn calls IOnDespawn, deactivates the instance and
    /// puts it back under the pool root. Callbacks go to the components on the instance's own
    /// GameObject, in component order, not to its children. The pool root belongs to the scene,
    /// so a scene load destroys it with every pooled instance, and destroyed instances are never
    /// handed out again.
    /// </summary>
    public static class SimplePool
    {
        private class PooledObject
        {
            public GameObject Prefab;
            public bool Spawned;
            public Routine DespawnTimer;
        }

        private static readonly Dictionary<Type, IPoolController> poolControllers = new Dictionary<Type, IPoolController>();
        private static readonly Dictionary<GameObject, Stack<GameObject>> available = new Dictionary<GameObject, Stack<GameObject>>();
        private static readonly Dictionary<GameObject, PooledObject> pooledObjects = new Dictionary<GameObject, PooledObject>();
        private static Transform poolRoot;

        /// <summary>
        /// The parent of despawned instances, made again (after dropping everything destroyed)
        /// once a scene load has destroyed it.
        /// </summary>
        private static Transform PoolRoot
        {
            get
            {
                if (poolRoot == null)
                {
                    DropDestroyedEntries();
                    poolRoot = new GameObject("SimplePool").transform;
                }

                return poolRoot;
            }
        }

        #region Controllers
        public static void RegisterPoolController<T>(IPoolController poolController) where T : struct, IConvertible
        {
            poolControllers[typeof(T)] = poolController;
        }

        public static void UnregisterPoolController<T>() where T : struct, IConvertible
        {
            poolControllers.Remove(typeof(T));
        }
        #endregion

        #region Spawning
        /// <summary>
        /// Spawns the prefab at the prefab's own position and rotation.
        /// </summary>
        public static GameObject Spawn(GameObject prefab)
        {
            return Spawn(prefab, prefab.transform.position, prefab.transform.rotation);
        }

        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            GameObject instance = TakeAvailable(prefab);
            if (instance == null)
            {
                instance = Create(prefab, position, rotation);
            }
            else
            {
                Transform instanceTransform = instance.transform;
                instanceTransform.SetParent(null, false);
                instanceTransform.position = position;
                instanceTransform.rotation = rotation;
                instanceTransform.localScale = prefab.transform.localScale;
                instance.SetActive(true);
            }

            pooledObjects[instance].Spawned = true;
            foreach (IOnSpawn onSpawn in instance.GetComponents<IOnSpawn>())
            {
                onSpawn.OnSpawn();
            }

            return instance;
        }

        /// <summary>
        /// Spawns the prefab registered for the key at the prefab's own position and rotation.
        /// Logs an error and returns null when no controller or prefab is registered for it.
        /// </summary>
        public static GameObject SpawnType<T>(T type) where T : struct, IConvertible
        {
            GameObject prefab = GetPrefab(type);
            return prefab == null ? null : Spawn(prefab);
        }

        public static GameObject SpawnType<T>(T type, Vector3 position) where T : struct, IConvertible
        {
            GameObject prefab = GetPrefab(type);
            return prefab == null ? null : Spawn(prefab, position, prefab.transform.rotation);
        }

        /// <summary>
        /// With despawnAfter above 0 the instance is despawned after that many seconds (scaled
        /// time), unless it is despawned earlier.
        /// </summary>
        public static GameObject SpawnType<T>(T type, Vector3 position, Quaternion rotation, float despawnAfter = 0f) where T : struct, IConvertible
        {
            GameObject prefab = GetPrefab(type);
            if (prefab == null)
            {
                return null;
            }

            GameObject instance = Spawn(prefab, position, rotation);
            if (despawnAfter > 0f)
            {
                pooledObjects[instance].DespawnTimer = Routine.WaitForSeconds(despawnAfter, () => Despawn(instance));
            }

            return instance;
        }

        /// <summary>
        /// Returns a spawned instance to its pool. Harmless for a destroyed or already despawned
        /// instance; an object the pool did not make is destroyed.
        /// </summary>
        public static void Despawn(GameObject instance)
        {
            if (instance == null)
            {
                return;
            }

            PooledObject pooled;
            if (!pooledObjects.TryGetValue(instance, out pooled))
            {
                Object.Destroy(instance);
                return;
            }

            if (!pooled.Spawned)
            {
                return;
            }

            // Marked first, so a despawn from inside an OnDespawn callback does nothing.
            pooled.Spawned = false;
            if (pooled.DespawnTimer != null)
            {
                pooled.DespawnTimer.Stop();
                pooled.DespawnTimer = null;
            }

            foreach (IOnDespawn onDespawn in instance.GetComponents<IOnDespawn>())
            {
                onDespawn.OnDespawn();
            }

            if (instance != null)
            {
                Park(instance, pooled.Prefab);
            }
        }

        /// <summary>
        /// Instantiates amount more instances of the prefab and keeps them, inactive, in its pool.
        /// </summary>
        public static void AddObjectsToPool(GameObject prefab, int amount)
        {
            if (amount <= 0)
            {
                return;
            }

            if (prefab == null)
            {
                Debug.LogError("SimplePool: cannot preload a missing prefab");
                return;
            }

            for (int i = 0; i < amount; i++)
            {
                Park(Create(prefab, prefab.transform.position, prefab.transform.rotation), prefab);
            }
        }
        #endregion

        private static GameObject GetPrefab<T>(T type) where T : struct, IConvertible
        {
            IPoolController poolController;
            if (!poolControllers.TryGetValue(typeof(T), out poolController) || IsDestroyed(poolController))
            {
                Debug.LogError("SimplePool: no pool controller registered for " + typeof(T).Name);
                return null;
            }

            GameObject prefab = poolController.GetPrefab(type);
            if (prefab == null)
            {
                Debug.LogError("SimplePool: no prefab registered for " + typeof(T).Name + "." + type);
            }

            return prefab;
        }

        /// <summary>
        /// A new, active instance that has had its IOnPool callbacks.
        /// </summary>
        private static GameObject Create(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            GameObject instance = Object.Instantiate(prefab, position, rotation);
            instance.SetActive(true);
            pooledObjects[instance] = new PooledObject { Prefab = prefab };
            foreach (IOnPool onPool in instance.GetComponents<IOnPool>())
            {
                onPool.OnPool();
            }

            return instance;
        }

        private static GameObject TakeAvailable(GameObject prefab)
        {
            Stack<GameObject> instances;
            if (available.TryGetValue(prefab, out instances))
            {
                while (instances.Count > 0)
                {
                    GameObject instance = instances.Pop();
                    if (instance != null)
                    {
                        return instance;
                    }
                }
            }

            return null;
        }

        private static void Park(GameObject instance, GameObject prefab)
        {
            instance.SetActive(false);
            instance.transform.SetParent(PoolRoot);

            Stack<GameObject> instances;
            if (!available.TryGetValue(prefab, out instances))
            {
                instances = new Stack<GameObject>();
                available.Add(prefab, instances);
            }

            instances.Push(instance);
        }

        /// <summary>
        /// Forgets destroyed instances, prefabs and controllers (after a scene load or an engine
        /// reset).
        /// </summary>
        private static void DropDestroyedEntries()
        {
            foreach (GameObject instance in pooledObjects.Keys.Where(key => key == null).ToList())
            {
                pooledObjects.Remove(instance);
            }

            foreach (GameObject prefab in available.Keys.ToList())
            {
                if (prefab == null)
                {
                    available.Remove(prefab);
                }
                else
                {
                    available[prefab] = new Stack<GameObject>(available[prefab].Where(instance => instance != null).Reverse());
                }
            }

            foreach (Type key in poolControllers.Where(pair => IsDestroyed(pair.Value)).Select(pair => pair.Key).ToList())
            {
                poolControllers.Remove(key);
            }
        }

        private static bool IsDestroyed(IPoolController poolController)
        {
            var unityObject = poolController as Object;
            return !ReferenceEquals(unityObject, null) && unityObject == null;
        }
    }
}
