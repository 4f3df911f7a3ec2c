/*
 * Base class for an optional action offered on the game over screen. Awake finds the parent game
 * over screen and hooks the button. Each click reports this option to the analytics service, and
 * subclasses can extend that click handling. Subclasses decide through CanBeDisplayed whether they
 * may be offered at all.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization.UI;
using Pelsara.Implementation.GameAnalytic;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens
{
    public abstract class ExtraOption : MonoBehaviour
    {
        private ServiceReference<GalagaDeltaDnaGameAnalytic> galagaDeltaDNAService;
        protected ServiceReference<UIManager> uiManagerService;
        protected GameOver gameOverScreen;
        [SerializeField]
        protected Button button;
        [SerializeField]
        protected TextLocalization label;

        public abstract bool CanBeDisplayed { get; }

        protected virtual void Awake()
        {
            gameOverScreen = GetComponentInParent<GameOver>();
            button.onClick.AddListener(OnClickOnButton);
        }

        protected virtual void OnDestroy()
        {
            button.onClick.RemoveAllListeners();
        }

        protected virtual void OnClickOnButton()
        {
            galagaDeltaDNAService.Reference.UsedExtraOption(this); 
        }

    
    }
}
