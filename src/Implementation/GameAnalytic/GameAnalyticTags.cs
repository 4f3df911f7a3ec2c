/*
 * String keys and values for analytics reporting. EVENT_ constants name events, PARAMETER_
 * constants name the fields attached to them, and UI_ constants are values for the three UI
 * fields; for example, a home play button press would pair UI_NAME_HOME_PLAY with
 * PARAMETER_UI_NAME, UI_ACTION_CLICK with PARAMETER_UI_ACTION and UI_TYPE_BUTTON with
 * PARAMETER_UI_TYPE. Code reading these constants sees only the strings, so renaming a constant
 * leaves every value unchanged, while editing a string changes it everywhere it is used.
 */
namespace Pelsara.Implementation.GameAnalytic
{
    /// <summary>
    /// Being const, each value is copied into calling code at compile time, so a changed value
    /// reaches another assembly only after that assembly is rebuilt.
    /// </summary>
    public static class GameAnalyticTags
    {
        /// <summary>
        /// Values for the PARAMETER_UI_ACTION field; click and flag are the only two defined.
        /// </summary>
        public const string UI_ACTION_CLICK = "click";
        public const string UI_ACTION_TYPE_FLAG = "flag";

        /// <summary>
        /// Value for the PARAMETER_UI_TYPE field; button is the only element type defined here.
        /// </summary>
        public const string UI_TYPE_BUTTON = "button";

        /// <summary>
        /// Values for the PARAMETER_UI_NAME field, camel-cased as screen then control: home with
        /// Play becomes homePlay, and home with UpgradeShip becomes homeUpgradeShip. The bare home
        /// value names the screen itself.
        /// </summary>
        public const string UI_NAME_HOME                 = "home";
        public const string UI_NAME_HOME_PLAY             = "homePlay";
        public const string UI_NAME_HOME_UPGRADE_SHIP         = "homeUpgradeShip";
        public const string UI_NAME_HOME_SELECT_SHIP         = "homeSelectShip";
        public const string UI_NAME_HOME_OPTION             = "homeOption";
        public const string UI_NAME_HOME_HIGHSCORE         = "homeHighscore";
        public const string UI_NAME_HOME_COINS             = "homeCoins";
        public const string UI_NAME_HOME_STARTER_PACK         = "homeStarterPack";

        /// <summary>
        /// Upgrade-ship screen controls, following the same screen-then-control pattern with the
        /// upgradeShip prefix.
        /// </summary>
        public const string UI_NAME_UPGRADE_SHIP_COINS     = "upgradeShipCoins";
        public const string UI_NAME_UPGRADE_SHIP_HOME     = "upgradeShipHome";

        /// <summary>
        /// Select-ship screen controls, each value starting with selectShip.
        /// </summary>
        public const string UI_NAME_SELECT_SHIP_CURRENT     = "selectShipShipSurrent";
        public const string UI_NAME_SELECT_SHIP_ABILITY     = "selectShipAbility";
        public const string UI_NAME_SELECT_SHIP_PURCHASE     = "selectShipPurchase";
        public const string UI_NAME_SELECT_SHIP_COINS     = "selectShipCoins";
        public const string UI_NAME_SELECT_SHIP_HOME     = "selectShipHome";

        /// <summary>
        /// Score screen controls, each value starting with scoreScreen.
        /// </summary>
        public const string UI_NAME_SCORE_SCREEN_HIGHSCORE     = "scoreScreenJighscore";
        public const string UI_NAME_SCORE_SCREEN_HOME         = "scoreScreenHome";

        /// <summary>
        /// Highscore screen controls; the GC_GP constant becomes highscoreGCGP, since underscores
        /// never appear in these values.
        /// </summary>
        public const string UI_NAME_HIGHSCORE_COINS         = "highscoreCoins";
        public const string UI_NAME_HIGHSCORE_FB_CONNECT     = "highscoreFBConnect";
        public const string UI_NAME_HIGHSCORE_ACHIEVEMENT     = "highscoreAchievement";
        public const string UI_NAME_HIGHSCORE_GC_GP         = "highscoreGCGP";
        public const string UI_NAME_HIGHSCORE_HOME         = "highscoreHome";

        /// <summary>
        /// Options screen controls; every value starts with options except UI_NAME_OPTIONS_SUPPORT,
        /// whose value is creditSupport, so a search on the options prefix misses it.
        /// </summary>
        public const string UI_NAME_OPTIONS_HOME             = "optionsHome";
        public const string UI_NAME_OPTIONS_SOUND_CHANGE     = "optionsSoundChange";
        public const string UI_NAME_OPTIONS_LANGUAGE_CHANGE = "optionsLanguageChange";
        public const string UI_NAME_OPTIONS_CREDITS         = "optionsCredits";
        public const string UI_NAME_OPTIONS_FACEBOOK_CHANGE = "optionsFacebookChange";
        public const string UI_NAME_OPTIONS_RESTORE_PURCHASE = "optionsRestorePurchase";
        public const string UI_NAME_OPTIONS_PRIVACY         = "optionsPrivacy";
        public const string UI_NAME_OPTIONS_TERMS             = "optionsTerms";
        public const string UI_NAME_OPTIONS_RATE             = "optionsRate";
        public const string UI_NAME_OPTIONS_BNSTORE         = "optionsBnstore";
        public const string UI_NAME_OPTIONS_NOTITICATION_CHANGE= "optionsNotiticationChange";
        public const string UI_NAME_OPTIONS_SUPPORT         = "creditSupport";

        /// <summary>
        /// More home screen controls for the free chest, mission screen, mission reward and warp
        /// screen, again prefixed home.
        /// </summary>
        public const string UI_NAME_HOME_OPEN_FREE_CHEST = "homeOpenFreeChest";
        public const string UI_NAME_HOME_OPEN_MISSION_SCREEN = "homeOpenMissionScreen";
        public const string UI_NAME_HOME_GET_MISSION_REWARD = "homeGetMissionReward";
        public const string UI_NAME_HOME_OPEN_WARP_SCREEN = "homeOpenWarpScreen";
        
        /// <summary>
        /// Event names, distinct from the PARAMETER_ field keys that follow.
        /// </summary>
        public const string EVENT_NEW_PLAYER                 = "newPlayer";
        public const string EVENT_GAME_STARTED                 = "gameStarted";
        public const string EVENT_CLIENT_DEVICE             = "clientDevice";
        public const string EVENT_TRANSACTION                 = "transaction";
        public const string EVENT_SOCIAL_CONNECT             = "socialConnect";
        /// <summary>
        /// The BASIC_ part of these constant names is absent from their values, missionStarted and
        /// missionCompleted.
        /// </summary>
        public const string EVENT_BASIC_MISSION_STARTED        = "missionStarted";
        public const string EVENT_BASIC_MISSION_COMPLETED    = "missionCompleted";
        public const string EVENT_UPGRADE_SHIP                 = "upgradeShip";
        /// <summary>
        /// Event name that matches, by name, the PARAMETER_UI_ keys and UI_ values above.
        /// </summary>
        public const string EVENT_UI_INTERACTION             = "uiInteraction";

        /// <summary>
        /// Keys of the three UI fields whose values are the UI_ constants at the top.
        /// </summary>
        public const string PARAMETER_UI_NAME                = "UIName";
        public const string PARAMETER_UI_ACTION                = "UIAction";
        public const string PARAMETER_UI_TYPE                = "UIType";

        /// <summary>
        /// Mission and ship identifier keys; PARAMETER_SHIP_ABILITY_ID holds abilityID, the same
        /// value as PARAMETER_ABILITY_ID below, so either constant writes one and the same field.
        /// </summary>
        public const string PARAMETER_MISSION_ID            = "missionID";
        public const string PARAMETER_MISSION_NAME            = "missionName";
        public const string PARAMETER_SHIP_ID                 = "shipID";
        public const string PARAMETER_SHIP_ABILITY_ID        = "abilityID";

        /// <summary>
        /// Keys describing the player account, the device and its system, the time zone and
        /// language settings.
        /// </summary>
        public const string PARAMETER_ACCOUNT_CREATION_DATE = "accountCreationDate";
        public const string PARAMETER_BIRTH_YEAR            = "birthYear";
        public const string PARAMETER_GENDER                = "gender";
        public const string PARAMETER_USER_COUNTRY            = "userCountry";
        public const string PARAMETER_USER_LOCALE            = "userLocale";
        public const string PARAMETER_CLIENT_VERSION        = "clientVersion";
        public const string PARAMETER_DEVICE_NAME            = "deviceName";
        public const string PARAMETER_DEVICE_TYPE            = "deviceType";
        public const string PARAMETER_HARDWARE_VERSION        = "hardwareVersion";
        public const string PARAMETER_OPERATING_SYSTEM        = "operatingSystem";
        public const string PARAMETER_OPERATING_SYSTEM_VERSION = "operatingSystemVersion";
        public const string PARAMETER_TIMEZONE_OFFSET        = "timezoneOffset";
        public const string PARAMETER_USER_LANGUAGE            = "userLanguage";

        /// <summary>
        /// Purchase keys; the three PRODUCTS_RECEIVED_ITEM_ constants drop that prefix in their
        /// values, giving itemAmount, itemName and itemType.
        /// </summary>
        public const string PARAMETER_TRANSACTION_PRODUCT_ID = "productID";
        public const string PARAMETER_PRODUCTS_RECEIVED     = "productsReceived";
        public const string PARAMETER_ITEM                    = "item";
        public const string PARAMETER_ITEMS                    = "items";
        public const string PARAMETER_REAL_CURRENCY            = "realCurrency";
        public const string PARAMETER_REAL_CURRENCY_AMOUNT    = "realCurrencyAmount";
        public const string PARAMETER_REAL_REAL_CURRENCY_TYPE = "realCurrencyType";
        public const string PARAMETER_PRODUCTS_RECEIVED_ITEM_AMOUNT = "itemAmount";
        public const string PARAMETER_PRODUCTS_RECEIVED_ITEM_NAME = "itemName";
        public const string PARAMETER_PRODUCTS_RECEIVED_ITEM_TYPE = "itemType";

        /// <summary>
        /// Ship upgrade keys; the first repeats the abilityID value of PARAMETER_SHIP_ABILITY_ID.
        /// </summary>
        public const string PARAMETER_ABILITY_ID                     = "abilityID";
        public const string PARAMETER_ABILITY_UPGRADE_STEP             = "abilityUpgradestep";
        public const string PARAMETER_UPGRADE_COST                     = "upgradeCost";
        public const string PARAMETER_INSTANT_UPGRADE_COST             = "instantUpdgradeCost";
        
        /// <summary>
        /// Keys for the sound, notification, language and Facebook settings, plus the player's
        /// score.
        /// </summary>
        public const string PARAMETER_SOUND_STATE                     = "soundState";
        public const string PARAMETER_NOTIFICATION_STATE            = "notificationState";
        public const string PARAMETER_LANGUAGE_STATE                 = "languageState";
        public const string PARAMETER_FACEBOOK_STATE                 = "facebookState";
        public const string PARAMETER_USER_SCORE                     = "userScore";

        /// <summary>
        /// Count keys prefixed nb: one for fire rate pickups and one for each ability letter from A
        /// to D.
        /// </summary>
        public const string PARAMETER_NB_FIRERATE_PICKUP            = "nbFireratePickup";
        public const string PARAMETER_NB_ABILITY_A_USED                = "nbAbilityAUsed";
        public const string PARAMETER_NB_ABILITY_B_USED                = "nbAbilityBUsed";
        public const string PARAMETER_NB_ABILITY_C_USED                = "nbAbilityCUsed";
        public const string PARAMETER_NB_ABILITY_D_USED                = "nbAbilityDUsed";

        /// <summary>
        /// Run summary keys covering twin ships, coin and capsule totals, continues, reward videos,
        /// sharing and where coins came from.
        /// </summary>
        public const string PARAMETER_NB_TWIN_SHIP_ACTIVATED        = "nbTwinShipActivated";
        public const string PARAMETER_COINS_BALANCE                    = "coinsBalance";
        public const string PARAMETER_COINS_COLLECTED                = "coinsCollected";
        public const string PARAMETER_CAPSULE_BALANCE               = "capsuleBalance";
        public const string PARAMETER_CAPSULE_COLLECTED               = "capsuleCollected";
        public const string PARAMETER_CAPSULE_SPENT                   = "capsuleSpent";
        public const string PARAMETER_CONTINUE_COINS                = "continueCoins";
        public const string PARAMETER_CONTINUE_VIDEO_SHOWN             = "continueVideoShown";
        public const string PARAMETER_CONTINUE_COINS_COST            = "continueCoinsCost";
        public const string PARAMETER_CONTINUE_VIDEO_WATCHED        = "continueVideoWatched";
        /// <summary>
        /// Its value moreCoinsVideoShown is also held by PARAMETER_MORE_COINS_VIDEO_SHOW further
        /// down, so both constants address the same field.
        /// </summary>
        public const string PARAMETER_MORE_COINS_VIDEO_SHOWN        = "moreCoinsVideoShown";
        public const string PARAMETER_MORE_COINS_VIDEO_WATCHED        = "moreCoinsVideoWatched";
        public const string PARAMETER_SCORE_SHARE                    = "scoreShare";
        public const string PARAMETER_INITIAL_SECTOR                = "initialSector";
        public const string PARAMETER_COINS_HYPERSPACE                 = "coinsHyperspace";
        public const string PARAMETER_COINS_ENEMIES                    = "coinsEnemies";

        /// <summary>
        /// Composite format string with one slot for an enemy type name: formatting it with Bees
        /// gives nbBeesKilled, the same key as PARAMETER_BEE_ENEMY_TYPE_KILLED.
        /// </summary>
        public const string PARAMETER_NB_ENEMY_TYPE_KILLED            = "nb{0}Killed";
        
        public const string PARAMETER_BEE_ENEMY_TYPE_KILLED            = "nbBeesKilled";
        /// <summary>
        /// Keys for the tutorial flag and the sector reached.
        /// </summary>
        public const string PARAMETER_IS_TUTORIAL                   = "isTutorial";
        public const string PARAMETER_SECTOR_REACHED                = "sectorReached";
        public const string PARAMETER_MORE_COINS_VIDEO_SHOW         = "moreCoinsVideoShown";

        /// <summary>
        /// Shown and clicked keys: one pair for the purchase-ship button and one for the upgrade
        /// button.
        /// </summary>
        public const string PARAMETER_PURCHASE_SHIP_SHOWN                = "purchaseShipShown";
        public const string PARAMETER_UPGRADE_BUTTON_SHOWN                = "upgradeButtonShown";
        public const string PARAMETER_UPGRADE_BUTTON_CLICKED            = "upgradeButtonClicked";
        public const string PARAMETER_PURCHASE_SHIP_CLICKED                = "purchaseShipClicked";

        /// <summary>
        /// Transaction keys for its name and type and for products spent, alongside the
        /// received-products key above.
        /// </summary>
        public const string PARAMETER_TRANSACTION_NAME = "transactionName";
        public const string PARAMETER_TRANSACTION_TYPE = "transactionType";
        public const string PARAMETER_PRODUCTS_SPENT = "productsSpent";

        /// <summary>
        /// Key naming the social platform, by name a field of the socialConnect event.
        /// </summary>
        public const string PARAMETER_SOCIAL_PLATFORM = "socialPlatform";
    }
}
