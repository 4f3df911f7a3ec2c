/*
 * A coin pickup that runs a one-off lens-flare shine once it rises above a fixed height. Awake
 * records the flare's starting brightness. The routine blends the brightness from that value
 * toward highlightValue along shineCurve for about one second. OnDisable stops the routine and
 * restores the brightness, so a pooled instance can shine again after it is reused.
 */
using System.Collections;
using Pelsara.Framework.Routines;
using Pelsara.Galaga.Gameplay.Ship.Player;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay.Pickups
{
    public class HyperspaceCoinsPickUp : CoinsPickUp
    {
        private const float SHINE_TRIGGER_Y_COORDINATE = -45;

        [SerializeField] private float highlightValue = 50;
        [SerializeField] private AnimationCurve shineCurve;

        private LensFlare flare;
        private float defaultValue;

        private Routine shineRoutine;

        private void Awake()
        {
            flare = GetComponentInChildren<LensFlare>();
            defaultValue = flare.brightness;
        }

        private void OnDisable()
        {
            ResetValues();
        }

        protected override void Update()
        {
            base.Update();
            // shineRoutine stays set after the routine finishes, so the shine plays at most once
            // per enable; ResetValues is what clears it.
            if (transform.position.y > SHINE_TRIGGER_Y_COORDINATE && shineRoutine == null)
            {
                shineRoutine = Routine.Start(ShineRoutine(), this);
            }
        }

        private IEnumerator ShineRoutine()
        {
            float time = 0;
            do
            {
                // The curve is sampled over times from 0 up to just under 1. A curve value of 0
                // gives the default brightness and 1 gives highlightValue.
                var value = shineCurve.Evaluate(time);
                flare.brightness = Mathf.Lerp(defaultValue, highlightValue, value);
                time += Time.deltaTime;
                yield return null;
            } while (time < 1f);
        }

        private void ResetValues()
        {
            if (shineRoutine != null)
            {
                shineRoutine.Stop();
            }

            shineRoutine = null;
            flare.brightness = defaultValue;
        }
    }
}
