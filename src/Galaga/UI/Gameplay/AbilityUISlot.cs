/*
 * Shows one ability slot in the interface by fading a background image and an icon. The image goes
 * fully in or out, and the icon moves between full and 30 percent alpha. The slot's pickup-count
 * and activation events keep the display following IsFilled after a pickup change and Active after
 * an activation change. Refresh shows Active on demand.
 */
using Pelsara.Galaga.Gameplay.Abilities;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Gameplay
{
    /// <summary>
    /// Mirrors one ability slot in the interface; reassigning first unsubscribes the handlers of
    /// the old slot.
    /// </summary>
    public class AbilityUISlot : MonoBehaviour
    {
        [SerializeField]
        private Visual visual;

        private AbilitySlot abilitySlot;

        public void SetAbilitySlot(AbilitySlot abilitySlot)
        {
            if (this.abilitySlot != null)
            {
                ResetAbilitySlot();
            }

            this.abilitySlot = abilitySlot;

            // Shows IsFilled at once, before any event arrives.
            SetPickupLights();
            abilitySlot.OnPickupCountChangedEvent += OnPickupCountChangedEvent;
            abilitySlot.OnActivationChangedEvent += OnActivationChangedEvent;
        }

        private void OnActivationChangedEvent(bool active)
        {
            visual.Toggle(active);
        }

        /// <summary>
        /// Leaves the visual as it is and drops only the subscriptions and the reference.
        /// </summary>
        public void ResetAbilitySlot()
        {
            this.abilitySlot.OnPickupCountChangedEvent -= OnPickupCountChangedEvent;
            this.abilitySlot.OnActivationChangedEvent -= OnActivationChangedEvent;
            this.abilitySlot = null;
        }

        private void OnPickupCountChangedEvent(int pickups)
        {
            SetPickupLights();
        }

        private void SetPickupLights()
        {
            visual.Toggle(abilitySlot.IsFilled);
        }

        public void SetIcon(Sprite sprite)
        {
            visual.SetIcon(sprite);
        }

        public void Refresh()
        {
            visual.Toggle(this.abilitySlot.Active);
        }
    }

    [Serializable]
    public class Visual
    {
        private const float IMAGE_FADE_SPEED = 0.15f;
        private const float ICON_FADE_SPEED = 0.1f;

        [SerializeField]
        private Image image;
        [SerializeField]
        private Image icon;

        public void SetIcon(Sprite sprite)
        {
            this.icon.sprite = sprite;
        }

        public void Toggle(bool value)
        {
            // Both fades run on scaled time, since ignoreTimeScale is false. Turning off takes the
            // image to 0 over 0.15 s and the icon to 0.3 over 0.1 s.
            this.image.CrossFadeAlpha((value) ? 1f : 0f, IMAGE_FADE_SPEED, false);
            this.icon.CrossFadeAlpha((value) ? 1f : 0.3f, ICON_FADE_SPEED, false);
        }
    }
}
