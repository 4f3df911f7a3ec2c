/*
 * Looks up pool prefabs by an enum-like key, such as a pool type, or by index, with Length giving
 * the count.
 */
namespace Pelsara.Galaga.Pooling
{
    using System;
    using UnityEngine;

    public interface IPoolController
    {
        GameObject GetPrefab<T>(T type) where T : struct, IConvertible;
        GameObject GetPrefab(int index);
        int Length { get; }
    }
}
