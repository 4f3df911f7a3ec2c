/*
 * Contract for playing an AudioContext, either tied to a source GameObject or not, with an
 * optional delay, and for stopping all sounds.
 */
namespace Pelsara.Framework.Audio
{
    using UnityEngine;

    public interface IAudioService
    {
        AudioPlayer PlaySound(GameObject source, AudioContext context, double delay = 0);
        AudioPlayer PlaySound(AudioContext context, double delay = 0);
        void StopAllSounds(bool includePersistentSounds);
    }
}
