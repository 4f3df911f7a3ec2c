namespace Pelsara.Galaga.Data
{
    /// <summary>
    /// Config of a grid stage; it adds how long the grid waits before its enemies start attacking.
    /// </summary>
    public class GridStageConfig : StageConfig
    {
        private float attackPhaseDelay;

        /// <summary>
        /// Seconds from the grid's start to its first dive.
        /// </summary>
        public float AttackPhaseDelay
        {
            get { return attackPhaseDelay; }
        }

        public void SetAttackPhaseDelay(float delay)
        {
            attackPhaseDelay = delay;
        }
    }
}
