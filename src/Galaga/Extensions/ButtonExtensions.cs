using UnityEngine.UI;

namespace Pelsara.Galaga.Extensions
{
    /// <summary>
    /// Helpers for UI buttons.
    /// </summary>
    public static class ButtonExtensions
    {
        /// <summary>
        /// Sets interactable on the button and on every selectable below it, inactive ones
        /// included.
        /// </summary>
        public static void SetInteractableIncludingChildren(this Button button, bool interactable)
        {
            foreach (Selectable selectable in button.GetComponentsInChildren<Selectable>(true))
            {
                selectable.interactable = interactable;
            }
        }
    }
}
