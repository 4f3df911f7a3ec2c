using System.Collections.Generic;

namespace Pelsara.Galaga.Data
{
    /// <summary>
    /// One stage built from a row of the stages balance table: its row, its waves in play order and
    /// the sector tiers it is never dealt in.
    /// </summary>
    public abstract class StageConfig
    {
        private StagesBalanceData balance;
        private List<WaveConfig> waves = new List<WaveConfig>();
        private List<int> excluded = new List<int>();

        public StagesBalanceData Balance
        {
            get { return balance; }
        }

        public List<int> Excluded
        {
            get { return excluded; }
        }

        public List<WaveConfig> Waves
        {
            get { return waves; }
        }

        public void SetWaves(List<WaveConfig> targetWaves)
        {
            waves = targetWaves;
        }

        public void SetData(StagesBalanceData stagesBalanceData)
        {
            balance = stagesBalanceData;
        }

        /// <summary>
        /// Reads a comma separated list of tiers (the zero-based sector numbers StagesGenerator
        /// compares with), such as "0, 2"; blank entries are skipped, so an empty cell excludes none.
        /// </summary>
        public void SetExcludedFromTiers(string excludedTiers)
        {
            excluded = new List<int>();
            if (string.IsNullOrEmpty(excludedTiers))
            {
                return;
            }

            foreach (string tier in excludedTiers.Split(','))
            {
                if (tier.Trim().Length > 0)
                {
                    excluded.Add(int.Parse(tier.Trim()));
                }
            }
        }
    }
}
