/*
 * Drives a shader color on this renderer from the sibling BossHitPart's health. Each change
 * flashes from a hit color into a health-tinted color, then loops a blink between two
 * health-tinted colors. Death stops the animation and sets a fixed color. Only one routine is kept
 * in colorAnimationRoutine, and each new one stops the previous first.
 */
using UnityEngine;
using Pelsara.Framework.Routines;
using Pelsara.Framework.Time;
using Pelsara.Framework.Extensions;
using Pelsara.Galaga.Data;
using Pelsara.Galaga.Gameplay.Ship;

namespace Pelsara.Galaga.Gameplay.Boss
{
    [RequireComponent(typeof(Renderer))]
    [RequireComponent(typeof(BossHitPart))]
    public class BossHitPartColorAnimation : MonoBehaviour
    {
        [SerializeField]
        private Color hitColor = Color.white;

        [SerializeField]
        private AnimationCurve hitAnimation;

        [SerializeField]
        private AnimationCurve blinkAnimation;

        [SerializeField]
        private Color fullHealthFirstColor = Color.white;

        [SerializeField]
        private Color fullHealthSecondColor = Color.white;

        [SerializeField]
        private Color lowHealthFirstColor = Color.white;

        [SerializeField]
        private Color lowHealthSecondColor = Color.white;

        [SerializeField]
        private Color deadColor = Color.black;

        [SerializeField]
        private string shaderColorId;

        private BossHitPart bossHitPart;

        private Material material;

        private Color firstAnimationColor = new Color(1, 1, 1, 1);
        private Color secondAnimationColor = new Color(1, 1, 1, 1);

        private Routine colorAnimationRoutine;

        private void Awake()
        {
            bossHitPart = GetComponent<BossHitPart>();
            bossHitPart.Health.HealthChangedEvent += OnHealthChange;
            // Renderer.material gives this object its own material instance, so the color changes
            // don't reach other renderers sharing the asset.
            material = GetComponent<Renderer>().material;
        }

        private void OnHealthChange(float previousHealth, float currentHealth)
        {
            // While the object is inactive in the hierarchy, changes are ignored and the color
            // keeps its last value.
            if (gameObject.activeInHierarchy == false)
            {
                return;
            }
            
            if (currentHealth <= 0)
            {
                if (colorAnimationRoutine != null)
                {
                    colorAnimationRoutine.Stop();
                }
                SetColor(deadColor);
                return;
            }

            // Both colors scale with remaining health. At NormalizedHealth 1 they equal the
            // full-health colors, at 0 the low-health ones, and at 0.5 they sit halfway between.
            firstAnimationColor = Color.Lerp(lowHealthFirstColor, fullHealthFirstColor, bossHitPart.Health.NormalizedHealth);
            secondAnimationColor = Color.Lerp(lowHealthSecondColor, fullHealthSecondColor, bossHitPart.Health.NormalizedHealth);
            if (colorAnimationRoutine != null)
            {
                colorAnimationRoutine.Stop();
            }
            // When the hit curve finishes, StartBlinkColorAnimation takes over the same routine
            // field.
            colorAnimationRoutine = Routine.Start(hitAnimation.GetAnimationEnumerator(HitAnimationStep, StartBlinkColorAnimation), this);
        }

        private void HitAnimationStep(Timer timer, float currentValue)
        {
            // A curve value of 0 shows hitColor and 1 shows the first health color, so the curve's
            // shape decides how the flash fades.
            SetColor(Color.Lerp(hitColor, firstAnimationColor, currentValue));
        }

        private void StartBlinkColorAnimation()
        {
            if (colorAnimationRoutine != null)
            {
                colorAnimationRoutine.Stop();
            }
            colorAnimationRoutine = Routine.Start(blinkAnimation.GetLoopingAnimationEnumerator(BlinkColorAnimationStep), this);
        }

        private void BlinkColorAnimationStep(Timer timer, float currentValue)
        {
            // Blinks between the two health colors picked at the last health change, following the
            // looping curve.
            SetColor(Color.Lerp(firstAnimationColor, secondAnimationColor, currentValue));
        }

        private void SetColor(Color color)
        {
            // shaderColorId is used as the shader property name.
            material.SetColor(shaderColorId, color);
        }
    }
}
