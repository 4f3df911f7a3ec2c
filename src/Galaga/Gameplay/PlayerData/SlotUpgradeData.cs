/*
 * Plain serializable record for one upgrade slot: its level, a bought time kept as a long, and a
 * notification flag, each exposed through a get/set property with no checks.
 */
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.PlayerData
{
    public class SlotUpgradeData
    {
        [SerializeField]
        private int level;
        [SerializeField]
        private long boughtTime;
        [SerializeField]
        private bool notification;

        public int Level
        {
            get
            {
                return level;
            }

            // Any int is accepted; no range is enforced here.
            set
            {
                level = value;
            }
        }

        public long BoughtTime
        {
            get
            {
                return boughtTime;
            }

            set
            {
                boughtTime = value;
            }
        }

        public bool Notification
        {
            get
            {
                return notification;
            }

            set
            {
                notification = value;
            }
        }
    }
}
