using UnityEngine;

namespace Pelsara.Galaga.Warping
{
    /// <summary>
    /// One entry per warp sector on the sector map, in sector order: the warp capsules it costs to
    /// open that sector. Needs at least one entry, since a new profile opens sector 0.
    /// </summary>
    [CreateAssetMenu(fileName = "WarpSectorsConfig", menuName = "ScriptableObject/Galaga/Config/WarpSectorsConfig")]
    public class WarpSectorsConfig : ScriptableObject
    {
        #region Serialized Fields
        [SerializeField]
        private int[] warpCapsulesRequiredToWarp = new int[0];
        #endregion

        #region Methods
        public int GetAmountOfWarpSectorConfigs()
        {
            return warpCapsulesRequiredToWarp.Length;
        }

        public int GetWarpCapsulesRequiredToWarp(int sectorIndex)
        {
            return warpCapsulesRequiredToWarp[sectorIndex];
        }
        #endregion
    }
}
