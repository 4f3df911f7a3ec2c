/*
 * Drives the menu screens through HostSession's Click and the session's typed commands, then
 * checks the results in three places. It reads on-screen labels through Shown, the saved profile
 * through Profile, and private component fields through reflection. The path constants are
 * prefixes that are joined with child names to address scene objects. Many tests first run console
 * commands to grant coins, capsules, ships or unlocks. The persistence test boots a second Session
 * on the same data path after clearing the locator. Each test ends by asserting Engine.Errors is
 * empty.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using Host;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Framework.Localization.UI;
using Pelsara.Framework.Utilities;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.Metagame.Missions;
using Pelsara.Galaga.UI;
using Pelsara.Galaga.UI.Screens;
using Pelsara.Galaga.Warping;
using Pelsara.Implementation.InAppPurchases;
using Pelsara.Implementation.Social;
using StandIn;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The menu jobs (save data, upgrades, ships, shops, chest, sector map, settings, texts, credits), played
    /// through the host's scenes and typed commands.</summary>
    [Collection("Engine")]
    public class MenuJobTests : HostSession
    {
        private const string Menu = "Canvas/UIManager/Menu/";
        /// <summary>
        /// Addresses the cloned upgrade entry by its clone name, so Entry paths reach that entry's
        /// children.
        /// </summary>
        private const string Entry = "Canvas/UIManager/Upgrades/Entries/UpgradeEntry(Clone)/";
        private const string Carousel = "Canvas/UIManager/PlayerShipSelectScreen/Carousel/";
        private const string Popup = "Canvas/UIManager/OverlayPopupScreen/";
        private const string Sectors = "Canvas/SectorMapWorld/SectorMapCanvas/ScrollView/Content/";

        /// <summary>
        /// The profile is fetched from the service on every read, so after a restart it comes from
        /// the newly registered service.
        /// </summary>
        private static PlayerSaveData Profile => Service<IPlayerSaveDataService>().GetPlayerSaveData();

        /// <summary>The text of an active label, or null.</summary>
        private static string Shown(string path)
        {
            // Returns null when the path finds no object, when the object has no Text, or when the
            // Text is disabled.
            Text text = Session.Find(path)?.GetComponent<Text>();
            return text != null && text.enabled ? text.text : null;
        }

        private static bool IsShown(string screen)
        {
            return Service<UIManager>().IsScreenShown(screen);
        }

        private static T Field<T>(object target, string name)
        {
            // GetField looks only at the runtime type's own non-public instance fields. If the
            // name is not found, it returns null and the GetValue call then throws.
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        [Fact]
        public void TheProfileIsSavedEncryptedInPlayerPrefsAndIsThereAgainOnTheNextStart()
        {
            // AddCoins grants 5000: after the 150-coin upgrade below the saved total is 4850.
            session.Run("console AddCoins");
            session.Run("console AddWarpCapsules");
            session.Run("console PurchaseCoinDoubler");
            session.Run("console UnlockAllSectors");
            Click(Menu + "UpgradesButton");
            Click(Entry + "UpgradeButton");
            Click("Canvas/UIManager/Upgrades/MenuButton");
            // The mission ID and chest time are captured before the restart so the next session
            // can be compared against them.
            string mission = Service<MissionService>().GetCurrentMission().GetID();
            long chestTime = Profile.FreeRewardChestData.ObtainedTime;

            // The stored value is Base64. Its bytes must fill whole 16-byte blocks and must not
            // contain "coins" as readable text.
            byte[] stored = Convert.FromBase64String(PlayerPrefs.GetString("PLAYER_DATA_KEY"));
            Assert.Equal(0, stored.Length % 16);
            Assert.DoesNotContain("coins", Encoding.UTF8.GetString(stored), StringComparison.OrdinalIgnoreCase);

            ServiceLocator.Instance.RemoveAll();
            // Seed 2 differs from the first session's seed, yet the loaded mission must still
            // match.
            var next = new Session(Engine.PersistentDataPath, 2);
            next.Wait(8f);
            Assert.Equal(4850, Profile.Coins.Amount);
            Assert.Equal(100, Profile.WarpCapsules.Amount);
            Assert.Equal("4850", Shown("Canvas/UIManager/MenuCoinDisplay/Coins"));
            Assert.True(Service<InAppPurchaseController>().HasInAppPurchase(Products.NonConsumables.coin_doubler));
            Assert.False(Service<InAppPurchaseController>().HasInAppPurchase(Products.NonConsumables.extra_ship_01));
            Assert.True(Service<AbilityUpgradeFactory>().GetAbility(PlayerShipType.Galaga, AbilityType.Spreadshot).IsUpgrading());
            // Index 1 holds the sector that UnlockAllSectors made buyable, and its state survives
            // the restart.
            Assert.Equal(WarpSector.State.Buyable, Profile.WarpSectorsData[1].State);
            Assert.Equal(mission, Service<MissionService>().GetCurrentMission().GetID());
            Assert.Equal(chestTime, Profile.FreeRewardChestData.ObtainedTime);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AnUpgradeStartsForCoinsFinishesAtOnceForCoinsAndItsBadgeShowsWhenItsTimeIsUp()
        {
            session.Run("console AddCoins");
            Click(Menu + "UpgradesButton");
            Assert.Equal("Spreadshot", Shown(Entry + "Name"));
            // Fresh profile: the first Spreadshot level costs 150 coins.
            Assert.Equal("150", Shown(Entry + "UpgradeButton/Cost"));
            AbilityUpgrade spreadshot = Service<AbilityUpgradeFactory>().GetAbility(PlayerShipType.Galaga, AbilityType.Spreadshot);

            Click(Entry + "UpgradeButton");
            // 5000 granted minus 150 spent leaves 4850.
            Assert.Equal(4850, Profile.Coins.Amount);
            Assert.True(spreadshot.IsUpgrading());
            // The regex allows 00:00 or 00:01 minutes, so the first level must finish in under two
            // minutes.
            Assert.Matches(@"^READY IN 00:0[01]:\d\d$", Shown(Entry + "UpgradeTime"));
            Assert.Equal("150", Shown(Entry + "ReadyButton/Cost"));
            // While the upgrade runs, the upgrade button is replaced by the ready button.
            Assert.Null(Session.Find(Entry + "UpgradeButton"));

            // Finishing at once costs another 150, so 4850 drops to 4700.
            Click(Entry + "ReadyButton");
            Assert.Equal(4700, Profile.Coins.Amount);
            Assert.False(spreadshot.IsUpgrading());
            Assert.Equal(1, spreadshot.GetCurrentLevel());
            // One progress block showing progressSprite stands for level 1.
            Assert.Equal(1, Session.Find(Entry + "Progress").GetComponentsInChildren<Image>().Count(block => block.sprite.name == "progressSprite"));
            Assert.Equal("NEXT: More bullets", Shown(Entry + "NextUpgrade"));
            Assert.Equal("400", Shown(Entry + "UpgradeButton/Cost"));

            // The next level takes 10 minutes; its badge shows on the menu once they are over.
            Click(Entry + "UpgradeButton");
            Click("Canvas/UIManager/Upgrades/MenuButton");
            Assert.Null(Shown(Menu + "UpgradesButton/NotificationCount/Number"));
            // Moving the bought time of slot 0 back ten minutes in ticks makes the second level
            // count as finished without waiting.
            Profile.GetShipUpgradeData(PlayerShipType.Galaga).UpgradeSlots[0].BoughtTime -= TimeSpan.FromMinutes(10).Ticks;
            // A trip through Highscores and back to the menu is what the badge is checked after.
            Click(Menu + "HighscoresButton");
            Click("Canvas/UIManager/Highscores/CloseButton");
            Assert.Equal("1", Shown(Menu + "UpgradesButton/NotificationCount/Number"));
            Assert.Equal(2, spreadshot.GetCurrentLevel());

            // Opening the upgrades screen once clears the badge.
            Click(Menu + "UpgradesButton");
            Click("Canvas/UIManager/Upgrades/MenuButton");
            Assert.Null(Shown(Menu + "UpgradesButton/NotificationCount/Number"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ShipSelectBrowsesShipsAndAbilitiesFailsAnUnpaidPurchaseAndSelectsAnOwnedShip()
        {
            Click(Menu + "ShipSelectButton");
            Assert.True(IsShown("PlayerShipSelectScreen"));
            Assert.Equal("Galaga", Shown(Carousel + "ShipSelectData/ShipName"));
            // The second carousel item is a clone of the first, holding Galaxian.
            Assert.Equal("Galaxian", Shown(Carousel + "ShipSelectData(Clone)/ShipName"));
            Assert.Equal("Spreadshot", Shown(Carousel + "ShipSelectData/AbilityName"));
            // Clicking the cloned ability entry switches the shown ability from Spreadshot to Twin
            // Laser.
            Click(Carousel + "ShipSelectData/Abilities/Ability(Clone)");
            Assert.Equal("Twin Laser", Shown(Carousel + "ShipSelectData/AbilityName"));
            Click("Canvas/UIManager/PlayerShipSelectScreen/NextShipButton");
            // One second lets the carousel settle on Galaxian.
            session.Wait(1f);

            // Galaxian isn't owned: its buy button goes to the billing stand-in, which answers unpaid.
            string galaxian = Carousel + "ShipSelectData(Clone)/";
            // An unowned ship offers only a buy button.
            Assert.Null(Session.Find(galaxian + "SelectButton"));
            Click(galaxian + "BuyButton");
            Assert.Equal("Purchase failed", Shown(Popup + "Title"));
            // The ship model is absent while the failure popup is up and returns once the popup
            // closes.
            Assert.Null(Session.Find(galaxian + "ShipPosition/PlayerShip_Galaxian(Clone)/Model"));
            Click(Popup + "Button");
            Assert.False(IsShown("OverlayPopupScreen"));
            Assert.NotNull(Session.Find(galaxian + "ShipPosition/PlayerShip_Galaxian(Clone)/Model"));
            Assert.False(Service<InAppPurchaseController>().HasInAppPurchase(Products.NonConsumables.extra_ship_01));

            // After PurchaseAllTheShips, Galaxian is owned, so the select button exists.
            session.Run("console PurchaseAllTheShips");
            Click(galaxian + "SelectButton");
            Assert.True(IsShown("Menu"));
            Assert.Equal(PlayerShipType.Galaxian, Service<GameDataController>().GameData.SelectedPlayerShip.PlayerShipType);
            GameplayController gameplay = Service<GameplayController>();
            Assert.True(gameplay.Player.gameObject.activeSelf);
            // The player then holds exactly one ship, and it is a Galaxian.
            Assert.Equal(PlayerShipType.Galaxian, gameplay.Player.PlayerShips.Single().PlayerShipConfig.PlayerShipType);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void UnpaidShopPurchasesFailWithTheGamesMessageAndRestoringFindsNothing()
        {
            Click(Menu + "WelcomePackButton");
            Assert.Equal("+5000 COINS", Shown("Canvas/UIManager/WelcomePackShop/CoinsOffer"));
            Click("Canvas/UIManager/WelcomePackShop/BuyButton");
            // A failed buy opens a popup titled "Purchase failed". Dismissing it leaves the shop
            // screen open.
            Assert.Equal("Purchase failed", Shown(Popup + "Title"));
            Click(Popup + "Button");
            Assert.True(IsShown("WelcomePackShop"));
            Assert.NotNull(Session.Find("Canvas/UIManager/WelcomePackShop/ShipVisual"));
            Click("Canvas/UIManager/WelcomePackShop/MenuButton");

            Click(Menu + "CoinDoublerButton");
            Click("Canvas/UIManager/CoinDoublerShop/BuyButton");
            Assert.Equal("Purchase failed", Shown(Popup + "Title"));
            Click(Popup + "Button");
            Assert.True(IsShown("CoinDoublerShop"));
            Click("Canvas/UIManager/CoinDoublerShop/MenuButton");

            Click(Menu + "SettingsButton");
            Click("Canvas/UIManager/Settings/RestorePurchasesButton");
            // Restoring first shows a waiting popup. After 16 seconds, the popup reads "Purchase
            // failed".
            Assert.Equal("Please wait...", Shown(Popup + "Title"));
            session.Wait(16f);
            Assert.Equal("Purchase failed", Shown(Popup + "Title"));
            Click(Popup + "Button");
            Assert.False(IsShown("OverlayPopupScreen"));

            var purchases = Service<InAppPurchaseController>();
            Assert.False(purchases.HasInAppPurchase(Products.NonConsumables.starter_pack));
            Assert.False(purchases.HasInAppPurchase(Products.NonConsumables.coin_doubler));
            // No console grant ran, so the failed purchases leave the profile at zero coins.
            Assert.Equal(0, Profile.Coins.Amount);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheFreeChestRevealsItsRewardsGrantsThemAndCountsDownToTheNextOne()
        {
            const string chest = Menu + "FreeRewardChest/";
            // A fresh profile has the free chest ready to open.
            Assert.Equal("OPEN NOW!", Shown(chest + "Time"));
            Click(chest + "ClaimButton");
            Assert.True(IsShown("GachaScreen"));

            var revealed = new System.Collections.Generic.List<string>();
            // Each press, followed by three seconds of waiting, reveals one item. A fourth press
            // closes the screen.
            for (int item = 0; item < 3; item++)
            {
                Click("Canvas/UIManager/GachaScreen/GachaButton");
                session.Wait(3f);
                revealed.Add(Shown("Canvas/UIManager/GachaScreen/Item"));
            }

            Click("Canvas/UIManager/GachaScreen/GachaButton");
            session.Wait(2f);
            Assert.False(IsShown("GachaScreen"));
            Assert.Matches(@"^\d+ coins$", revealed[0]);
            Assert.Matches(@"^\d+ coins$", revealed[1]);
            Assert.Matches(@"^\d+ warp capsules$", revealed[2]);
            // Reads the leading number of a label, for example "120 coins" gives 120.
            int Amount(string shown) => int.Parse(shown.Split(' ')[0]);
            // The profile starts empty, so its coins equal the two coin rewards added together.
            Assert.Equal(Amount(revealed[0]) + Amount(revealed[1]), Profile.Coins.Amount);
            Assert.Equal(Amount(revealed[2]), Profile.WarpCapsules.Amount);

            // Right after the claim, the countdown's first field reads 05 or 06.
            Assert.Matches(@"^0[56]:\d\d:\d\d$", Shown(chest + "Time"));
            Assert.False(Session.Find(chest + "ClaimButton").GetComponent<Button>().interactable);
            // The console command sets the next chest ten seconds ahead. After 1.1 seconds the
            // timer reads between 00:00:00 and 00:00:10.
            session.Run("console GetFreeChestIn10Sec");
            session.Wait(1.1f);
            Assert.Matches(@"^00:00:(0\d|10)$", Shown(chest + "Time"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheSectorMapTutorialGrantsTwoCapsulesThatOpenTheNextSectorWhereTheRunStarts()
        {
            session.Run("console UnlockAllSectors");
            Click(Menu + "SectorMapButton");
            Assert.True(IsShown("SectorMap"));
            // Opening the map for the first time shows the tutorial and grants the two capsules.
            Assert.Equal("You reached a new sector! Tap it to select it.", Shown("Canvas/SectorMapWorld/SectorMapCanvas/Tutorial/TextBox/Text"));
            Assert.Equal(2, Profile.WarpCapsules.Amount);
            Assert.Equal("1", Shown(Sectors + "Sector 1/Label"));
            // Sector 2's label has a second line, 2, which matches the two capsules spent below (2
            // to 0). Sector 3's second line is 5.
            Assert.Equal("2\n2", Shown(Sectors + "Sector 2/Label"));
            Assert.Equal("3\n5", Shown(Sectors + "Sector 3/Label"));

            // Clicking the first sector advances the tutorial text.
            Click(Sectors + "Sector 1");
            Assert.Equal("Use your free warp capsules to warp straight to this sector!", Shown("Canvas/SectorMapWorld/SectorMapCanvas/Tutorial/TextBox/Text"));
            // Sector 2 is clicked twice before its capsules are spent and the intro shows.
            Click(Sectors + "Sector 2");
            Click(Sectors + "Sector 2");
            Assert.Equal(0, Profile.WarpCapsules.Amount);
            // Index 1 is the sector labelled Sector 2, and the run then starts in sector 1 of the
            // SectorController.
            Assert.Equal(WarpSector.State.Open, Service<WarpSectorService>().GetWarpSector(1).SectorState);
            Assert.True(IsShown("Intro"));
            session.Wait(8f);
            Assert.True(IsShown("In Game"));
            Assert.Equal(1, Service<GameplayController>().SectorController.Sector);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void SettingsToggleSoundMusicAndNotificationsSwitchLanguageLogOutAndOpenTheLinks()
        {
            IFacebookService facebook = Service<IFacebookService>();
            // The test logs in first so that the disconnect button has a session to end.
            facebook.Login();
            Click(Menu + "SettingsButton");
            var settings = Session.Find("Canvas/UIManager/Settings").GetComponent<SettingsScreen>();
            // The mixer is read from the screen's private masterMixer field to check the volumes.
            var mixer = Field<AudioMixer>(settings, "masterMixer");

            Click("Canvas/UIManager/Settings/SoundToggle");
            Click("Canvas/UIManager/Settings/MusicToggle");
            Click("Canvas/UIManager/Settings/NotificationToggle");
            // GetBool is given true as default, so reading false proves each toggle wrote false.
            Assert.False(PlayerPrefsUtility.GetBool("MuteSound", true));
            Assert.False(PlayerPrefsUtility.GetBool("MuteMusic", true));
            Assert.False(PlayerPrefsUtility.GetBool("Notifications", true));
            // Each toggle that is switched off puts its mixer volume at -80.
            Assert.True(mixer.GetFloat("SFXVolume", out float sfx) && sfx == -80f);
            Assert.True(mixer.GetFloat("MusicVolume", out float music) && music == -80f);
            Assert.NotNull(Session.Find("Canvas/UIManager/Settings/SoundToggle/Off"));
            Assert.Null(Session.Find("Canvas/UIManager/Settings/SoundToggle/On"));
            // A second click flips sound back. With false as default, reading true proves true was
            // written, and the UI volume is back at 0.
            Click("Canvas/UIManager/Settings/SoundToggle");
            Assert.True(PlayerPrefsUtility.GetBool("MuteSound", false));
            Assert.True(mixer.GetFloat("UIVolume", out float ui) && ui == 0f);

            // The language button goes from english to dutch and back on the next press.
            Click("Canvas/UIManager/Settings/LanguageButton");
            Assert.Equal("dutch", Service<ILocalizationService>().GetLanguage());
            Click("Canvas/UIManager/Settings/LanguageButton");
            Assert.Equal("english", Service<ILocalizationService>().GetLanguage());

            Assert.True(facebook.IsLoggedIn());
            Click("Canvas/UIManager/Settings/FacebookDisconnectButton");
            Assert.False(facebook.IsLoggedIn());
            // After logging out, the disconnect button stays but can no longer be pressed.
            Assert.False(Session.Find("Canvas/UIManager/Settings/FacebookDisconnectButton").GetComponent<Button>().interactable);

            Click("Canvas/UIManager/Settings/PrivacyPolicyButton");
            Click("Canvas/UIManager/Settings/TermsOfServiceButton");
            Click("Canvas/UIManager/Settings/RateAppButton");
            // Each of the three buttons opens exactly one http link.
            Assert.Equal(3, Application.OpenedURLs.Count(url => url.StartsWith("http")));

            Click("Canvas/UIManager/Settings/CreditsButton");
            Assert.True(IsShown("Credits"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void EveryLocalizedLabelResolvesInBothLanguagesAndDutchChangesTheMenusTexts()
        {
            var localization = Service<ILocalizationService>();
            // The true argument includes inactive labels. Each label's private key is read, and
            // Distinct drops repeats.
            string[] keys = Session.Find("Canvas").GetComponentsInChildren<TextLocalization>(true).Select(label => Field<string>(label, "key")).Distinct().ToArray();
            Assert.NotEmpty(keys);
            // A lookup that returns the key itself means the key has no text, so every key must
            // resolve to something else.
            Assert.All(keys, key => Assert.NotEqual(key, localization.GetString(key)));
            Assert.Equal("OPEN NOW!", Shown(Menu + "FreeRewardChest/Time"));

            Click(Menu + "SettingsButton");
            Click("Canvas/UIManager/Settings/LanguageButton");
            Assert.All(keys, key => Assert.NotEqual(key, localization.GetString(key)));
            Click("Canvas/UIManager/Settings/MenuButton");
            // One second gives the menu labels time to pick up Dutch after returning.
            session.Wait(1f);
            Assert.Equal("NU OPENEN!", Shown(Menu + "FreeRewardChest/Time"));
            Assert.Equal("SPELEN", Shown(Menu + "PlayButton/Label"));
            Click(Menu + "UpgradesButton");
            Assert.Equal("VOLGENDE: Langere duur", Shown(Entry + "NextUpgrade"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheMenuShowsTheVersionCreditsScrollAndHighscoresListThePostedScore()
        {
            Assert.Equal("Version: 1.0.0", Shown(Menu + "Version"));
            // With no game played yet, the statistics' averages read 0.
            Click(Menu + "GameInformationButton");
            // The texts command dumps every text under the path. No NaN there means the averages
            // handle zero games.
            Assert.DoesNotContain("NaN", session.Run("texts Canvas/UIManager/GameInformation"));
            Click("Canvas/UIManager/GameInformation/MenuButton");

            Click(Menu + "SettingsButton");
            Click("Canvas/UIManager/Settings/CreditsButton");
            ScrollRect scroll = Session.Find("Canvas/UIManager/Credits/ScrollView").GetComponent<ScrollRect>();
            float top = scroll.normalizedPosition.y;
            // The credits open at the top, and two seconds later they have scrolled down by more
            // than 0.05.
            Assert.True(top > 0.99f);
            session.Wait(2f);
            Assert.True(scroll.normalizedPosition.y < top - 0.05f);
            Click("Canvas/UIManager/Credits/SupportButton");
            // The support button's link is the last URL opened.
            Assert.StartsWith("mailto:", Application.OpenedURLs.Last());
            Click("Canvas/UIManager/Credits/MenuButton");
            Assert.True(IsShown("Menu"));

            IFacebookService facebook = Service<IFacebookService>();
            // Logging in with publish permissions comes before posting the score of 4321.
            facebook.LoginWithPublishPermissions();
            facebook.SubmitHighscore(4321);
            Click(Menu + "HighscoresButton");
            Assert.True(IsShown("Highscores"));
            string rows = session.Run("texts Canvas/UIManager/Highscores/Rows");
            // The row texts hold the posted score at position 1.
            Assert.Contains("/Score: 4321", rows);
            Assert.Contains("/Position: 1", rows);
            Click("Canvas/UIManager/Highscores/CloseButton");
            Assert.True(IsShown("Menu"));
            Assert.Empty(Engine.Errors);
        }
    }
}
