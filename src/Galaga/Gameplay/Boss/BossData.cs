namespace Pelsara.Galaga.Gameplay.Boss
{
    /// <summary>
    /// One boss fight, built from a row of the boss table: the health of each hit part, the tractor
    /// beam timing and the burst sequence each cannon fires.
    /// </summary>
    public class BossData
    {
        public string key;
        public int sector;
        /// <summary>
        /// Seconds from the start of the fight (and from the end of each beam) to the next beam.
        /// </summary>
        public float tractorBeamStart;
        public float tractorBeamDuration;
        public int hitPartHP;
        public CannonBurstSequence[] cannonBurstSequences;
    }
}
