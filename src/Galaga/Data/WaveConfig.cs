using System.Collections.Generic;

namespace Pelsara.Galaga.Data
{
    /// <summary>
    /// One wave of a stage: its balance row and its timed events, in the order they start.
    /// </summary>
    public class WaveConfig
    {
        private WavesBalanceData balance;
        private List<WaveTimeEventConfig> waveTimeEvents = new List<WaveTimeEventConfig>();

        public List<WaveTimeEventConfig> WaveTimeEvents
        {
            get { return waveTimeEvents; }
        }

        public void SetData(WavesBalanceData wavesBalanceData)
        {
            balance = wavesBalanceData;
        }

        public void SetWaveTimeEvents(List<WaveTimeEventConfig> targetWaveTimeEvents)
        {
            waveTimeEvents = targetWaveTimeEvents;
        }
    }
}
