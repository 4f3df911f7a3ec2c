using System.Collections.Generic;
using Pelsara.Galaga.Gameplay.Ship.Player;
using UnityEngine;

namespace Pelsara.Galaga.Data
{
    /// <summary>
    /// Which ship a captive twin is and how long a rescued twin stays with the player.
    /// </summary>
    [CreateAssetMenu(fileName = "TwinShipSpawnConfig", menuName = "ScriptableObject/Galaga/Config/TwinShipSpawnConfig")]
    public class TwinShipSpawnConfig : ScriptableObject
    {
        #region Serialized Fields
        /// <summary>
        /// The ship types the bag is filled with; a type listed twice comes out twice as often.
        /// </summary>
        [SerializeField]
        private List<PlayerShipType> playerShipTypes = new List<PlayerShipType>();
        [SerializeField]
        private float secondsAfterDestroy = 20f;
        #endregion

        /// <summary>
        /// Not serialized, so each loaded asset starts with an empty bag.
        /// </summary>
        private readonly List<PlayerShipType> bag = new List<PlayerShipType>();

        public float SecondsAfterDestroy
        {
            get { return secondsAfterDestroy; }
        }

        #region Methods
        /// <summary>
        /// Takes one type out of a shuffled bag and refills the bag once it is empty, so every
        /// listed type comes out once before any repeats.
        /// </summary>
        public PlayerShipType GetAndReturnPlayerShipFromBag()
        {
            if (bag.Count == 0)
            {
                bag.AddRange(playerShipTypes);
            }

            int index = Random.Range(0, bag.Count);
            PlayerShipType playerShipType = bag[index];
            bag.RemoveAt(index);
            return playerShipType;
        }
        #endregion
    }
}
