/*
 * Base for collectible pickups. OnSpawn resets the state and picks a movement by type. Update then
 * advances that movement and the optional lifetime each frame. A hit from the player ship notifies
 * the ship, runs PickedUp for the subclass's effect and then Remove, which raises the removed
 * event and returns the object to the pool. OnDespawn clears active and the movement, which makes
 * Update do nothing until the next spawn. Other code, such as the magnet ability, can replace the
 * movement through the PickUpMovement property.
 */
using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Galaga.Gameplay.Ship;
using Pelsara.Galaga.Gameplay.Ship.Player;
using Pelsara.Galaga.Pooling;
using Pelsara.Galaga.UI.InGame;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Pickups
{
    public abstract class PickUp : MonoBehaviour, IOnLeftField, IHitByPlayerShip, IOnDespawn, IOnSpawn
    {
        /// <summary>
        /// With 0.09 seconds, one hide-and-show cycle lasts 0.18 seconds.
        /// </summary>
        private const float FLICKER_INTERVAL = 0.09f;
        private const float LIFETIME_PERCENT_FLICKER = 0.75f;

        protected ServiceReference<IAudioService> audioService;
        protected ServiceReference<MessageDisplayController> messageDisplayService;
        protected ServiceReference<GameplayController> gameplayController;

        [SerializeField] private GameObject flickerParent;

        [SerializeField] protected Color pickupColor = Color.white;
        [SerializeField] protected Color pickupTextColor = Color.white;

        [SerializeField] private PickUpType type;
        [SerializeField] private AudioContext pickupSound;

        [SerializeField] private EffectPoolType pickupEffect;
        [SerializeField] private float pickupEffectDuration = 0.5f;

        private float lifeTime;

        private PickUpMovement pickUpMovement;

        private bool active;

        private float lifePercent;
        private bool isHidden;
        private float flickerTime;


        public delegate void OnPickUpDelegate(PickUp pickup);

        public event OnPickUpDelegate OnPickUpRemovedEvent;
        public event OnPickUpDelegate OnPickUpPickedUpEvent;
        
        /// <summary>
        /// float.MaxValue marks a pickup that never expires; UpdateLifetime checks for it and skips
        /// all timing and flickering.
        /// </summary>
        protected virtual float MaxLifeTime => float.MaxValue;
        public PickUpMovement PickUpMovement
        {
            get => pickUpMovement;
            set => pickUpMovement = value;
        }

        public Color PickupColor => pickupColor;

        public PickUpType Type => type;

        public bool Active => active;

        public virtual void OnSpawn()
        {
            active = true;
            lifeTime = 0;
            isHidden = false;
            flickerTime = 0;
            // Makes sure a pooled instance that despawned while hidden is visible again.
            OnFlickerShow();
            if (type == PickUpType.HyperSpaceCoins)
            {
                pickUpMovement = new PickUpHyperspaceMovement(this);
            }
            else
            {
                pickUpMovement = new PickUpStageMovement(this);
            }
        }
        public void HitByPlayerShip(PlayerShip playerShip)
        {
            // A disabled component ignores the hit, so none of the pickup effects run.
            if(!enabled)
            {
                return;
            }
            playerShip.PickedPickup(this);
            PickedUp();
            // Remove comes last so the pickup's effects run while the object is still in place.
            Remove();
        }
        
        public virtual void LeftField()
        {
            Remove();
        }

        protected virtual void PickedUp()
        {
            audioService.Reference.PlaySound(pickupSound, 0);
            gameplayController.Reference.Player.HighlightShips(pickupColor);
            SimplePool.SpawnType(pickupEffect, transform.position, transform.rotation, pickupEffectDuration);
            DispatchOnPickUpPickedUpEvent();
        }
        
        public virtual void OnFlickerShow()
        {
            flickerParent.SetActive(true);
        }

        public virtual void OnFlickerHide()
        {
            flickerParent.SetActive(false);   
        }

        protected virtual void Update()
        {
            if (pickUpMovement == null)
            {
                return;
            }

            pickUpMovement.UpdateVelocity();
            pickUpMovement.UpdateMovement();
            UpdateLifetime();

        }

        
        private void UpdateLifetime()
        {
            // Returning early also means infinite-lifetime pickups never flicker.
            if (MaxLifeTime == float.MaxValue)
            {
                return;
            }
            lifeTime += Time.deltaTime;
            if (lifeTime >= MaxLifeTime)
            {
                Remove();
            }

            lifePercent = lifeTime / MaxLifeTime;
            // Flickering starts after 75 percent of the lifetime, for example after 6 seconds of
            // an 8-second lifetime.
            if (lifePercent > LIFETIME_PERCENT_FLICKER)
            {
                flickerTime += Time.deltaTime;
                // The pickup is hidden for the first half of each 0.18-second cycle. For example,
                // a flickerTime of 0.05 hides it and 0.12 shows it.
                bool shouldHide = (flickerTime % (FLICKER_INTERVAL * 2f)) < FLICKER_INTERVAL;
                // The show or hide callback fires only when the state changes, not every frame.
                if (shouldHide != isHidden)
                {
                    isHidden = shouldHide;
                    if (isHidden)
                    {
                        OnFlickerHide();
                    }
                    else
                    {
                        OnFlickerShow();
                    }
                }
            }
        }

        public void Remove()
        {
            // Listeners are notified before the object goes back to the pool.
            DispatchOnRemovedEvent();
            SimplePool.Despawn(gameObject);
        }

        public void OnDespawn()
        {
            active = false;
            // A null movement makes Update return early until the next OnSpawn assigns a new one.
            pickUpMovement = null;
        }

        #region Dispatcher

        private void DispatchOnRemovedEvent()
        {
            if (OnPickUpRemovedEvent != null) OnPickUpRemovedEvent(this);
        }

        private void DispatchOnPickUpPickedUpEvent()
        {
            if (OnPickUpPickedUpEvent != null) OnPickUpPickedUpEvent(this);
        }

        #endregion
    }
}
