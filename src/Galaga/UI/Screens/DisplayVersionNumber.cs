/*
 * Shows the application version in a Text component, formatted with textFormat, but only in debug
 * builds. Awake deactivates the object in other builds, so Start never runs there and the text is
 * never filled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.Screens
{
    [RequireComponent(typeof(Text))]
    public class DisplayVersionNumber : MonoBehaviour
    {
        private Text text;
        [SerializeField]
        private string textFormat = "Version: {0}";

        private void Awake()
        {
            text = GetComponent<Text>();
            gameObject.SetActive(Debug.isDebugBuild);
        }
        // Use this for initialization
        private void Start()
        {
            text.text = string.Format(textFormat, Application.version);
        }
    }
}
