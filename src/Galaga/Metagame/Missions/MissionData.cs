/*
 * Serializable save record for the one current mission: its config ID, a time window in DateTime
 * ticks, a progress count and a claimed flag. Each field is SerializeField behind a plain get/set
 * property, so Unity's serializer stores it while Mission and MissionService read and write it
 * through the properties.
 */
using System;
using Pelsara.Galaga.Data.Missions;
using UnityEngine;

namespace Pelsara.Galaga.Metagame.Missions
{
    [Serializable]
    public class MissionData
    {
        [SerializeField]
        private long startTime;

        [SerializeField]
        private long endTime;

        [SerializeField]
        private int progress;

        [SerializeField]
        private bool claimed;
        [SerializeField]
        private string missionID = string.Empty;

        public string MissionID
        {
            get { return missionID; }
            set { missionID = value; }
        }

        public long StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        public long EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }

        public int Progress
        {
            get { return progress; }
            set { progress = value; }
        }

        public bool Claimed
        {
            get { return claimed; }
            set { claimed = value; }
        }
    }
}
