// Stand-in for the Unity engine UI (UnityEngine.UI), written for this game's calls.
namespace UnityEngine.UI
{
    /// <summary>A UI label: keeps its text.</summary>
    public class Text : MaskableGraphic
    {
        private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }
}
