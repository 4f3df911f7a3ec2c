/*
 * Defines a pool controller for effect prefabs keyed by EffectPoolType. All of its behaviour is
 * inherited.
 */
using UnityEngine;

namespace Pelsara.Galaga.Pooling
{
    public class EffectPoolController 
        : BasePoolController<EffectPoolData, EffectPoolType>
    {

    }
}
