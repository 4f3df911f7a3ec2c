/*
 * Defines a serializable pool entry keyed by PlayerShipType, with every field inherited from
 * BasePoolData.
 */
using Pelsara.Galaga.Gameplay.Ship.Player;
using System;

namespace Pelsara.Galaga.Pooling
{
    [Serializable]
    public class TwinShipPoolData 
        : BasePoolData<PlayerShipType>
    {
        
    }
}
