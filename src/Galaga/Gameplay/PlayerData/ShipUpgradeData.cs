/*
 * Holds a ship's upgrade state as a list of per-slot records plus one separate general slot, all
 * marked for Unity serialization.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.PlayerData
{
    public class ShipUpgradeData
    {
        /// <summary>
        /// Field initializers run before this body, so the list exists when it is filled; a
        /// slotAmount of 3 gives three new slots, and zero or a negative value leaves it empty.
        /// </summary>
        public ShipUpgradeData(int slotAmount)
        {
            for (int i = 0; i < slotAmount; i++)
            {
                upgradeSlots.Add(new SlotUpgradeData());
            }
        }
        [SerializeField]
        private List<SlotUpgradeData> upgradeSlots = new List<SlotUpgradeData>();
        [SerializeField]
        private SlotUpgradeData generalSlot = new SlotUpgradeData();

        public List<SlotUpgradeData> UpgradeSlots
        {
            get
            {
                return upgradeSlots;
            }

            // Replaces the whole list; slots made by the constructor are dropped.
            set
            {
                upgradeSlots = value;
            }
        }

        public SlotUpgradeData GeneralSlot
        {
            get
            {
                return generalSlot;
            }

            set
            {
                generalSlot = value;
            }
        }
    }
}
