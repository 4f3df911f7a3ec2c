using Pelsara.Framework.Routines;

namespace Pelsara.Galaga.Gameplay.Ship.Player
{
    /// <summary>
    /// Runs the player's timed fire rate boost. A new boost replaces the running one and starts
    /// its own countdown, so boosts do not stack.
    /// </summary>
    public class BoostController
    {
        private readonly Player player;
        private FireRateBoost activeBoost;
        private Routine boostRoutine;

        public BoostController(Player player)
        {
            this.player = player;
        }

        /// <summary>
        /// Multiplier of the running boost, 1 when none runs.
        /// </summary>
        public float FireRateMultiplier
        {
            get { return activeBoost != null ? activeBoost.Multiplier : 1f; }
        }

        public void Add(FireRateBoost fireRateBoost)
        {
            StopBoostRoutine();
            activeBoost = fireRateBoost;
            player.ApplyFireRate();
            boostRoutine = Routine.WaitForSeconds(player, fireRateBoost.Duration, () =>
            {
                boostRoutine = null;
                Clear();
            });
        }

        /// <summary>
        /// Ends the running boost at once.
        /// </summary>
        public void Clear()
        {
            StopBoostRoutine();
            activeBoost = null;
            player.ApplyFireRate();
        }

        private void StopBoostRoutine()
        {
            if (boostRoutine != null)
            {
                boostRoutine.Stop();
                boostRoutine = null;
            }
        }
    }
}
