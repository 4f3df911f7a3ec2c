using System;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Widgets
{
    /// <summary>
    /// On/off switch: a click flips it and raises OnToggleChangeEvent; SetToggle only changes what
    /// it shows.
    /// </summary>
    public class Toggle : MonoBehaviour
    {
        [SerializeField]
        private Button button;
        [SerializeField]
        private GameObject onVisual;
        [SerializeField]
        private GameObject offVisual;

        private bool isOn;

        public event Action<bool> OnToggleChangeEvent;

        private void Awake()
        {
            button.onClick.AddListener(OnClick);
        }

        private void OnDestroy()
        {
            button.onClick.RemoveListener(OnClick);
        }

        /// <summary>
        /// Sets the state without raising the change event.
        /// </summary>
        public void SetToggle(bool value)
        {
            isOn = value;
            onVisual.SetActive(value);
            offVisual.SetActive(!value);
        }

        private void OnClick()
        {
            SetToggle(!isOn);
            if (OnToggleChangeEvent != null)
            {
                OnToggleChangeEvent(isOn);
            }
        }
    }
}
