/*
 * Blends a UI graphic between two colors every frame, with the curve's output as the blend factor,
 * looping over the curve's length in unscaled time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI
{
    public class AnimateGraphicColor : MonoBehaviour
    {
        [SerializeField]
        private Graphic graphic;
        [SerializeField]
        private Color firstColor;
        [SerializeField]
        private Color secondColor;
        [SerializeField]
        private AnimationCurve animation;

        private void Update()
        {
            // The curve needs at least one key, and its last key's time is the loop length. A last
            // key at 2 gives a 2-second loop.
            float maxTime = this.animation.keys[this.animation.length - 1].time;
            float time = Mathf.Repeat(Time.unscaledTime, maxTime);
            this.graphic.color = Color.Lerp(this.firstColor, this.secondColor, this.animation.Evaluate(time));
        }
    }
}
