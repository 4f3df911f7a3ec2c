using System.Collections.Generic;
using System.Linq;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Extensions;
using Pelsara.Framework.Localization;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.PlayerData;
using Pelsara.Galaga.Gameplay.Ship;
using Pelsara.Implementation.InAppPurchases;
using static Pelsara.Implementation.InAppPurchases.Products;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Pelsara.Implementation.GameAnalytic;

namespace Pelsara.Galaga.UI.Screens.ShipSelect
{
    using DeltaDNA;
    /// <summary>
    ///     Visual and interaction control for a playership element. This component is responsible for displaying and setting up
    ///     assets for the playership shown, AND earning, saving, updating, selecting, unlocking etc. a playership.
    /// </summary>
    /// <remarks>
    ///     Playerships DO NOT HAVE TO RECEIVE UpdateLocal and DoAwakeLocal meaning they does not need to be registered
    ///     to a <see cref="UpdateController"/> - thus meaning they must be used repeatedly and activated from scripts.
    /// </remarks>
    public class ShipSelectData
        :
        MonoBehaviour
    {
        #pragma warning disable 649
        #pragma warning disable 169

        /// <summary>
        ///     Hardcoded animation name called when showing the ship, which gives it a nice single swing shown to player..
        /// </summary>
        private const string ANIMATION_STRING = "PlayerShip_Shop";

        /// <summary>
        /// Fields below are assigned in the inspector; ShowShipData assumes all of them are set.
        /// </summary>
        [ SerializeField ] private Image		shipLogo;	    // Reference to the Playership shop artwork.
        [ SerializeField ] private Text			shipName;	    // The name of the playership - gettable in locale.
        [ SerializeField ] private Text			abilityName;	// The name of the ability - gettable in locale.
        [ SerializeField ] private Text			abilityDescription; // The description of the ability - gettable in locale.
        [ SerializeField ] private ShipAbilityDataEntry abilityDataEntry;	// The entry for each ship ability.
        [ SerializeField ] private InAppPurchaseButton buyButton;	// References the button in need of swapping to "Select", when the playership has been unlocked.
        [ SerializeField ] private Button		selectButton;	// references the select button which will overtake the

        [ SerializeField, FormerlySerializedAs( "shipPosition" ) ] private Transform shipPosition;	// The representation on where the instance of the ship will be instanciated - should already exist in the scene.
        #pragma warning restore 169
        #pragma warning restore 649

        ServiceReference<ILocalizationService> localizationService = new ServiceReference<ILocalizationService>();
        ServiceReference<ConfigService> configService = new ServiceReference<ConfigService>();
        ServiceReference<GameDataController> gameDataController = new ServiceReference<GameDataController>();
        ServiceReference<GameplayController> gameplayController = new ServiceReference<GameplayController>();
        ServiceReference<InAppPurchaseController> inAppService = new ServiceReference<InAppPurchaseController>();
        ServiceReference<UIManager> uiManagerService = new ServiceReference<UIManager>();
		ServiceReference<GameAnalytic> gameAnalyticsService = new ServiceReference<GameAnalytic>();

        // Reference assigned in initialization.
        private PlayerShipConfig       playerShipConfig;

        // Keeps a list of ship abilities instanciated representing ship abilities.
        private List< ShipAbilityDataEntry >            abilities = new List< ShipAbilityDataEntry >();
        /// <summary>
        /// Holds the ability last shown in the description; it is sent with purchase tracking as
        /// abilityID.
        /// </summary>
        private AbilityType                             currentAbilityType;

        // Determines wether or not, the player already neds this playership
        private bool playerAlreadyHaveIt;

        /// <summary>
        ///     Instance of an animation.
        /// </summary>
        private Animation			shipAnimation;

        /// <summary>
        ///     Show the UI data for the data provided in Playershipconfig
        /// </summary>
        /// <param name="playerShipConfig">The configuration for the playership which meta UI should be shown.</param>
        public void ShowShipData(PlayerShipConfig playerShipConfig)
        {
            // Initialize meta
            this.shipLogo.sprite = playerShipConfig.Logo;
            // This must be set before the other steps below, because PopulateAbilityButtons and
            // SetSelectionOrBuyButton read playerShipConfig.
            this.shipLogo.SetNativeSize();
            this.shipName.text   = localizationService.Reference.GetString( playerShipConfig.Name );
            this.playerShipConfig = playerShipConfig;

            // Create abilities
            this.PopulateAbilityButtons();

            // Purchase system.
            this.buyButton.InitPurchaseButton( playerShipConfig.PurchaseID );

            // Setup the selection when we show and select ship.
            this.SetSelectionOrBuyButton();

            // Bind the ui to the purchase event.
            this.buyButton.GetButton().onClick.AddListener( this.OnClickBuy );
            // Listeners are added on every call, so calling ShowShipData twice on one instance
            // makes each click run its handler twice; PopulateAbilityButtons would also add the
            // same entries again.
            this.selectButton.onClick.AddListener( this.OnClickSelect );

            // instanciate the prefab associated with this ui.
            this.InstantiateShip();

        }

        public AbilityType CurrentAbilityType
        {
            get
            {
                return currentAbilityType;
            }
        }

        private void Awake()
        {
            // Subscribed in Awake, before any config is set, so a status change that comes before
            // ShowShipData would run SetSelectionOrBuyButton on a null config.
            inAppService.Reference.OnInAppProductStatusChangedEvent += OnInAppProductStatusChanged;
        }

        private void OnDestroy()
        {
            // Unsubscribing here keeps the service from holding on to a destroyed screen and
            // calling it.
            inAppService.Reference.OnInAppProductStatusChangedEvent -= OnInAppProductStatusChanged;
        }

        private void OnInAppProductStatusChanged(NonConsumables productId, bool status)
        {
            // Any product change refreshes the buttons, not only this ship's product, because the
            // ship's own status is checked again inside.
            this.SetSelectionOrBuyButton();
        }

        /// <summary>
        ///     Sets the active or inactive state of either the buyButton or
        ///     the selectButton depending on whether we already have the playership or not.
        /// </summary>
        public void EnableSelectionOrBuyButton()
        {
            this.SetSelectionOrBuyButton();
        }

        public PlayerShipConfig PlayerShipConfig
        {
            get
            {
                return playerShipConfig;
            }
        }


        /// <summary>
        ///     Show the given description for the ability type in the UI
        /// </summary>
        /// <param name="abilityType"></param>
        public void ShowAbilityDescription(AbilityType abilityType)
        {
            this.currentAbilityType = abilityType;
            var name = this.configService.Reference.Config.AbilitiesConfig.GetAbilityConfig(this.currentAbilityType).AbilityName;
            var description = this.configService.Reference.Config.AbilitiesConfig.GetAbilityConfig(this.currentAbilityType).AbilityDescription;
            this.abilityName.text = this.localizationService.Reference.GetString(name);
            this.abilityDescription.text = this.localizationService.Reference.GetString(description);
        }

        /// <summary>
        ///     Set the currect button representation to either "select" or "buy"
        /// </summary>
        public void SetSelectionOrBuyButton()
        {
            // Start by assuming the ship is owned; only a ship that isn't free can change this.
            this.playerAlreadyHaveIt = true;

            // If it is the free one, then we already have it.
            if( playerShipConfig.PurchaseID != NonConsumables.Free )
            {
                // check if player already has the iap
                this.playerAlreadyHaveIt = inAppService.Reference.HasInAppPurchase( this.playerShipConfig.PurchaseID );

                // Click to goto store.
                if( false == this.playerAlreadyHaveIt )
                {
                    // The buy button is only populated while the product is not owned, so an owned
                    // ship skips setting up the purchase display.
                    this.buyButton.Populate();
                }

                // Exactly one of the two buttons is active for a paid ship, based on whether the
                // purchase is held.
                this.buyButton.gameObject.SetActive( false == playerAlreadyHaveIt );
                this.selectButton.gameObject.SetActive( playerAlreadyHaveIt );
            }
            else
            {
                // if we have it, swap the button to say select instead of buy.
                this.selectButton.gameObject.SetActive( true );
                this.buyButton.gameObject.SetActive( false );
            }

        }

        /// <summary>
        ///     Called explicitly by the <see cref="PlayerShipSelectScreen"/>, when the screen was selected.
        /// </summary>
        public void OnShow()
        {
            // Assumes ShowShipData has already created the ship, otherwise shipAnimation is null.
            RestartAnimation();
        }

        /// <summary>
        ///     Called explicitly by the <see cref="PlayerShipSelectScreen"/> when the current screen selected was changed.
        /// </summary>
        /// <param name="isSelected">Wether or not the currently displayed screen was selected.</param>
        public void OnSelectionChange( bool isSelected )
        {
            if( isSelected )
            {
                this.RestartAnimation();
            }
        }

        private void RestartAnimation()
        {
            // Stopping first makes Play restart the swing from its start, even if it is still
            // playing.
            this.shipAnimation.Stop();
            this.shipAnimation.Play( ANIMATION_STRING );
        }

        /// <summary>
        ///     Handler for when player has clicked "Select" to use the playership.
        /// </summary>
        private void OnClickSelect()
        {
            // Set the currently used playership
            this.gameDataController.Reference.GameData.SetSelectedPlayerShip( playerShipConfig.PlayerShipType );

            // replace the models in the game - we can change this data AFTER the game has already loaded as of now.
            this.gameplayController.Reference.Player.ReplaceShip( this.playerShipConfig );

            // The player object may be inactive while on this screen, so it is switched on after
            // its ship is replaced.
            this.gameplayController.Reference.Player.gameObject.SetActive( true );

            // Populate mainmenu, to let the user select the next ship.
            this.uiManagerService.Reference.ChangeScreenTo( "Menu" );
        }

        /// <summary>
        ///     Called when the player purchases the ship for real money.
        /// </summary>
        private void OnClickBuy()
        {
            // The ship is hidden while the purchase dialog is up; ShowShip brings it back on
            // failure, or after the gacha screen closes.
            this.shipAnimation.gameObject.SetActive( false );

            // Shoot up the purchase modal.
            inAppService.Reference.PurchaseNonConsumable( playerShipConfig.PurchaseID, OnInAppCompletionHandler );
            // Tracked after the purchase request is made, so the click is recorded even if the
            // purchase is cancelled.
            TrackClickToPurchase();
        }

		/// <summary>
		/// Tracks the ui event, event: uiInteraction , UIName: selectShipPurchase, UIAction: click, UIType: button"
		/// </summary>
		private void TrackClickToPurchase()
		{
			GameEvent uiEvent = new GameEvent("uiInteraction");
			uiEvent.AddParam("UIName", "selectShipPurchase");
			uiEvent.AddParam("UIAction", "click");
			uiEvent.AddParam("UIType", "button");
			uiEvent.AddParam("shipID", this.playerShipConfig.PlayerShipType.ToString());
			uiEvent.AddParam("abilityID", this.currentAbilityType.ToString());
			this.gameAnalyticsService.Reference.RecordEvent(uiEvent);
		}

        /// <summary>
        ///     Called when the player recieves feedback from the inapp service handler.
        /// </summary>
        private void OnInAppCompletionHandler(bool successfull, NonConsumables id)
        {
            if (successfull)
            {
                // Reward the player with the in app purchase product.
                inAppService.Reference.MakeLocalPurchase( id, OnLocalPurchaseResult );

                // Instantly set the view state to select or buy.
                SetSelectionOrBuyButton();
            }
            else
            {
                // On failure only the ship is shown again; no local purchase is made and no reward
                // screen opens.
                this.ShowShip(); // Do NOT show gacha screen.
            }
        }
        
        /// <summary>
        ///     Called when the generic purchase handler has completed its operation, rewarding
        ///     a postive result, with the gacha results.
        /// </summary>
        /// <param name="gachaItems">The rewarded items which we should show the player.</param>
        private void OnLocalPurchaseResult(List<Data.Gacha.GachaItemType> gachaItems)
        {  
            // ShowShip is passed as the close callback, so the hidden ship comes back once the
            // reward screen is closed.
            Screens.GachaScreen.Show(gachaItems, this.ShowShip);
        }

        /// <summary>
        ///     Show the ship
        /// </summary>
        private void ShowShip()
        {
            this.shipAnimation.gameObject.SetActive( true );
            this.RestartAnimation();
        }
        
        /// <summary>
        ///     Unselect all abilities
        /// </summary>
        public void DeselectAbilityButtons()
        {
            // Every entry, including the one about to be selected, is deselected; the caller
            // selects its own entry afterwards.
            for( int i = 0; i < this.abilities.Count; i++ )
            {
                this.abilities[ i ].Select( false );
            }
        }

        /// <summary>
        ///     Create ability buttons so that we can select each available ability
        /// </summary>
        private void PopulateAbilityButtons()
        {
            // Foreach ability
            for( int i = 0; i < this.playerShipConfig.AbilityTypes.Length; i++ )
            {
                // Index 0 reuses the serialized template itself; each further ability is a clone
                // of it, so N abilities give the template plus N-1 clones.
                var ability = this.abilityDataEntry;
                // Make a clone, where there is more than one skill available.
                if( i != 0 )
                {
                    ability = ShipAbilityDataEntry.Clone( this.abilityDataEntry );
                }
                // Added before Initialize so the list order matches the order in AbilityTypes.
                this.abilities.Add( ability );
                // PostInit the abilty
                ability.Initialize( this.playerShipConfig.AbilityTypes[i], this );
            }

            // Select the first skill.
            this.abilities[0].Select( true );
        }

        /// <summary>
        ///     Putting the playership into the running gameworld.
        /// </summary>
        private void InstantiateShip()
        {
            // The ship sits under shipPosition with a local zero position and a unit scale, so the
            // anchor in the scene decides where it appears and how large.
            var clone = GameObject.Instantiate( this.playerShipConfig.Prefab );
            clone.transform.SetParent( this.shipPosition );
            clone.transform.localPosition = Vector3.zero;
            clone.transform.localScale = Vector3.one;

            // Get a reference to the component responsible for swinging the ship.
            var shipSwing = clone.GetComponentInChildren<ShipSwing>();

            // The swing axis is forced to Z here; this needs a ShipSwing somewhere under the
            // prefab, or the call fails on null.
            shipSwing.SetSwingAxis( ShipSwing.SwingAxis.Z );

            // NOTE:
            // getcomponent in children, the shipanimation for the ship it active by default on the spaceship prefab,
            // we need to switch off the component when purchasing, and the ability to fetch the component, when in the inactive
            // state.
            this.shipAnimation = clone.GetComponentInChildren<Animation>( true );

            // Set the layers for the clone properly.
            clone.SetLayerRecursive( Layers.UI );
        }        
    }
}
