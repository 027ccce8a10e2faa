// Stand-in for RAIN AI (RAIN.Motion), written for this game's calls.
using UnityEngine;

namespace RAIN.Motion
{
    /// <summary>A point to move to or look at: a fixed position, or a transform followed as it moves.</summary>
    [System.Serializable]
    public class MoveLookTarget
    {
        private Vector3 vectorTarget;

        public Transform TransformTarget { get; set; }

        /// <summary>The target's current position: the transform's when one is set, otherwise the vector.</summary>
        public Vector3 Position
        {
            get { return TransformTarget != null ? TransformTarget.position : vectorTarget; }
        }
    }
}
