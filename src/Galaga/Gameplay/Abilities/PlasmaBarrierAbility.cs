/*
 * Deploys a barrier in front of the player ship that lasts for the configured duration. Activation
 * snaps it to near-zero width and tweens it open over 0.2 s while the edge particles slide out to
 * its ends; the flicker callbacks and deactivation only toggle the visible object.
 */
using Pelsara.Galaga.Data.Ability;
using UnityEngine;
using DG.Tweening;

namespace Pelsara.Galaga.Gameplay.Abilities
{
    public class PlasmaBarrierAbility : BaseAbility<PlasmaBarrierSlotConfig>
    {
        [SerializeField]
        private GameObject flickerGameObject;

        [SerializeField]
        private Transform scaleTransform;

        [SerializeField]
        private Transform leftParticle;

        [SerializeField]
        private Transform rightParticle;

        protected override bool AutoDeactivate { get { return true; } }
        protected override float Duration { get { return AbilitySlotConfig.duration; } }
        public override AbilityType AbilityType { get { return AbilityType.PlasmaBarrier; } }

        protected override void OnActivate()
        {
            flickerGameObject.SetActive(true);

            var duration = 0.2f;

            var scale = scaleTransform.transform.localScale;
            scale.x = 0.01f;
            scaleTransform.transform.localScale = scale;
            // Example: a width of 40 tweens the x scale from 0.01 to 4 and moves the particles to
            // -20 and 20.
            scaleTransform.DOScaleX(AbilitySlotConfig.width / 10.0f, duration);
            // The barrier is placed 30 units ahead of the ship once, at activation; nothing here
            // moves it afterwards.
            transform.position = playerShip.transform.position + Vector3.forward * 30;
            leftParticle.DOLocalMoveX(-AbilitySlotConfig.width / 2, duration);
            rightParticle.DOLocalMoveX(AbilitySlotConfig.width / 2, duration);
        }

        protected override void OnFlickerShow()
        {
            flickerGameObject.SetActive(true);
        }

        protected override void OnFlickerHide()
        {
            flickerGameObject.SetActive(false);
        }

        protected override void OnDeactivate()
        {
            flickerGameObject.SetActive(false);
        }
    }
}
