// Stand-in for InControl (InControl), written for this game's calls.
using UnityEngine;

namespace InControl
{
    /// <summary>The UI input module on the event system; it keeps the settings the game changes.</summary>
    public class InControlInputModule : MonoBehaviour
    {
        public bool allowMouseInput = true;
    }
}
