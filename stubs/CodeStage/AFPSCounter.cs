// Stand-in for Advanced FPS Counter (CodeStage.AdvancedFPSCounter), written for this game's calls.
using UnityEngine;

namespace CodeStage.AdvancedFPSCounter
{
    public enum OperationMode
    {
        Disabled,
        Background,
        Normal
    }

    /// <summary>The on-screen FPS counter; it keeps its mode, nothing is shown.</summary>
    public class AFPSCounter : MonoBehaviour
    {
        private OperationMode m_OperationMode = OperationMode.Normal;

        public OperationMode OperationMode
        {
            get { return m_OperationMode; }
            set { m_OperationMode = value; }
        }
    }
}
