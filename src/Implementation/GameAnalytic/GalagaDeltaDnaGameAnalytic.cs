namespace Pelsara.Implementation.GameAnalytic
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using Achievements;
    using DeltaDNA;
    using Framework.Core.ServiceLocator;
    using Galaga.Gameplay;
    using Galaga.Gameplay.PlayerData;
    using Galaga.Gameplay.Ship.Enemy;
    using Galaga.Gameplay.Ship.Player;
    using Galaga.Metagame.Currency;
    using Galaga.Metagame.Missions;
    using Galaga.UI;
    using Galaga.UI.Screens;
    using InAppPurchases;
    using static Pelsara.Implementation.InAppPurchases.Products;
    using Prime31;
    using Social;
    using UnityEngine;
    using Galaga.Warping;

    public class GalagaDeltaDnaGameAnalytic : DeltaDnaGameAnalytic
    {
        private ServiceReference<Galaga.StateMachine.Game.GameStateMachine> gameStateService;
        private ServiceReference<IFacebookService> facebookService;
        private ServiceReference<GameplayController> gameplayService;
        private ServiceReference<AchievementsController> achievementService;
        private ServiceReference<IPlayerSaveDataService> playerSaveDataService;
        private ServiceReference<Galaga.Gameplay.Score.ScoreController> scoreService;
        private ServiceReference<InAppPurchaseController> inAppService;
        private ServiceReference<MissionService> missionService;
        private ServiceReference<InGameWarpCapsulesController> inGameWarpCapsulesControllerService;
        private ServiceReference<InGameCoinsController> inGameCoinControllerService;
        private ServiceReference<ConfigService> configurationService;

        private ServiceReference<UIManager> uiManager;

        private Guid currentRunGuid;
        private PlayerShipType currentShipType;

        private ServiceReference<WarpSectorService> warpSectorService;
        private ExtraOption usedExtraOption;

        private ExtraOption displayedExtraOption;

        public GalagaDeltaDnaGameAnalytic()
        {
            this.playerSaveDataService.Reference.OnNewPlayerDataCreatedEvent += this.OnNewPlayerDataCreated;
            this.facebookService.Reference.OnLocalUserLoadedSuccessEvent += this.OnLocalUserLoadedSuccess;
            this.inAppService.Reference.OnInAppProductStatusChangedEvent += this.OnInAppProductStatusChanged;
            this.gameStateService.Reference.GetTransition<Galaga.StateMachine.Game.StartGameTransition>().OnStartTransitionEvent += this.OnGameplayStarted;
            this.uiManager.WaitForInstance(this.OnUIManagerReady);
        }

        private void OnLocalUserLoadedSuccess(FacebookUser facebookUser)
        {
            GameEvent newEvent = new GameEvent("socialConnect");
            newEvent.AddParam("gender", facebookUser.Gender.ToUpper());
            newEvent.AddParam("userCountry", facebookUser.Location);
            newEvent.AddParam("socialPlatform", "Facebook");
            newEvent.AddParam("birthYear", facebookUser.BirthYear);
            this.RecordEvent(newEvent);
        }

        private void OnUIManagerReady(UIManager instance)
        {
            this.uiManager.Reference.OnScreenChangedEvent += this.OnScreenChangedEvent;
        }

        private void OnScreenChangedEvent(UIBaseScreen previous, UIBaseScreen current)
        {
            if (previous.name == "GameOverScreen" && current.name != "In Game")
                this.RecordGameEnded();
        }

        private void OnNewPlayerDataCreated()
        {
            GameEvent newEvent = new GameEvent("newPlayer");
            string creationDate = DDNA.GetCurrentTimestamp();
            int coinsBalance = this.playerSaveDataService.Reference.GetPlayerSaveData().Coins.Amount;

            newEvent.AddParam("accountCreationDate", creationDate);
            newEvent.AddParam("coinsBalance", coinsBalance);

            this.RecordEvent(newEvent);
        }

        private void OnGameplayStarted()
        {
            this.usedExtraOption = null;
            this.displayedExtraOption = null;

            this.currentRunGuid = Guid.NewGuid();

            this.currentShipType = this.gameplayService.Reference.Player.PlayerShips[0].PlayerShipConfig.PlayerShipType;

            GameEvent newEvent = new GameEvent("missionStarted");
            newEvent.AddParam("missionID", this.currentRunGuid);
            newEvent.AddParam("isTutorial", false);
            newEvent.AddParam("shipID", this.currentShipType);
            newEvent.AddParam("coinsBalance", this.playerSaveDataService.Reference.GetPlayerSaveData().Coins.Amount);
            newEvent.AddParam("capsuleBalance", this.playerSaveDataService.Reference.GetPlayerSaveData().WarpCapsules.Amount);
            newEvent.AddParam("missionName", "Generic Mission Name");
            newEvent.AddParam("initialSector", (this.gameplayService.Reference.StartingSector + 1).ToString());

            int warpCost = 0;

            if (this.gameplayService.Reference.StartingSector > 0)
            {
                warpCost = this.warpSectorService.Reference.GetWarpSector(this.gameplayService.Reference.StartingSector).WarpCapsulesRequiredToWarp;
            }


            newEvent.AddParam("capsuleSpent", warpCost);
            this.RecordEvent(newEvent);

        }

        private void OnInAppProductStatusChanged(NonConsumables productId, bool status)
        {
            if (status == false)
            {
                return;
            }
            if (productId == NonConsumables.Free)
            {
                return;
            }

            GameEvent newEvent = new GameEvent("transaction");

            Dictionary<string, object> data = new Dictionary<string, object>()
            {
                { "itemAmount",1},
                {"itemName",productId.ToString()},
                {"itemType",this.GetItemType(productId)}
            };

            Dictionary<string, object> item = new Dictionary<string, object>()
            {
                {"item",data}
            };

            Dictionary<string, object> productsReceived = new Dictionary<string, object>()
            {
                {"items",new List<object>(){item}}
            };

            newEvent.AddParam("productsReceived", productsReceived);
#if UNITY_ANDROID
#else
            
            Dictionary<string, object> realCurrency = new Dictionary<string, object>() { };

            IAPProduct targetProduct = this.inAppService.Reference.GetProduct(productId);
            if (targetProduct != null)
            {
                string currencyAmount = targetProduct.price;
                var regex = new System.Text.RegularExpressions.Regex(@"\D");
                currencyAmount = regex.Replace(currencyAmount, string.Empty);
                int currencyAmountInCents = int.Parse(currencyAmount);
                realCurrency.Add("realCurrencyType", targetProduct.currencyCode);
                realCurrency.Add("realCurrencyAmount", currencyAmountInCents);
            }

            Dictionary<string, object> productsSpent = new Dictionary<string, object>() 
            {
                {"realCurrency", realCurrency }
            };


            newEvent.AddParam("productsSpent", productsSpent);
#endif
            newEvent.AddParam("productID", productId.ToString());
            newEvent.AddParam("capsuleBalance", this.playerSaveDataService.Reference.GetPlayerSaveData().WarpCapsules.Amount);
            newEvent.AddParam("coinsBalance", this.playerSaveDataService.Reference.GetPlayerSaveData().Coins.Amount);
            newEvent.AddParam("transactionName", this.GetItemType(productId));
            newEvent.AddParam("transactionType", "PURCHASE");
            this.RecordEvent(newEvent);
        }


        private string GetItemType(NonConsumables productId)
        {
            string result = string.Empty;

            switch (productId)
            {
                case NonConsumables.extra_ship_01:
                    result = "Ship";
                    break;
                case NonConsumables.extra_ship_02:
                    result = "Ship";
                    break;
                case NonConsumables.extra_ship_03:
                    result = "Ship";
                    break;
                case NonConsumables.starter_pack:
                    result = "Starter Pack";
                    break;
                case NonConsumables.coin_doubler:
                    result = "Coin Doubler";
                    break;
            }

            return result;
        }

        public void RecordGameEnded()
        {
            GameEvent newEvent = new GameEvent("missionCompleted");

            //  Run Specific Information
            newEvent.AddParam("capsuleCollected", this.inGameWarpCapsulesControllerService.Reference.Currency.Amount);
            newEvent.AddParam("missionID", this.currentRunGuid);
            newEvent.AddParam("shipID", this.currentShipType);
            newEvent.AddParam("userScore", this.scoreService.Reference.Score);

            //  Score Multipliers
            newEvent.AddParam("nbFireratePickup", this.achievementService.Reference.CurrentRunAchievementData.AmountOfCollectedPickUpsOfType(Galaga.Gameplay.Pickups.PickUpType.FireRate));
            newEvent.AddParam("coinsHyperspace", this.achievementService.Reference.CurrentRunAchievementData.AmountOfCollectedPickUpsOfType(Galaga.Gameplay.Pickups.PickUpType.HyperSpaceCoins));
            newEvent.AddParam("coinsEnemies", this.achievementService.Reference.CurrentRunAchievementData.AmountOfCollectedPickUpsOfType(Galaga.Gameplay.Pickups.PickUpType.Coins));

            //  Enemy Killed Count
            foreach (Enemy.Type enemy in Enum.GetValues(typeof(Enemy.Type)))
            {
                int killCount = this.achievementService.Reference.CurrentRunAchievementData.AmountOfKilledEnemiesOfType(enemy);

                string eventKey = string.Format("nb{0}Killed", enemy);

                if (enemy == Enemy.Type.Bee)
                {
                    eventKey = "nbBeesKilled";
                }

                newEvent.AddParam(eventKey, killCount);
            }

            //  Abilities Used
            newEvent.AddParam("nbAbilityAUsed", this.achievementService.Reference.CurrentRunAchievementData.ActivatedAbilitiesSlotCount[0]);
            newEvent.AddParam("nbAbilityBUsed", this.achievementService.Reference.CurrentRunAchievementData.ActivatedAbilitiesSlotCount[1]);
            newEvent.AddParam("nbAbilityCUsed", this.achievementService.Reference.CurrentRunAchievementData.ActivatedAbilitiesSlotCount[2]);
            newEvent.AddParam("nbAbilityDUsed", this.achievementService.Reference.CurrentRunAchievementData.ActivatedAbilitiesSlotCount[3]);

            //  Twin Ships
            newEvent.AddParam("nbTwinShipActivated", this.achievementService.Reference.CurrentRunAchievementData.TwinShipCount);

            //  Video and Extras Options
            newEvent.AddParam("continueVideoShown", this.achievementService.Reference.CurrentRunAchievementData.VideoToRespawnOptionDisplayed >= 1);
            newEvent.AddParam("continueVideoWatched", this.achievementService.Reference.CurrentRunAchievementData.RespawnRewardedVideoWatched >= 1);
            newEvent.AddParam("moreCoinsVideoShown", this.achievementService.Reference.CurrentRunAchievementData.BonusCoinsRewardVideoOptionDisplayed >= 1);
            newEvent.AddParam("moreCoinsVideoWatched", this.achievementService.Reference.CurrentRunAchievementData.BonusCoinsAdWatched >= 1);
            newEvent.AddParam("scoreShare", this.achievementService.Reference.CurrentRunAchievementData.NativeScoreShared >= 1);
            newEvent.AddParam("coinsBalance", this.playerSaveDataService.Reference.GetPlayerSaveData().Coins.Amount);
            newEvent.AddParam("coinsCollected", this.inGameCoinControllerService.Reference.Currency.Amount);

            {
                int coinsAmount = 0;
                if (this.achievementService.Reference.CurrentRunAchievementData.PaidToRespawn > 0)
                {
                    coinsAmount = this.configurationService.Reference.Config.ContinueCost;
                }

                newEvent.AddParam("continueCoinsCost", coinsAmount);
            }

            //  IsTutorial
            newEvent.AddParam("isTutorial", false);

            //  Sector Reached
            newEvent.AddParam("sectorReached", this.achievementService.Reference.CurrentRunAchievementData.MaximumSectorReached);

            //  Mission Name
            newEvent.AddParam("missionName", "Generic Mission Name");

            //  Displayed ExtraOption
            if (this.displayedExtraOption != null)
            {
                if (this.displayedExtraOption.GetType() == typeof(MoreCoinsExtraOption))
                {
                    newEvent.AddParam("moreCoinsVideoShown", true);
                    newEvent.AddParam("purchaseShipShown", false.ToString());
                    newEvent.AddParam("upgradeButtonShown", false.ToString());
                }
                else if (this.displayedExtraOption.GetType() == typeof(BuyNewShipExtraOption))
                {
                    newEvent.AddParam("moreCoinsVideoShown", false);
                    newEvent.AddParam("purchaseShipShown", true.ToString());
                    newEvent.AddParam("upgradeButtonShown", false.ToString());
                }
                else if (this.displayedExtraOption.GetType() == typeof(UpgradeShipExtraOption))
                {
                    newEvent.AddParam("moreCoinsVideoShown", false);
                    newEvent.AddParam("purchaseShipShown", false.ToString());
                    newEvent.AddParam("upgradeButtonShown", true.ToString());
                }
            }
            else
            {
                newEvent.AddParam("moreCoinsVideoShown", false);
                newEvent.AddParam("purchaseShipShown", false.ToString());
                newEvent.AddParam("upgradeButtonShown", false.ToString());
            }
            //  Used ExtraOption
            if (this.usedExtraOption != null)
            {
                if (this.usedExtraOption.GetType() == typeof(MoreCoinsExtraOption))
                {
                    newEvent.AddParam("upgradeButtonClicked", false.ToString());
                    newEvent.AddParam("purchaseShipClicked", false.ToString());
                    newEvent.AddParam("moreCoinsVideoWatched", true);
                }
                else if (this.usedExtraOption.GetType() == typeof(BuyNewShipExtraOption))
                {
                    newEvent.AddParam("upgradeButtonClicked", false.ToString());
                    newEvent.AddParam("purchaseShipClicked", true.ToString());
                    newEvent.AddParam("moreCoinsVideoWatched", false);
                }
                else if (this.usedExtraOption.GetType() == typeof(UpgradeShipExtraOption))
                {
                    newEvent.AddParam("upgradeButtonClicked", true.ToString());
                    newEvent.AddParam("purchaseShipClicked", false.ToString());
                    newEvent.AddParam("moreCoinsVideoWatched", false);
                }
            }
            else
            {
                newEvent.AddParam("upgradeButtonClicked", false.ToString());
                newEvent.AddParam("purchaseShipClicked", false.ToString());
                newEvent.AddParam("moreCoinsVideoWatched", false);
            }
            this.RecordEvent(newEvent);
        }

        public void UsedExtraOption(ExtraOption extraOption)
        {
            this.usedExtraOption = extraOption;
        }

        public void DisplayedExtraOption(ExtraOption displayedOption)
        {
            this.displayedExtraOption = displayedOption;
        }
    }
}
