namespace Pelsara.Galaga.Warping
{
    /// <summary>
    /// Read-only view of one warp sector: its saved state and the capsules it costs to open.
    /// </summary>
    public class WarpSector
    {
        /// <summary>
        /// Locked sectors cannot be bought yet, Buyable ones can be opened with warp capsules, and
        /// Open ones can be warped into. Locked is the default of new save data.
        /// </summary>
        public enum State
        {
            Locked,
            Buyable,
            Open
        }

        private readonly State sectorState;
        private readonly int warpCapsulesRequiredToWarp;

        public WarpSector(State sectorState, int warpCapsulesRequiredToWarp)
        {
            this.sectorState = sectorState;
            this.warpCapsulesRequiredToWarp = warpCapsulesRequiredToWarp;
        }

        public State SectorState
        {
            get { return sectorState; }
        }

        public int WarpCapsulesRequiredToWarp
        {
            get { return warpCapsulesRequiredToWarp; }
        }
    }
}
