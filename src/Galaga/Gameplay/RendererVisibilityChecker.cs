/*
 * Turns Unity's OnBecameVisible and OnBecameInvisible callbacks for the required Renderer into C#
 * events. It tracks whether the renderer is visible now and whether it has been visible since the
 * last enable or Clear, and adds first-time and after-visible events on top of the plain visible,
 * invisible and change events.
 */
using UnityEngine;

namespace Pelsara.Galaga.Gameplay
{
    [RequireComponent(typeof(Renderer))]
    public class RendererVisibilityChecker : MonoBehaviour
    {
        public event VoidDelegate OnBecomeVisibleForTheFirstTimeEvent;
        public event VoidDelegate OnBecomeInvisibleAfterBeingVisibleEvent;
        public event VoidDelegate OnBecomeInvisibleEvent;
        public event VoidDelegate OnBecomeVisibleEvent;
        public event BoolDelegate OnVisibilityChangeEvent;

        /// <summary>
        /// Reset by OnEnable and Clear only, not when the renderer turns invisible.
        /// </summary>
        private bool hasBeenVisible = false;
        public bool HasBeenVisible
        {
            get { return hasBeenVisible; }
        }

        /// <summary>
        /// Not reset in OnEnable, so it keeps its last value until the next callback.
        /// </summary>
        private bool isVisible = false;
        public bool IsVisible
        {
            get { return isVisible; }
        }

        private void OnEnable()
        {
            hasBeenVisible = false;
        }

        private void OnBecameVisible()
        {
            // Callbacks that arrive while the object is inactive in the hierarchy change no state
            // and raise no event.
            if (!gameObject.activeSelf || !gameObject.activeInHierarchy)
                return;
            if (!hasBeenVisible)
            {
                // Order on becoming visible: first-time event, visible event, then change event
                // with true.
                DispatchOnBecomeVisibleForTheFirstTime();
            }
            hasBeenVisible = true;
            isVisible = true;
            DispatchOnBecomeVisible();
            DispatchOnVisibilityChangeEvent();
        }

        private void OnBecameInvisible()
        {
            if (!gameObject.activeSelf || !gameObject.activeInHierarchy)
                return;
            // hasBeenVisible is never cleared here, so this event fires on every turn to invisible
            // after the first sighting, until OnEnable or Clear.
            if (hasBeenVisible)
            {
                DispatchOnBecomeInvisibleAfterBeingVisibleEvent();
            }
            isVisible = false;
            DispatchOnBecomeInvisibleEvent();
            DispatchOnVisibilityChangeEvent();
        }

        private void DispatchOnVisibilityChangeEvent()
        {
            if (OnVisibilityChangeEvent != null)
                OnVisibilityChangeEvent(isVisible);
        }

        private void DispatchOnBecomeInvisibleEvent()
        {
            if (OnBecomeInvisibleEvent != null)
                OnBecomeInvisibleEvent();
        }

        private void DispatchOnBecomeInvisibleAfterBeingVisibleEvent()
        {
            if (OnBecomeInvisibleAfterBeingVisibleEvent != null)
                OnBecomeInvisibleAfterBeingVisibleEvent();
        }

        private void DispatchOnBecomeVisibleForTheFirstTime()
        {
            if (OnBecomeVisibleForTheFirstTimeEvent != null)
                OnBecomeVisibleForTheFirstTimeEvent();
        }

        private void DispatchOnBecomeVisible()
        {
            if (OnBecomeVisibleEvent != null)
                OnBecomeVisibleEvent();
        }

        /// <summary>
        /// Lets the next sighting count as the first time again without re-enabling the object.
        /// </summary>
        public void Clear()
        {
            hasBeenVisible = false;
        }

        public delegate void VoidDelegate();
        public delegate void BoolDelegate(bool isVisible);
    }
}
