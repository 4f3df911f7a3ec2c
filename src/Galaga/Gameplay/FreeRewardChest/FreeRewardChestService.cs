/*
 * Lazily creates the one FreeRewardChest the game uses on first access and returns that same
 * instance afterwards. When the save data's Claimed value is 0, the new chest is forced ready, so
 * it is available at once instead of waiting for the timer.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay.PlayerData;

namespace Pelsara.Galaga.Gameplay.FreeRewardChest
{
    public class FreeRewardChestService
    {
        #region References
        private ServiceReference<IPlayerSaveDataService> playerSaveDataService;
        #endregion

        private FreeRewardChest freeRewardChest;
        private PlayerSaveData playerSaveData;

        public FreeRewardChest FreeRewardChest
        {
            get
            {
                // Created only once, so the amounts rolled in the constructor stay the same for
                // every later reader.
                if (this.freeRewardChest == null)
                {
                    this.freeRewardChest = new FreeRewardChest();
                    playerSaveData = this.playerSaveDataService.Reference.GetPlayerSaveData();
                    if (playerSaveData.FreeRewardChestData.Claimed == 0)
                    {
                        this.freeRewardChest.ForceReady(); 
                    }
                }
                return freeRewardChest;
            }
        }
    }
}
