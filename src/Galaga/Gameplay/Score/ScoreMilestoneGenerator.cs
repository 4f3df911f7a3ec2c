/*
 * Watches the score through ScoreController.OnScoreChangedEvent and raises the milestone event as
 * the score reaches each configured milestone in turn. Entries come from the config's sorted list
 * and are walked with an index, one at a time. Reset restarts the walk from the first entry; until
 * the first Reset no milestone is pending, so score changes are ignored.
 */
using Pelsara.Framework;
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Gameplay.Ship;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Implementation.GameActivities;
using Pelsara.Implementation.Social;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Score
{
    public class ScoreMilestoneGenerator
    {
        private ScoreController scoreController;
        private List<ScoreMilestoneConfigEntry> scoreMilestoneConfigEntries;
        private ScoreMilestoneConfigEntry milestoneToBeat;
        /// <summary>
        /// Starts at -1 so the first GetNextEntryToBeat moves it to index 0.
        /// </summary>
        private int nextScoreMilestoneIndex = -1;

        public ScoreMilestoneGenerator(ScoreController scoreController, ScoreMilestoneConfig scoreMilestoneConfig)
        {
            this.scoreController = scoreController;
            this.scoreMilestoneConfigEntries = scoreMilestoneConfig.GetSortedScoreMilestoneConfigEntries();
            // The subscription is never removed here, so the generator lives as long as the
            // controller holds events.
            scoreController.OnScoreChangedEvent += OnScoreChanged;
        }

        public void Reset()
        {
            nextScoreMilestoneIndex = -1;
            milestoneToBeat = GetNextEntryToBeat();
        }

        /// <summary>
        /// Advances at most one milestone per score change: with milestones at 1000 and 2000, a
        /// jump from 0 to 2500 fires only the 1000 one, and the 2000 one fires on the next change
        /// while the score is still at or above 2000.
        /// </summary>
        private void OnScoreChanged(int score)
        {
            if (!HasNextMilestone())
                return;

            if (score >= milestoneToBeat.shownAtScore)
            {
                scoreController.DispatchOnScoreMilestoneReachedEvent(milestoneToBeat);
                milestoneToBeat = GetNextEntryToBeat();
            }
        }

        private bool HasNextMilestone()
        {
            return !(milestoneToBeat == null);
        }

        /// <summary>
        /// Returns null once the index passes the last entry, which ends the checks until Reset;
        /// after that the index stays at Count, because this is no longer called.
        /// </summary>
        private ScoreMilestoneConfigEntry GetNextEntryToBeat()
        {
            nextScoreMilestoneIndex++;
            if (nextScoreMilestoneIndex < scoreMilestoneConfigEntries.Count)
            {
                return scoreMilestoneConfigEntries[nextScoreMilestoneIndex];
            }
            return null;
        }
    }
}
