/*
 * Defines a serializable pool entry keyed by EffectPoolType, with every field inherited from
 * BasePoolData.
 */
using System;
using UnityEngine;

namespace Pelsara.Galaga.Pooling
{
    [Serializable]
    public class EffectPoolData
        : BasePoolData<EffectPoolType>
    {
        
    }
}
