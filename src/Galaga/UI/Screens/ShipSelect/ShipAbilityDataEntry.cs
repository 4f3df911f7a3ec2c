using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Abilities;
using UnityEngine;
using UnityEngine.UI;
using Pelsara.Implementation.GameAnalytic;

namespace Pelsara.Galaga.UI.Screens.ShipSelect
{
    using DeltaDNA;
    /// <summary>
    ///     View controller for a playership ability.
    ///     responsible for rendering a playership ability button and handle user interaction over the button.
    /// </summary>
    public class ShipAbilityDataEntry :
        MonoBehaviour
    {
        #pragma warning disable 169
        #pragma warning disable 649
        [ SerializeField ] private Button abilityDataButton; // Clickable button that will fire the interaction.
        [ SerializeField ] private Image abilityIcon;	     // The graphic respesenting the current skill.
        [ SerializeField ] private Image selectedIcon;       // Displays if the current skill button is selected.
        #pragma warning restore 649
        #pragma warning restore 169

        ServiceReference<GameAnalytic> gameAnalyticsService = new ServiceReference<GameAnalytic>();

        // The configured ability type.
        private AbilityType		abilityType;	       

        private ShipSelectData		parent;

        /// <summary>
        ///     Servicelocator reference to the singleton ConfigService
        /// </summary>
        private ServiceReference<ConfigService> configService = new ServiceReference<ConfigService>();

        /// <summary>
        ///     Called from the <see cref="ShipSelectData"/> this is an init-function needed to input dependencies.
        /// </summary>
        /// <param name="abilityType">The type of ability for this entry.</param>
        /// <param name="parent">The parent <see cref="ShipSelectData"/> instance used for callback and information requests.</param>
        public void Initialize( AbilityType abilityType, ShipSelectData parent )
        {
            // Binding and configuration.
            abilityDataButton.onClick.AddListener( this.OnAbilityDataButtonClick );
            // The icon comes from the ability config for this type, and SetNativeSize then resizes
            // the image to that sprite, so icons of different sizes keep their own pixel size.
            this.abilityIcon.sprite = configService.Reference.Config.AbilitiesConfig.GetAbilityConfig( abilityType ).AbilitySprite;
            this.abilityIcon.SetNativeSize();

            // Stored before Select(false) runs below, although deselecting never reads these
            // fields; only Select(true) uses the parent and the type.
            this.abilityType = abilityType;
            this.parent = parent;

            // Initial state.
            Select( false );
        }

        /// <summary>
        ///     Called from outside the component.
        /// 
        ///     Handles displaying of meta information for the instance and the assets representation.
        /// </summary>
        /// <param name="selected">True if the entry representation is representing the active ability.</param>
        public void Select( bool selected )
        {
            // Select(true) needs parent and abilityType to be set, so it must not run before
            // Initialize.
            if( selected )
			{
				// Tracking happens on every Select(true), not only on a real click, so the
				// parent's automatic selection of the first ability also records a click event.
				TrackAbilityClick();

                // if we are selected, notify the parent, that our selection has changed.
                this.parent.ShowAbilityDescription( this.abilityType );
			}
            // Set initial state
            this.selectedIcon.gameObject.SetActive( selected );
        }

		private void TrackAbilityClick()
		{
			// The shipID parameter reads the parent's PlayerShipConfig, so the parent must have
			// been shown with a config before any entry is selected.
			GameEvent uiEvent = new GameEvent("uiInteraction");
			uiEvent.AddParam("UIName", "selectShipAbility");
			uiEvent.AddParam("UIAction", "click");
			uiEvent.AddParam("UIType", "button");
			uiEvent.AddParam("abilityID", this.abilityType.ToString());
			uiEvent.AddParam("shipID", this.parent.PlayerShipConfig.PlayerShipType.ToString());
			this.gameAnalyticsService.Reference.RecordEvent(uiEvent);
		}

        /// <summary>
        ///     Eventhandler for when our representation receives click on our clickable button.
        /// </summary>
        private void OnAbilityDataButtonClick()
        {
            // Deselect all other ability data entries, only one can be selected at a time.
            this.parent.DeselectAbilityButtons();

            // force this instance to be selected.
            Select( true );
        }

        /// <summary>
        ///     Cleanup on deregistration.
        /// </summary>
        private void OnDestroy()
        {
            // RemoveAllListeners also drops listeners added to this button by anything else, not
            // just the one added in Initialize.
            this.abilityDataButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// The clone shares the template's parent, so it joins the same layout group; it still has
        /// to be initialized, because a clone does not get its listener or icon set up.
        /// </summary>
        public static ShipAbilityDataEntry Clone( ShipAbilityDataEntry clonefrom )
        {
            // This is done, so that the original gets cloned, and scaled
            // properly according to the parent layout.
            var newinstance = GameObject.Instantiate( clonefrom.gameObject );
            // Passing false for worldPositionStays keeps the local layout values, so the layout
            // scales the copy like the original.
            newinstance.transform.SetParent( clonefrom.transform.parent, false );

            // Return the newly created entry.
            return newinstance.GetComponent<ShipAbilityDataEntry>();
        }
    }
}
