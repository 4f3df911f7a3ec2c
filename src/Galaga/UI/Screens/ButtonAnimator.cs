/*
 * Starts or stops a set of Animation components together. Stopping also rewinds each one to its
 * default clip's first frame.
 */
using UnityEngine;

namespace Pelsara.Galaga.UI.Screens
{
    public class ButtonAnimator : MonoBehaviour
    {
        [SerializeField]
        private Animation[] animations;

        public void Play(bool shouldPlay)
        {
            if (shouldPlay)
            {
                Play();
            }
            else
            {
                Stop();
            }
        }

        public void Play()
        {
            for (int i = 0; i < this.animations.Length; i++)
            {
                this.animations[i].Play();
            }
        }

        public void Stop()
        {
            for (int i = 0; i < this.animations.Length; i++)
            {
                this.animations[i].Stop();
                // Stop alone leaves the current pose, so sampling the clip at time 0 puts the
                // objects back in its start pose.
                this.animations[i].clip.SampleAnimation(this.animations[i].gameObject, 0f);
            }
        }
    }
}
