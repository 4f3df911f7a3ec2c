/*
 * Fires the player ship's cannon straight forward on every frame where input reports a press and
 * the base cooldown has passed, passing ShotCount to Shoot as the number of shots.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Gameplay;
using Pelsara.Framework.Pooling;
using Pelsara.Galaga.Gameplay.Input;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship.Player
{
    public class PlayerShipCannon : BaseShipCannon
    {
        /// <summary>
        /// Defaults to one; other code can change it through ShotCount.
        /// </summary>
        private int shotCount = 1;
        public int ShotCount
        {
            get { return shotCount; }
            set { shotCount = value; }
        }

        private ServiceReference<InputController> inputService = new ServiceReference<InputController>();
        private ServiceReference<GameDataController> gameDataController = new ServiceReference<GameDataController>();

        private void Update()
        {
            if (inputService.Reference.Pressing == false)
                return;

            if (IsOnCooldown())
                return;

            Shoot(Vector3.forward, shotCount);
        }
    }
}
