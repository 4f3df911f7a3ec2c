using Pelsara.Galaga.Gameplay;
using Pelsara.Galaga.UI;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Stands for the Intro screen's animation events in Unity's scene: when the screen shows, the camera plays its
    /// intro; when that ends, play starts (GameplayController.IntroComplete) and the HUD replaces the Intro screen.
    /// </summary>
    public class IntroSequence : MonoBehaviour
    {
        [SerializeField]
        private CameraController cameraController;
        [SerializeField]
        private GameplayController gameplayController;
        [SerializeField]
        private UIManager uiManager;

        public void Set(MainContext scene)
        {
            cameraController = scene.CameraController;
            gameplayController = scene.GameplayController;
            uiManager = scene.UIManager;
        }

        private void OnEnable()
        {
            cameraController.DoIntro(OnIntroComplete);
        }

        /// <summary>An animation event does not fire once its screen is hidden, so a left intro ends nothing.</summary>
        private void OnIntroComplete()
        {
            if (isActiveAndEnabled)
            {
                gameplayController.IntroComplete();
                uiManager.ChangeScreenTo("In Game");
            }
        }
    }
}
