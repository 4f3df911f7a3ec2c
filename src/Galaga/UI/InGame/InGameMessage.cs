using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Galaga.UI.InGame
{
    /// <summary>
    /// A pooled in-game message of one or more text lines, shown by MessageDisplayController. Every
    /// use starts from the prefab's colours.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class InGameMessage : MonoBehaviour
    {
        [SerializeField]
        private Text[] lines;
        [SerializeField]
        private float timeOnScreen = 1f;

        private Color[] defaultColors;

        public float TimeOnScreen
        {
            get { return timeOnScreen; }
        }

        /// <summary>
        /// Fills the lines in order; lines without a text are left empty.
        /// </summary>
        public void SetLines(string[] texts)
        {
            if (defaultColors == null)
            {
                defaultColors = System.Array.ConvertAll(lines, line => line.color);
            }

            for (int i = 0; i < lines.Length; i++)
            {
                lines[i].text = i < texts.Length ? texts[i] : string.Empty;
                lines[i].color = defaultColors[i];
            }
        }

        /// <summary>
        /// Recolours every line; ChangeColorSecondLine can then set the second line apart.
        /// </summary>
        public void ChangeColor(Color color)
        {
            foreach (var line in lines)
            {
                line.color = color;
            }
        }

        public void ChangeColorSecondLine(Color color)
        {
            if (lines.Length > 1)
            {
                lines[1].color = color;
            }
        }
    }
}
