using System;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Implementation.InAppPurchases;
using UnityEngine;

namespace Pelsara.Galaga.Data
{
    /// <summary>
    /// One selectable player ship: its prefab, type, ability slots, shop visuals and purchase.
    /// </summary>
    [CreateAssetMenu(fileName = "PlayerShipConfig", menuName = "ScriptableObject/Galaga/Config/PlayerShipConfig")]
    public class PlayerShipConfig : ScriptableObject
    {
        #region Serialized Fields
        [SerializeField]
        private GameObject prefab;
        [SerializeField]
        private PlayerShipType playerShipType;
        /// <summary>
        /// The special abilities in slot order; the index of an ability is its slot number.
        /// </summary>
        [SerializeField]
        private AbilityType[] abilityTypes = new AbilityType[0];
        [SerializeField]
        private AbilityType generalUpgradeAbility = AbilityType.None;
        [SerializeField]
        private Sprite logo;
        /// <summary>
        /// Localization key of the ship's name.
        /// </summary>
        [SerializeField]
        private string shipName;
        [SerializeField]
        private Products.NonConsumables purchaseID = Products.NonConsumables.Free;
        #endregion

        public GameObject Prefab
        {
            get { return prefab; }
        }

        public PlayerShipType PlayerShipType
        {
            get { return playerShipType; }
        }

        public AbilityType[] AbilityTypes
        {
            get { return abilityTypes; }
        }

        public AbilityType GeneralUpgradeAbility
        {
            get { return generalUpgradeAbility; }
        }

        public Sprite Logo
        {
            get { return logo; }
        }

        public string Name
        {
            get { return shipName; }
        }

        public Products.NonConsumables PurchaseID
        {
            get { return purchaseID; }
        }

        #region Methods
        /// <summary>
        /// The slot that holds the ability, or -1 when the ship has no slot for it (as for its
        /// general upgrade ability and for None).
        /// </summary>
        public int GetSlotNumberOfAbility(AbilityType abilityType)
        {
            if (abilityType == AbilityType.None)
            {
                return -1;
            }

            return Array.IndexOf(abilityTypes, abilityType);
        }
        #endregion
    }
}
