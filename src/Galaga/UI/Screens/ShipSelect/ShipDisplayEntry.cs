using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.Ship;
using Pelsara.Galaga.Gameplay.Ship.Player;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens.ShipSelect
{
    /// <summary>
    ///     Ship UI render entry format
    /// </summary>
    public class ShipDisplayEntry :
        MonoBehaviour
    {
        /// <summary>
        ///     Ship Rendering Mechanism
        /// </summary>
        [ SerializeField ] private ShipUIRenderer shipUIRenderer;

        /// <summary>
        ///     This entry represents a new instance of a ship, it can be cloned using the clone command, which automatically
        ///     does the parenting and other clone necessary operations to duplicate the behaviour.
        /// </summary>
        /// <param name="playerShipConfig"></param>
        public ShipDisplayEntry Clone( PlayerShipConfig playerShipConfig )
        {
            // Duplicate this component
            var newinstance = GameObject.Instantiate( this.gameObject );

            // The template may be kept inactive in the scene, so each copy is switched on
            // explicitly.
            newinstance.SetActive( true );

            newinstance.transform.SetParent( this.transform.parent, false );
            ShipDisplayEntry displayEntry = newinstance.GetComponent<ShipDisplayEntry>();

            // Initialize the clone.
            displayEntry.shipUIRenderer.Initialize( playerShipConfig );

            // Each clone gets its own ShipUIRenderer initialized, so every call creates a new
            // render texture, camera setup and ship instance.
            return displayEntry;
        }
    }
}
