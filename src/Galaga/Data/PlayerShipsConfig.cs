using System.Collections.Generic;
using Pelsara.Galaga.Gameplay.Ship.Player;
using UnityEngine;

namespace Pelsara.Galaga.Data
{
    /// <summary>
    /// Every player ship config, in the order the ship select screen shows them.
    /// </summary>
    [CreateAssetMenu(fileName = "PlayerShipsConfig", menuName = "ScriptableObject/Galaga/Config/PlayerShipsConfig")]
    public class PlayerShipsConfig : ScriptableObject
    {
        #region Serialized Fields
        [SerializeField]
        private List<PlayerShipConfig> playerShipConfigs = new List<PlayerShipConfig>();
        #endregion

        public List<PlayerShipConfig> PlayerShipConfigs
        {
            get { return playerShipConfigs; }
        }

        #region Methods
        /// <summary>
        /// The first config of the given type, or null when none has it.
        /// </summary>
        public PlayerShipConfig GetPlayerShipConfig(PlayerShipType playerShipType)
        {
            return playerShipConfigs.Find(config => config.PlayerShipType == playerShipType);
        }
        #endregion
    }
}
