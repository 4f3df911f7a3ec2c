using System;
using UnityEngine;

namespace Pelsara.Galaga.Warping
{
    /// <summary>
    /// Saved state of one warp sector; PlayerSaveData keeps one per configured sector.
    /// </summary>
    [Serializable]
    public class WarpSectorData
    {
        [SerializeField]
        private WarpSector.State state = WarpSector.State.Locked;

        public WarpSector.State State
        {
            get { return state; }
            set { state = value; }
        }
    }
}
