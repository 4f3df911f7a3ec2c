// Stand-in for Unity's UnityEngine.UI.Text: holds its string (and colour, from Graphic); nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField] private string m_Text = string.Empty;

        /// <summary>The shown string; null is stored as empty, as in Unity.</summary>
        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? string.Empty;
        }

        public override string ToString() => name + " (Text: \"" + m_Text + "\")";
    }
}
