using Pelsara.Framework.Core.ServiceLocator;
using UnityEngine;

namespace Pelsara.Galaga.Gameplay
{
    /// <summary>
    /// Shows one background per sector, following the sector changes of the run; sectors past the
    /// list keep the last background.
    /// </summary>
    public class BackgroundController : MonoBehaviour
    {
        #region Serialized Fields
        [SerializeField]
        private GameObject[] sectorBackgrounds = new GameObject[0];
        #endregion

        private ServiceReference<GameplayController> gameplayController;

        private void Start()
        {
            gameplayController.Reference.SectorController.OnSectorChangedEvent += ShowBackground;
        }

        private void OnDestroy()
        {
            if (gameplayController.CachedReference != null)
            {
                gameplayController.CachedReference.SectorController.OnSectorChangedEvent -= ShowBackground;
            }
        }

        public void HideBackground()
        {
            for (int i = 0; i < sectorBackgrounds.Length; i++)
            {
                sectorBackgrounds[i].SetActive(false);
            }
        }

        /// <summary>
        /// Shows the zero-based sector's background and hides the others.
        /// </summary>
        public void ShowBackground(int sector)
        {
            HideBackground();
            if (sectorBackgrounds.Length > 0)
            {
                sectorBackgrounds[Mathf.Clamp(sector, 0, sectorBackgrounds.Length - 1)].SetActive(true);
            }
        }
    }
}
