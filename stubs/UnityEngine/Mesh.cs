// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Mesh data kept as set: its bounds and its named blend shapes.</summary>
    public sealed class Mesh : Object
    {
        private readonly List<string> blendShapes = new List<string>();
        private Bounds box;

        public Mesh()
        {
            name = string.Empty;
        }

        public Bounds bounds
        {
            get { return box; }
            set { box = value; }
        }

        public int blendShapeCount
        {
            get { return blendShapes.Count; }
        }
    }
}
