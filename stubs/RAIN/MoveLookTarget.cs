// Stand-in for RAIN AI (RAIN.Motion), written for this game's calls.
using UnityEngine;

namespace RAIN.Motion
{
    /// <summary>A point to move to or look at: a transform followed as it moves.</summary>
    [System.Serializable]
    public class MoveLookTarget
    {
        public Transform TransformTarget { get; set; }

        /// <summary>The target's current position: the transform's when one is set, otherwise the origin.</summary>
        public Vector3 Position
        {
            get { return TransformTarget != null ? TransformTarget.position : Vector3.zero; }
        }
    }
}
