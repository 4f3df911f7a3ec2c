/*
 * Defines a pool controller for ability prefabs keyed by AbilityType. All of its behaviour comes
 * from BasePoolController.
 */
using Pelsara.Galaga.Gameplay.Abilities;

namespace Pelsara.Galaga.Pooling
{
    public class AbilityPoolController 
        : BasePoolController<AbilityPoolData, AbilityType>
    {

    }
}
