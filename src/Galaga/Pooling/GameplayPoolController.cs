/*
 * Defines a pool controller for gameplay prefabs keyed by GameplayPoolType. All of its behaviour
 * is inherited.
 */
namespace Pelsara.Galaga.Pooling
{
    public class GameplayPoolController 
        : BasePoolController<GameplayPoolData, GameplayPoolType>
    {

    }
}
