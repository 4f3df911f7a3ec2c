/*
 * Holds the player's save state, with defaults for a new player, exposed through properties and
 * small setters. The constructor creates empty currencies and an empty social user record, and
 * records the install time. It sets a purchase flag for every non-consumable product with only
 * Free on, upgrade data for every ship type, and chest and mission data. It adds one warp sector
 * entry per configured warp sector, with the first opened. ConfigService is resolved during
 * construction, so it must be registered first.
 */
using System;
using System.Collections.Generic;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Metagame.Currency;
using Pelsara.Galaga.Metagame.Missions;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.Warping;
using Pelsara.Implementation.InAppPurchases;
using static Pelsara.Implementation.InAppPurchases.Products;
using Pelsara.Implementation.Social;
using UnityEngine;


namespace Pelsara.Galaga.Gameplay.PlayerData
{
	public class PlayerSaveData
	{
		/// <summary>
		/// Written into versionNumber for a newly created save.
		/// </summary>
		public const string										CURRENT_VERSION		= "0.0.0.16";
		/// <summary>
		/// Slot count passed to each ship's upgrade data.
		/// </summary>
		private const int										SHIP_UPGRADE_SLOT_AMOUNT	= 4;

		[SerializeField]
		private string											versionNumber		= CURRENT_VERSION;
		[SerializeField]
		private Currency										coins;
		[SerializeField]
		private Currency										warpCapsules;
		[SerializeField]
		private FacebookUser									playerUserData;
		[SerializeField]
		private Dictionary<NonConsumables, bool>				inAppPurchases;
		[SerializeField]
		private long											installDate;

		[SerializeField]
		private PlayerShipType									selectedPlayerShip;
		[SerializeField]
		private Dictionary<PlayerShipType, ShipUpgradeData>		shipsUpgrade			= new Dictionary<PlayerShipType, ShipUpgradeData>();

		[SerializeField]
		private bool											everLoggedInOnSocialNetwork;

		[SerializeField]
		private bool											sectorMapTutorialShown;

		/// <summary>
		/// Stays -1 until SetLastSawSector is called.
		/// </summary>
		[SerializeField]
		private int												lastSectorSawOnSectorMap	= -1;

		[SerializeField]
		private FreeRewardChestData								freeRewardChestData;

		[SerializeField]
		private MissionData										missionData;

		[SerializeField]
		private List<WarpSectorData>							warpSectorsData;

		private ServiceReference<InAppPurchaseController>		inAppPurchaseController					= new ServiceReference<InAppPurchaseController>();

		public PlayerSaveData()
		{
			coins												= new Currency();
			warpCapsules										= new Currency();
			playerUserData										= new FacebookUser()
																{
																	Name		= string.Empty,
																	Id			= string.Empty,
																	PictureUrl	= string.Empty,
																	Score       = 0
																};

			// Stored as a Windows file time, which ToFileTime expresses in UTC; InstallDate
			// converts it back to local time.
			installDate											= DateTime.Now.ToFileTime();

			inAppPurchases										= new Dictionary<NonConsumables, bool>();

			foreach (NonConsumables product in Enum.GetValues(typeof(NonConsumables)))
			{
				inAppPurchases.Add(product, false);
			}
			// Every product starts unowned except Free.
			inAppPurchases[NonConsumables.Free]					= true;

			// An entry exists for every ship type, so GetShipUpgradeData finds any defined value
			// in a new save.
			foreach (PlayerShipType playerShip in Enum.GetValues(typeof(PlayerShipType)))
			{
				shipsUpgrade.Add(playerShip, new ShipUpgradeData(SHIP_UPGRADE_SLOT_AMOUNT));
			}

			freeRewardChestData									= new FreeRewardChestData();

			missionData											= new MissionData();

			warpSectorsData										= new List<WarpSectorData>();

			ServiceReference<ConfigService> configService		= new ServiceReference<ConfigService>();

			int maxSectorMap									= configService.Reference.Config.WarpSectorsConfig.GetAmountOfWarpSectorConfigs();

			for (int i = 0; i < maxSectorMap; i++)
			{
				warpSectorsData.Add(new WarpSectorData());
			}

			// Needs at least one configured warp sector, otherwise indexing 0 throws.
			warpSectorsData[0].State							= WarpSector.State.Open;
		}

		public Currency Coins
		{
			get { return coins; }
		}

		public Currency WarpCapsules
		{
			get { return warpCapsules; }
		}

		public Dictionary<NonConsumables, bool> InAppPurchases
		{
			get { return inAppPurchases; }
		}

		public int LastSectorSawOnSectorMap
		{
			get { return lastSectorSawOnSectorMap; }
		}

		public FreeRewardChestData FreeRewardChestData
		{
			get { return freeRewardChestData; }
		}

		public MissionData MissionData
		{
			get { return missionData; }
		}

		public List<WarpSectorData> WarpSectorsData
		{
			get { return warpSectorsData; }
		}

		public DateTime InstallDate
		{
			get { return DateTime.FromFileTime(installDate); }
		}

		public PlayerShipType SelectedPlayerShip
		{
			get { return selectedPlayerShip; }
			set { selectedPlayerShip = value; }
		}

		public string VersionNumber
		{
			get { return versionNumber; }
		}

		public FacebookUser PlayerUserData
		{
			get { return playerUserData; }
		}

		/// <summary>
		/// Replaces the whole user record by reference.
		/// </summary>
		public void SetUserData(FacebookUser userData)
		{
			playerUserData = userData;
		}

		public ShipUpgradeData GetShipUpgradeData(PlayerShipType playerShipType)
		{
			// Throws KeyNotFoundException for a ship type with no entry.
			return shipsUpgrade[playerShipType];
		}

		public bool HasLoggedInOnSocialNetworkBefore()
		{
			return everLoggedInOnSocialNetwork;
		}

		public void LoggedInOnSocialNetwork()
		{
			everLoggedInOnSocialNetwork							= true;
		}

		public bool HasShownSectorMapTutorial()
		{
			return sectorMapTutorialShown;
		}

		public void SectorMapTutorialShown()
		{
			sectorMapTutorialShown								= true;
		}

		public void SetLastSawSector(int maximumSectorReached)
		{
			lastSectorSawOnSectorMap							= maximumSectorReached;
		}

	}
}
