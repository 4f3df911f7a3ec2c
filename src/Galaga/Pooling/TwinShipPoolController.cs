/*
 * Defines a pool controller for twin ship prefabs keyed by PlayerShipType. All of its behaviour is
 * inherited.
 */
using Pelsara.Galaga.Gameplay.Ship.Player;

namespace Pelsara.Galaga.Pooling
{
    public class TwinShipPoolController 
        : BasePoolController<TwinShipPoolData, PlayerShipType>
    {
        
    }
}
