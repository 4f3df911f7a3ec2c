using System;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Ship.Player
{
    /// <summary>
    /// A timed boost set up on a pickup: multiplies the fire rate of every player cannon for a
    /// number of seconds.
    /// </summary>
    [Serializable]
    public class FireRateBoost
    {
        [SerializeField] private BoostType boostType = BoostType.Firerate;
        /// <summary>
        /// 2 fires twice as often while the boost lasts.
        /// </summary>
        [SerializeField] private float multiplier = 2f;
        [SerializeField] private float duration = 5f;

        public BoostType BoostType
        {
            get { return boostType; }
        }

        public float Multiplier
        {
            get { return multiplier; }
        }

        public float Duration
        {
            get { return duration; }
        }
    }
}
