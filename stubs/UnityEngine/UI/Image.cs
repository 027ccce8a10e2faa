// Stand-in for the Unity engine UI (UnityEngine.UI), written for this game's calls.
namespace UnityEngine.UI
{
    /// <summary>A UI image: keeps its sprite, type and fill amount.</summary>
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3
        }

        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public Type type { get; set; }

        /// <summary>The shown fraction of a filled image, kept within 0..1.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>The sprite's texture, or none without a sprite.</summary>
        public override Texture mainTexture
        {
            get { return sprite != null ? sprite.texture : null; }
        }
    }
}
