/*
 * An ability component that, while active, pulls pickups inside its sphere trigger toward the
 * player ship by giving each one a MagnetMovement. OnPool caches the trigger volume and collider,
 * so it has to run before OnActivate uses them. OnActivate subscribes the trigger handlers, sets
 * the sphere radius and, when coinMultipler is positive, turns on the coin magnet and adds a coin
 * multiplier. OnDeactivate undoes the coin changes and the subscriptions. Radius and duration come
 * from the slot config when upgradeable is set, and from the serialized fields otherwise.
 */
using Pelsara.Framework.Attributes;
using Pelsara.Framework.Gameplay;
using Pelsara.Galaga.Data.Ability;
using Pelsara.Galaga.Gameplay.Pickups;
using Pelsara.Galaga.Pooling;
using UnityEngine;
using UnityEngine.Serialization;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    [RequireComponent(typeof(SphereCollider))]
    [RequireComponent(typeof(TriggerVolume))]
    public class MagnetPickUpField : BaseAbility<MagnetSlotConfig>, IOnPool
    {
        [SerializeField] private bool autoDeactivate;
        [SerializeField] private GameObject visuals;

        private TriggerVolume triggerVolume;
        private SphereCollider collider;

        /// <summary>
        /// Zero or less leaves the coin magnet and coin multiplier alone. A positive value is added
        /// on activate and removed again on deactivate, so the two calls stay paired.
        /// </summary>
        [SerializeField] private int coinMultipler;
        [SerializeField] private bool upgradeable = true;
        [ReadOnly(nameof(autoDeactivate), false)] [SerializeField]
        private float duration = 10f;
        [SerializeField] private AbilityType abilityType = AbilityType.MainMagnet;
        [SerializeField] private float radius = 10;
        protected override bool AutoDeactivate => autoDeactivate;
        /// <summary>
        /// With upgradeable true the duration comes from AbilitySlotConfig.duration. With it false
        /// the serialized value is used, which defaults to 10 seconds.
        /// </summary>
        protected override float Duration => upgradeable ? AbilitySlotConfig.duration : duration;
        public override AbilityType AbilityType => abilityType;

        public void OnPool()
        {
            triggerVolume = GetComponent<TriggerVolume>();
            collider = GetComponent<SphereCollider>();
        }

        protected override void OnActivate()
        {
            triggerVolume.OnTriggerEnterEvent += OnTriggerVolumeEnter;
            // Both trigger events go to the same handler, so a collider reported by either one
            // gets the same treatment.
            triggerVolume.OnTriggerEnterWhenAlreadyContainedEvent += OnTriggerVolumeEnter;
            if (coinMultipler > 0)
            {
                gameplayService.Reference.PickUpController.ToggleCoinMagnet(true);
                gameplayService.Reference.PickUpController.AddPickupMultiplier(PickUpType.Coins, coinMultipler);
            }
            if (upgradeable)
            {
                // The slot config radius is used only when upgradeable is set; otherwise the
                // serialized radius applies, which defaults to 10.
                SetRadius(AbilitySlotConfig.radius);  
            }
            else
            {
                SetRadius(radius);
            }
            Show();
        }

        protected override void OnDeactivate()
        {
            if (coinMultipler > 0)
            {
                gameplayService.Reference.PickUpController.ToggleCoinMagnet(false);
                gameplayService.Reference.PickUpController.RemovePickupMultiplier(PickUpType.Coins, coinMultipler);
            }
            triggerVolume.OnTriggerEnterEvent -= OnTriggerVolumeEnter;
            triggerVolume.OnTriggerEnterWhenAlreadyContainedEvent -= OnTriggerVolumeEnter;
        }

        private void OnTriggerVolumeEnter(TriggerVolume volume, Collider collider)
        {
            var pickup = collider.GetComponent<PickUp>();
            // A pickup that is no longer active is ignored, which stops a despawned object from
            // being given a new movement.
            if (!pickup.Active)
            {
                return;
            }
            // The exact-type check stops a pickup that already uses MagnetMovement from being
            // wrapped a second time. The replaced movement is passed in so MagnetMovement can
            // restore it later.
            if (pickup.PickUpMovement.GetType() != typeof(MagnetMovement))
            {
                pickup.PickUpMovement = new MagnetMovement(pickup, playerShip, pickup.PickUpMovement);
            }
        }

        protected override void OnFlickerShow()
        {
            Show();
        }

        protected override void OnFlickerHide()
        {
            Hide();
        }

        private void Show()
        {
            if (visuals != null)
            {
                visuals.SetActive(true);
            }
        }

        private void Hide()
        {
            if (visuals != null)
            {
                visuals.SetActive(false);
            }
        }

        private void SetRadius(float radius)
        {
            collider.radius = radius;    
        }
    }
}
