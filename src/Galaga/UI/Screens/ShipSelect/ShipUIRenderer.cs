using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Extensions;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay.Abilities;
using Pelsara.Galaga.Gameplay.Ship;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens.ShipSelect
{
    /// <summary>
    /// Renders one ship through its own camera into a render texture that a RawImage shows in the
    /// UI.
    /// </summary>
    public class ShipUIRenderer
        :
        MonoBehaviour
    {
        /// <summary>
        /// Name of the child under the camera setup prefab where the ship is placed; the prefab
        /// must contain a child with this exact name.
        /// </summary>
        private const string SHIP_POSITION_CHILD_NAME = "ShipPosition";

        [ SerializeField ] private RawImage image;
        [ SerializeField ] private GameObject renderCameraSetupPrefab; // incase that the template is used in any other explicitly stated UI for rendering.
        [ SerializeField ] private int renderTextureWidth = 256;
        [ SerializeField ] private int renderTextureHeight = 256;

        /// <summary>
        ///     Reference to the player ship that will be instanciated and shown through the UI
        /// </summary>
        private PlayerShipConfig             playerShipConfig;
        
        /// <summary>
        ///     Reference to the camera setup that will take care of rendering the ship onto the render texture.
        /// </summary>
        private GameObject renderCameraSetup;
        
        /// <summary>
        ///     available position for the next camera - this is being done to avoid overlapping renders.
        /// </summary>
        private static Vector3 availablePosition = Vector3.zero;
        
        /// <summary>
        ///     Initialize for rendering the ship, rotating and display it in the UI.
        /// </summary>
        /// <param name="playerShipConfig"></param>
        public void Initialize( PlayerShipConfig playerShipConfig )
        {
            this.playerShipConfig  = playerShipConfig;

            // Render to the gameobject
            var renderTexture = new RenderTexture( renderTextureWidth, renderTextureHeight, 16 );
            image.texture = renderTexture;
            // Set to white so the texture shows with no tint; until then the image can stay tinted
            // or hidden.
            image.color = Color.white; // Make it visible.

            // Create and setup the ship to be rendered.
            this.CreateRenderCameraSetup( renderTexture );
            // Must run after CreateRenderCameraSetup, because it looks up the position child in
            // the setup that was just created.
            this.CreatePlayerShipForViewing();

            // Put the setup object onto the UI layer
            renderCameraSetup.SetLayerRecursive( Layers.SHIP_RENDER_UI );
        }

        private void CreateRenderCameraSetup(RenderTexture renderTexture)
        {
            // Each renderer creates its own camera setup at the next free world position, so two
            // setups never see each other's ship.
            this.renderCameraSetup = GameObject.Instantiate(this.renderCameraSetupPrefab);
            renderCameraSetup.transform.position = availablePosition;

            // Attach the render texture to the camera
            var camera = renderCameraSetup.GetComponent<Camera>();
            camera.targetTexture = renderTexture;
        }
        
        /// <summary>
        ///     Creates the player ship, from the given playershiptype, and puts it on the available, rendering position 
        /// </summary>
        /// <remarks>
        ///     We will also have to do this in other places in the games from now on. In this way,
        ///     we can now use the hardcoding to set the ship in the right position
        /// </remarks>
        private void CreatePlayerShipForViewing()
        {
            // Returns null if the prefab has no child with that name, and the ship is then
            // parented at the root.
            var shipPositionTransform = renderCameraSetup.transform.Find( SHIP_POSITION_CHILD_NAME );

            // instanciate the prefab.
            var clone = GameObject.Instantiate( playerShipConfig.Prefab );
            clone.transform.SetParent( shipPositionTransform );
            clone.transform.localPosition = Vector3.zero;
            clone.transform.localScale    = Vector3.one;

            // Immediatly update to the next available position for the next, if one comes.
            availablePosition += Vector3.right * 100f;
        }

        /// <summary>
        ///     Activates the rendering camera
        /// </summary>
        private void OnEnable()
        {
            // OnEnable can run before Initialize has created the setup, so the null check is
            // needed.
            if( null != this.renderCameraSetup )
            {
                this.renderCameraSetup.SetActive( true );
            }
        }

        /// <summary>
        ///     Deactivates the rendering camera
        /// </summary>
        private void OnDisable()
        {
            if( null != this.renderCameraSetup )
            {
                this.renderCameraSetup.SetActive( false );
            }
        }

        /// <summary>
        ///     Destroys the rendering camera, with the ship under it, and its render texture
        /// </summary>
        private void OnDestroy()
        {
            if( null != this.renderCameraSetup )
            {
                Destroy( this.renderCameraSetup.GetComponent<Camera>().targetTexture );
                Destroy( this.renderCameraSetup );
            }
        }
    }
}
