/*
 * Defines a serializable pool entry keyed by AbilityType, with every field inherited from
 * BasePoolData.
 */
using Pelsara.Galaga.Gameplay.Abilities;
using System;
using UnityEngine;

namespace Pelsara.Galaga.Pooling
{
    [Serializable]
    public class AbilityPoolData 
        : BasePoolData<AbilityType>
    {
        
    }
}
