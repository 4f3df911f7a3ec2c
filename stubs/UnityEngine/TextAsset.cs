// Stand-in for Unity's UnityEngine.TextAsset (the engine is not on these machines): text data held by an asset.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        [SerializeField]
        private string m_Text = string.Empty;

        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            m_Text = text ?? string.Empty;
        }

        public string text
        {
            get { return m_Text; }
        }

        public byte[] bytes
        {
            get { return Encoding.UTF8.GetBytes(m_Text); }
        }

        public override string ToString()
        {
            return m_Text;
        }
    }
}
