/*
 * Runs the credits screen, which scrolls its content on its own and offers menu and support
 * buttons. Show jumps the scroll view to the top. Update then keeps setting a fixed velocity until
 * the view is almost at the bottom. The button listeners are added in Start and removed on
 * destroy.
 */
using Pelsara;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Implementation.GameAnalytic;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens
{
    public class Credits : UIBaseScreen
    {
        private const float SCROLL_SPEED = 80f;

        private const string SUPPORT_LINK = "mailto:support@arcade-publisher.example";
        [SerializeField]
        private Button menuButton;
        [SerializeField]
        private ScrollRect scrollRect;
        [SerializeField]
        private Button supportButton;

        private ServiceReference<UIManager> uiManagerService;
        private ServiceReference<DeltaDnaGameAnalytic> gameAnalyticsService; 

        private void Start()
        {
            menuButton.onClick.AddListener(OnMenuButtonClick);
            supportButton.onClick.AddListener(OnSupportButtonClick);
        }

        public override void Show()
        {
            base.Show();

            // A normalized y of 1 is the top of the content, so every Show restarts the credits
            // from the beginning.
            scrollRect.normalizedPosition = new Vector2(0, 1f);
            scrollRect.inertia = true;
        }

        private void Update()
        {
            // Velocity is set again each frame only while y stays above 0.001, so the automatic
            // scroll stops near the bottom and inertia lets the view settle.
            if (scrollRect.normalizedPosition.y > 0.001f)
            {
                scrollRect.velocity = new Vector2(0, SCROLL_SPEED);
            }
        }

        private void OnSupportButtonClick()
        {
            // Opens the support contact through the platform, then records a UI analytics event
            // for the press.
            Application.OpenURL(SUPPORT_LINK);
            gameAnalyticsService.Reference.RecordUIEvent("creditSupport");
        }

        private void OnMenuButtonClick()
        {
            uiManagerService.Reference.ChangeScreenTo("Menu"); 
        }

        private void OnDestroy()
        {
            supportButton.onClick.RemoveAllListeners();
            menuButton.onClick.RemoveAllListeners();
        }
    }
}
