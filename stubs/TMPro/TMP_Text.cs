// Stand-in for TextMeshPro (TMPro), written for this game's calls.
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Base of the TextMeshPro text components: keeps its text (colour comes from Graphic).</summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }
}
