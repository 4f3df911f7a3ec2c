/*
 * Static debug helpers that change game state on demand: local in-app purchases, Facebook score
 * data, the player's save data, the live player ship, enemies, time scale, missions and score. The
 * class keeps no state of its own. Each method that needs a service builds a fresh
 * ServiceLocator.ServiceReference and uses its Reference on the spot. The methods that add coins,
 * add capsules, reset data or move the chest time call Save afterwards so the change is written
 * out. The gameplay methods assume a GameplayController with a live Player is registered.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data.Gacha;
using Pelsara.Galaga.Gameplay.Ship.Enemy;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Metagame.Missions;
using Pelsara.Galaga.Gameplay.Score;
using Pelsara.Galaga.Warping;
using Pelsara.Implementation.InAppPurchases;
using Pelsara.Implementation.Social;
using System.Collections.Generic;
using UnityEngine;


namespace Pelsara.Galaga.Gameplay.Cheat
{
	public static class Cheat
	{
		/// <summary>
		/// Amount AddCoins adds to the saved coin balance; the console label "Add 5000 coins"
		/// repeats this number, so keep the two in step.
		/// </summary>
		private const int COIN_CHEAT_AMOUNT = 5000;
		/// <summary>
		/// Amount AddWarpCapsules adds to the saved capsule count; the console label "Add 100 warp
		/// capsules" repeats this number.
		/// </summary>
		private const int WARP_CAPSULES_CHEAT_AMOUNT = 100;

		/// <summary>
		/// Grants the three extra ship products by calling MakeLocalPurchase once per product,
		/// passing null as the second argument each time.
		/// </summary>
		public static void PurchaseAllTheShips()
		{
            ServiceLocator.ServiceReference<InAppPurchaseController> inAppPurchaseController = new ServiceLocator.ServiceReference<InAppPurchaseController>();
            inAppPurchaseController.Reference.MakeLocalPurchase(Products.NonConsumables.extra_ship_01, null);
		    inAppPurchaseController.Reference.MakeLocalPurchase(Products.NonConsumables.extra_ship_02, null);
		    inAppPurchaseController.Reference.MakeLocalPurchase(Products.NonConsumables.extra_ship_03, null);
		}
		
		public static void PurchaseCoinDoubler()
		{
            ServiceLocator.ServiceReference<InAppPurchaseController> inAppPurchaseController = new ServiceLocator.ServiceReference<InAppPurchaseController>();
            inAppPurchaseController.Reference.MakeLocalPurchase(Products.NonConsumables.coin_doubler, null);
		}
		
		public static void PurchaseStarterPack()
		{
            ServiceLocator.ServiceReference<InAppPurchaseController> inAppPurchaseController = new ServiceLocator.ServiceReference<InAppPurchaseController>();
            inAppPurchaseController.Reference.MakeLocalPurchase(Products.NonConsumables.starter_pack, null);
		}
		
		/// <summary>
		/// Without publish permissions this call only starts a login that asks for them and logs a
		/// request to run the cheat again; the score data is cleared only on a later call, once the
		/// permissions are held.
		/// </summary>
		public static void ClearFacebookScore()
		{
            ServiceLocator.ServiceReference<IFacebookService> facebookService = new ServiceLocator.ServiceReference<IFacebookService>();
			if (facebookService.Reference.HasPublishPermissions())
			{
				facebookService.Reference.ClearScoreData();
			}
			else
			{
				facebookService.Reference.LoginWithPublishPermissions();
				Debug.Log( "Use cheat again" );
			}
		}
		
		/// <summary>
		/// Resets before saving; saving first would write the old data and leave the reset unsaved.
		/// </summary>
		public static void ResetPlayerData()
		{
			ServiceLocator.ServiceReference<IPlayerSaveDataService> playerSaveDataService = new ServiceLocator.ServiceReference<IPlayerSaveDataService>();
			playerSaveDataService.Reference.ResetPlayerData();
			playerSaveDataService.Reference.Save();
		}
		
		public static void MakePlayerInvulnerable()
		{
            ServiceLocator.ServiceReference<GameplayController> gameplayService = new ServiceLocator.ServiceReference<GameplayController>();
			gameplayService.Reference.Player.MakeInvulnerable();
		}
		
		public static void MakePlayerVulnerable()
		{
            ServiceLocator.ServiceReference<GameplayController> gameplayService = new ServiceLocator.ServiceReference<GameplayController>();
			gameplayService.Reference.Player.MakeVulnerable();
		}
		
		public static void GiveAbilityPickup()
		{
            ServiceLocator.ServiceReference<GameplayController> gameplayService = new ServiceLocator.ServiceReference<GameplayController>();
			gameplayService.Reference.Player.PlayerAbilityController.AddPickup();
		}
		
		public static void IncreaseShots()
		{
            ServiceLocator.ServiceReference<GameplayController> gameplayService = new ServiceLocator.ServiceReference<GameplayController>();
			gameplayService.Reference.Player.IncreaseShotCount(1);
		}
		
		public static void IncreaseFireRate()
		{
            ServiceLocator.ServiceReference<GameplayController> gameplayService = new ServiceLocator.ServiceReference<GameplayController>();
			gameplayService.Reference.Player.IncreaseFireRate(1);
		}
		
		/// <summary>
		/// Adds COIN_CHEAT_AMOUNT to the current balance and then saves, so the new total persists.
		/// </summary>
		public static void AddCoins()
		{
			ServiceLocator.ServiceReference<IPlayerSaveDataService> playerSaveDataService = new ServiceLocator.ServiceReference<IPlayerSaveDataService>();
			playerSaveDataService.Reference.GetPlayerSaveData().Coins.AddAmount(COIN_CHEAT_AMOUNT);
			playerSaveDataService.Reference.Save();
		}

		public static void AddWarpCapsules()
		{
			ServiceLocator.ServiceReference<IPlayerSaveDataService> playerSaveDataService = new ServiceLocator.ServiceReference<IPlayerSaveDataService>();
			playerSaveDataService.Reference.GetPlayerSaveData().WarpCapsules.AddAmount(WARP_CAPSULES_CHEAT_AMOUNT);
			playerSaveDataService.Reference.Save();
		}

		/// <summary>
		/// Sets Unity's global time scale, so everything driven by scaled time runs four times as
		/// fast; SpeedDown sets 1, the normal rate, not whatever value was in use before.
		/// </summary>
		public static void SpeedUp()
		{
			Time.timeScale = 4f;
		}
		
		public static void SpeedDown()
		{
			Time.timeScale = 1f;
		}

		/// <summary>
		/// Spawns a SpecialCommander through EnemyManager and places it at the first cached point
		/// of the "FS_Friend" spline, requested with zero vectors for both position arguments. Its
		/// rotation is cleared before CheatInitializeEnemyTwin runs.
		/// </summary>
		public static void SpawnTwin()
		{
			ServiceLocator.ServiceReference<GameplayController> gameplayService = new ServiceLocator.ServiceReference<GameplayController>();
			EnemyShip twin = gameplayService.Reference.EnemyManager.SpawnEnemy(Enemy.Type.SpecialCommander);
			Splines.Spline spline = gameplayService.Reference.SplineController.GetSpline(Vector3.zero, Vector3.zero, "FS_Friend");
			twin.transform.position = spline.CachedWorldPosition[0];
			twin.transform.eulerAngles = Vector3.zero;
			twin.CheatInitializeEnemyTwin();
		}

		/// <summary>
		/// Sets ObtainedTime to now minus EveryXHours plus ten seconds, so ObtainedTime plus
		/// EveryXHours falls ten seconds ahead. For example, with EveryXHours = 4 at 12:00:00 local
		/// time, ObtainedTime becomes 08:00:10, and four hours after that is 12:00:10. The value is
		/// stored as DateTime ticks taken from local time.
		/// </summary>
		public static void GetFreeChestIn10Sec()
		{
			ServiceLocator.ServiceReference<IPlayerSaveDataService> playerSaveDataService = new ServiceLocator.ServiceReference<IPlayerSaveDataService>();
			ServiceLocator.ServiceReference<ConfigService> configService = new ServiceLocator.ServiceReference<ConfigService>();
			
			int hours = configService.Reference.Config.FreeRewardChestConfig.EveryXHours;

			playerSaveDataService.Reference.GetPlayerSaveData().FreeRewardChestData.ObtainedTime = System.DateTime.Now.AddHours(-hours).AddSeconds(10).Ticks;
			playerSaveDataService.Reference.Save();
		}

        /// <summary>
        /// Passes the index straight to OverwriteActiveSlot; the console commands pass 0 to 3.
        /// </summary>
        public static void SetActivePowerup(int targetPowerupIndex)
		{
			ServiceLocator.ServiceReference<GameplayController> gameplayService = new ServiceLocator.ServiceReference<GameplayController>();
			gameplayService.Reference.Player.PlayerAbilityController.OverwriteActiveSlot( targetPowerupIndex );
		}

        /// <summary>
        /// Changes each Locked sector to Buyable and leaves sectors in any other state as they are.
        /// The list returned by GetPlayerSaveData is edited in place.
        /// </summary>
        public static void UnlockAllSectors()
        {
            ServiceLocator.ServiceReference<IPlayerSaveDataService> playerSaveDataService = new ServiceLocator.ServiceReference<IPlayerSaveDataService>();
            List<WarpSectorData> sectorsData = playerSaveDataService.Reference.GetPlayerSaveData().WarpSectorsData;
            for ( int i = 0; i < sectorsData.Count; i++ )
            {
                if ( sectorsData[i].State == WarpSector.State.Locked )
                {
                    sectorsData[i].State = WarpSector.State.Buyable;
                }
            }
        }

        /// <summary>
        /// Calls CheatComplete on whatever GetCurrentMission returns.
        /// </summary>
        public static void CompleteMission()
        {
            ServiceLocator.ServiceReference<MissionService> missionService = new ServiceLocator.ServiceReference<MissionService>();
            missionService.Reference.GetCurrentMission().CheatComplete();
        }

        /// <summary>
        /// Adds the amount as group score at the world origin.
        /// </summary>
        public static void AddScore(int targetScore)
        {
			ServiceLocator.ServiceReference<ScoreController> scoreController = new ServiceLocator.ServiceReference<ScoreController>();
			scoreController.Reference.AddGroupScore(targetScore, Vector3.zero);
        }
    }
}
