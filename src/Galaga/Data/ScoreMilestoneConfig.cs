using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga.Data
{
    /// <summary>
    /// Scores announced on the HUD when a run reaches them, each with its localized title.
    /// </summary>
    [CreateAssetMenu(fileName = "ScoreMilestoneConfig", menuName = "ScriptableObject/Galaga/Config/ScoreMilestoneConfig")]
    public class ScoreMilestoneConfig : ScriptableObject
    {
        #region Serialized Fields
        [SerializeField]
        private List<ScoreMilestoneConfigEntry> scoreMilestoneConfigEntries = new List<ScoreMilestoneConfigEntry>();
        #endregion

        /// <summary>
        /// A new list, lowest score first, so the asset's own order is left alone.
        /// </summary>
        public List<ScoreMilestoneConfigEntry> GetSortedScoreMilestoneConfigEntries()
        {
            List<ScoreMilestoneConfigEntry> sorted = new List<ScoreMilestoneConfigEntry>(scoreMilestoneConfigEntries);
            sorted.Sort((a, b) => a.shownAtScore.CompareTo(b.shownAtScore));
            return sorted;
        }
    }
}
