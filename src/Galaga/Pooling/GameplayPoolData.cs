/*
 * Defines a serializable pool entry keyed by GameplayPoolType, with every field inherited from
 * BasePoolData.
 */
using System;

namespace Pelsara.Galaga.Pooling
{
    [Serializable]
    public class GameplayPoolData 
        : BasePoolData<GameplayPoolType>
    {

    }
}
