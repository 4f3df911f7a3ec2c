using Pelsara.Framework.Audio;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Localization;
using UnityEngine;

namespace Pelsara.Galaga.UI
{
    /// <summary>
    /// Class that represents a basic/base screen in galaga.
    /// </summary>
    public class UIBaseScreen : MonoBehaviour
    {
        protected ServiceReference<ILocalizationService> localizationService;
        protected ServiceReference<IAudioService> audioService;

        public delegate void VisibilityEvent(bool visible);
        public event VisibilityEvent OnVisibilityChange;

        /// <summary>
        /// Initializes the screen, finding and executing an OnScreenInitialize interface of every child
        /// </summary>
        public void InitializeScreen()
        {
            // Passing true includes inactive children, so screens that start disabled still get
            // initialized.
            var initializers = GetComponentsInChildren<IOnScreenInitialize>(true);
            foreach (var initializer in initializers)
            {
                initializer.OnScreenInitialize(this);
            }
        }

        /// <summary>
        /// Hides this screen
        /// </summary>
        /// <param name="dispatchEvents">If true will dispatch events</param>
        public virtual void Hide(bool dispatchEvents = true)
        {
            // The show and hide lookups skip inactive children, so the hide handlers are found
            // before this object, and with it every child, is deactivated.
            var hides = GetComponentsInChildren<IOnScreenHide>();
            gameObject.SetActive(false);

            if (dispatchEvents)
            {
                DispatchOnVisibilityChange(false);
            }

            foreach (var hide in hides)
            {
                hide.OnScreenHide();
            }
        }

        /// <summary>
        /// Shows this screen
        /// </summary>
        public virtual void Show()
        {
            gameObject.SetActive(true);

            // The show event is always raised; on hide it can be suppressed with dispatchEvents.
            DispatchOnVisibilityChange(true);

            var shows = GetComponentsInChildren<IOnScreenShow>();
            foreach (var show in shows)
            {
                show.OnScreenShow();
            }
        }

        private void DispatchOnVisibilityChange(bool visible)
        {
            if (OnVisibilityChange != null)
            {
                OnVisibilityChange(visible);
            }
        }

        /// <summary>
        /// Override this and add your "back button" logic
        /// </summary>
        /// <param name="targetScreenName">The name of the screen to name, may not be mandatory to all screens</param>
        public virtual void OnBackPressed(string targetScreenName)
        {

        }
    }
}
