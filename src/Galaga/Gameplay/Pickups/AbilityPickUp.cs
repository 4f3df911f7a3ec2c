/*
 * A pickup that, after the shared pickup effects, adds one pickup to the player's ability
 * controller.
 */
using Pelsara.Galaga.Pooling;

namespace Pelsara.Galaga.Gameplay.Pickups
{
    public class AbilityPickUp :PickUp
    {
        protected override void PickedUp()
        {
            base.PickedUp(); 
            gameplayController.Reference.Player.PlayerAbilityController.AddPickup();
        }
    }
}
