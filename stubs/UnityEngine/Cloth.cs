// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    /// <summary>Cloth simulation settings; nothing is simulated. ClearTransformMotion counts as done at once.</summary>
    public sealed class Cloth : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        public void ClearTransformMotion()
        {
        }
    }
}
