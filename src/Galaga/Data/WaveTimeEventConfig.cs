namespace Pelsara.Galaga.Data
{
    /// <summary>
    /// A wave event with its start delay, counted from the start of the previous event of the wave.
    /// </summary>
    public class WaveTimeEventConfig
    {
        private float time;
        private WaveEventConfig waveEventConfig;

        public float Time
        {
            get { return time; }
        }

        public WaveEventConfig WaveEventConfig
        {
            get { return waveEventConfig; }
        }

        public void SetTime(float targetTime)
        {
            time = targetTime;
        }

        public void SetWaveEventConfig(WaveEventConfig targetWaveEventConfig)
        {
            waveEventConfig = targetWaveEventConfig;
        }
    }
}
