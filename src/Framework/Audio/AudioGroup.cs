using UnityEngine;

namespace Pelsara.Framework.Audio
{
    /// <summary>
    /// A set of interchangeable sounds (hits, shots, explosions); each play picks one at random.
    /// </summary>
    [CreateAssetMenu(fileName = "AudioGroup", menuName = "ScriptableObject/Framework/Audio/AudioGroup")]
    public class AudioGroup : ScriptableObject
    {
        #region Serialized Fields
        [SerializeField]
        private AudioContext[] contexts;
        #endregion

        /// <summary>
        /// A random context of the group, or null when the group is empty.
        /// </summary>
        public AudioContext GetRandomContext()
        {
            return contexts == null || contexts.Length == 0 ? null : contexts[Random.Range(0, contexts.Length)];
        }
    }
}
