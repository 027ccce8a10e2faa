// Stand-in for the Unity engine UI (UnityEngine.UI), written for this game's calls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Base of every drawn UI element: keeps its colour; nothing is drawn.</summary>
    public abstract class Graphic : UIBehaviour
    {
        private Color m_Color = new Color(1f, 1f, 1f, 1f);

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>The texture this element draws with; none for a plain graphic.</summary>
        public virtual Texture mainTexture
        {
            get { return null; }
        }
    }

    /// <summary>A graphic that a mask can clip.</summary>
    public abstract class MaskableGraphic : Graphic
    {
    }
}
