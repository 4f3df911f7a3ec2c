namespace Pelsara.Framework.Pooling
{
    using UnityEngine;

    /// <summary>
    /// Every access can be keyed in one of two ways. The general accessors take the prefab
    /// GameObject. The advanced accessors take a pool name string, and ExistsPool and CreatePool
    /// manage those names. Activate has a plain form that returns PoolItem and a generic form that
    /// returns T, where T must derive from PoolItem. Each of those exists with and without an
    /// explicit position and rotation, which gives four Activate overloads per key. GetPreparedItem
    /// has the same plain and generic split but takes no position or rotation, because the item
    /// comes back reserved and usually inactive. A reserved item does not return to the pool until
    /// it is unreserved. PreLoad takes a prefab and a count of instances to prepare ahead of time;
    /// no name-keyed PreLoad is declared.
    /// </summary>
    public interface IPoolService
    {
        // # GENERAL ACCESSOR

        /// <summary>
        ///   Prepares a generic component without any generic functional prefab to be instantiated in the game.
        /// </summary>
        /// <param name="prefab"> </param>
        /// <param name="count"> </param>
        void PreLoad(GameObject prefab, int count);

        /// <summary>
        ///   Spawns a generic component without any generic functional prefab in the game.
        /// </summary>
        /// <param name="prefab"> </param>
        /// <param name="position"> </param>
        /// <param name="rotation"> </param>
        /// <returns> </returns>
        PoolItem Activate(GameObject prefab, Vector3 position, Quaternion rotation);
        
        /// <summary>
        ///   Spawns a generic component with functional prefab in the game.
        /// </summary>
        /// <typeparam name="T"> </typeparam>
        /// <param name="prefab"> </param>
        /// <param name="position"> </param>
        /// <param name="rotation"> </param>
        /// <returns> </returns>
        T Activate<T>(GameObject prefab, Vector3 position, Quaternion rotation) where T : PoolItem;

        /// <summary>
        ///   Spawns a generic component without any generic functional prefab in the game.
        /// </summary>
        /// <param name="prefab"> </param>
        /// <returns> </returns>
        PoolItem Activate(GameObject prefab);

        /// <summary>
        ///   Spawns a generic component with functional prefab in the game.
        /// </summary>
        /// <typeparam name="T"> </typeparam>
        /// <param name="prefab"> </param>
        /// <returns> </returns>
        T Activate<T>(GameObject prefab) where T : PoolItem;

        /// <summary>
        ///   Gets prepared pool item which is usually disabled( SetActive(false) ).
        ///   Prepared or reserved will not return back to pool until its unreserved
        /// </summary>
        /// <param name="prefab"> </param>
        /// <returns> </returns>
        PoolItem GetPreparedItem(GameObject prefab);

        /// <summary>
        ///   Gets prepared pool item which is usually disabled( SetActive(false) ).
        ///   Prepared or reserved will not return back to pool until its unreserved
        /// </summary>
        /// <typeparam name="T"> </typeparam>
        /// <param name="prefab"> </param>
        /// <returns> </returns>
        T GetPreparedItem<T>(GameObject prefab) where T : PoolItem;

        // # ADVANCED ACCESSOR

        /// <summary>
        ///   Is Pool already created or not
        /// </summary>
        /// <param name="poolName"> </param>
        /// <returns> </returns>
        bool ExistsPool(string poolName);

        /// <summary>
        ///   Creates a new pool if ExistsPool( poolName ) == false; Throws exception in either case
        /// </summary>
        /// <param name="poolName"> </param>
        /// <param name="gameObject"> </param>
        void CreatePool(string poolName, GameObject gameObject);

        /// <summary>
        ///   Spawns a generic component without any generic functional prefab in the game.
        /// </summary>
        /// <param name="poolName"> </param>
        /// <param name="position"> </param>
        /// <param name="rotation"> </param>
        /// <returns> </returns>
        PoolItem Activate(string poolName, Vector3 position, Quaternion rotation);

        /// <summary>
        ///   Spawns a component with functional predefined prefab in the game. ( Ex. Might spawn: coin object every time)
        /// </summary>
        /// <typeparam name="T"> </typeparam>
        /// <param name="poolName"> </param>
        /// <param name="position"> </param>
        /// <param name="rotation"> </param>
        /// <returns> </returns>
        T Activate<T>(string poolName, Vector3 position, Quaternion rotation) where T : PoolItem;

        /// <summary>
        ///   Spawns a component without any generic functional prefab in the game.
        /// </summary>
        /// <param name="poolName"> </param>
        /// <returns> </returns>
        PoolItem Activate(string poolName);

        /// <summary>
        ///   Spawns a component with functional predefined prefab in the game. ( Ex. Might spawn: coin object every time)
        /// </summary>
        /// <typeparam name="T"> </typeparam>
        /// <param name="poolName"> </param>
        /// <returns> </returns>
        T Activate<T>(string poolName) where T : PoolItem;

        /// <summary>
        ///   Gets prepared pool item which is usually disabled( SetActive(false) ).
        ///   Prepared or reserved will not return back to pool until its unreserved
        /// </summary>
        /// <param name="poolName"> </param>
        /// <returns> </returns>
        PoolItem GetPreparedItem(string poolName);

        /// <summary>
        ///   Gets prepared pool item which is usually disabled( SetActive(false) ).
        ///   Prepared or reserved will not return back to pool until its unreserved
        /// </summary>
        /// <typeparam name="T"> </typeparam>
        /// <param name="poolName"> </param>
        /// <returns> </returns>
        T GetPreparedItem<T>(string poolName) where T : PoolItem;
    }
}
