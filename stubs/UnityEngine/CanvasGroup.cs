// Stand-in for the Unity engine UI (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    /// <summary>Alpha and interaction switches for a group of UI elements; keeps what is set.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;
    }
}
