using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.PlayerData;

namespace Pelsara.Galaga.Warping
{
    /// <summary>
    /// Sector map rules: sectors reached in play become Buyable, a Buyable sector is opened once by
    /// spending its warp capsules from the saved wallet, and an Open sector can be warped into.
    /// </summary>
    public class WarpSectorService
    {
        private readonly ServiceReference<ConfigService> configService = new ServiceReference<ConfigService>();
        private readonly ServiceReference<IPlayerSaveDataService> playerSaveDataService = new ServiceReference<IPlayerSaveDataService>();

        public WarpSector GetWarpSector(int sectorIndex)
        {
            var state = GetSectorData(sectorIndex).State;
            var cost = configService.Reference.Config.WarpSectorsConfig.GetWarpCapsulesRequiredToWarp(sectorIndex);
            return new WarpSector(state, cost);
        }

        /// <summary>
        /// Makes every Locked sector up to and including sectorIndex Buyable; saves if any changed.
        /// </summary>
        public void UnlockSectorsUpTo(int sectorIndex)
        {
            var sectorsData = playerSaveDataService.Reference.GetPlayerSaveData().WarpSectorsData;
            bool changed = false;
            for (int i = 0; i <= sectorIndex && i < sectorsData.Count; i++)
            {
                if (sectorsData[i].State == WarpSector.State.Locked)
                {
                    sectorsData[i].State = WarpSector.State.Buyable;
                    changed = true;
                }
            }

            if (changed)
            {
                playerSaveDataService.Reference.Save();
            }
        }

        /// <summary>
        /// Opens a Buyable sector, spending its warp capsules, and saves. Returns false and changes
        /// nothing when the sector is not Buyable or the wallet holds too few capsules.
        /// </summary>
        public bool OpenWarpSector(int sectorIndex)
        {
            var warpSector = GetWarpSector(sectorIndex);
            var playerSaveData = playerSaveDataService.Reference.GetPlayerSaveData();
            if (warpSector.SectorState != WarpSector.State.Buyable || !playerSaveData.WarpCapsules.HasAmount(warpSector.WarpCapsulesRequiredToWarp))
            {
                return false;
            }

            playerSaveData.WarpCapsules.RemoveAmount(warpSector.WarpCapsulesRequiredToWarp);
            GetSectorData(sectorIndex).State = WarpSector.State.Open;
            playerSaveDataService.Reference.Save();
            return true;
        }

        /// <summary>
        /// Only Open sectors can be warped into; the caller then starts the run in that sector.
        /// </summary>
        public bool CanWarpToSector(int sectorIndex)
        {
            return GetSectorData(sectorIndex).State == WarpSector.State.Open;
        }

        private WarpSectorData GetSectorData(int sectorIndex)
        {
            return playerSaveDataService.Reference.GetPlayerSaveData().WarpSectorsData[sectorIndex];
        }
    }
}
