using System;
using Pelsara.Framework.Audio;
using Pelsara.Galaga.Gameplay.Effect;
using UnityEngine;

namespace Pelsara.Galaga.Data.Gacha
{
    /// <summary>
    /// Reveal data of one gacha item: chest look, model, optional open effect, sounds and texts.
    /// </summary>
    [Serializable]
    public class GachaItemConfig
    {
        #region Serialized Fields
        [SerializeField]
        private GachaItemType gachaType;
        [SerializeField]
        private GachaVisual gachaVisual = GachaVisual.DefaultChest;
        [SerializeField]
        private GameObject gachaVisualPrefab;
        [SerializeField]
        private ParticleController openParticleController;
        /// <summary>
        /// One is picked at random per reveal, so at least one is needed.
        /// </summary>
        [SerializeField]
        private AudioContext[] gachaSounds = new AudioContext[0];
        /// <summary>
        /// Shown before the name when above 1.
        /// </summary>
        [SerializeField]
        private int quantity = 1;
        [SerializeField]
        private string nameKey = string.Empty;
        [SerializeField]
        private string optionalDescriptionKey = string.Empty;
        #endregion

        public GachaItemType GachaType
        {
            get { return gachaType; }
        }

        public GachaVisual GachaVisual
        {
            get { return gachaVisual; }
        }

        public GameObject GachaVisualPrefab
        {
            get { return gachaVisualPrefab; }
        }

        public ParticleController OpenParticleController
        {
            get { return openParticleController; }
        }

        public AudioContext[] GachaSounds
        {
            get { return gachaSounds; }
        }

        public int Quantity
        {
            get { return quantity; }
        }

        public string NameKey
        {
            get { return nameKey; }
        }

        public string OptionalDescriptionKey
        {
            get { return optionalDescriptionKey; }
        }

        #region Methods
        /// <summary>
        /// Sets the shown quantity at run time for rewards rolled just before the reveal (free
        /// chest). It changes the shared config, so it lasts until the next call.
        /// </summary>
        public void ForceQuantityTo(int newQuantity)
        {
            quantity = newQuantity;
        }
        #endregion
    }
}
