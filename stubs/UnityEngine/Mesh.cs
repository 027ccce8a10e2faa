// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Mesh data kept as set: vertices, triangles, normals, uvs, colours and named blend shapes.
    /// bounds follows the vertices (RecalculateBounds, or when vertices are set).</summary>
    public sealed class Mesh : Object
    {
        private Vector3[] normalData = new Vector3[0];
        private Vector2[] uvData = new Vector2[0];
        private Color[] colorData = new Color[0];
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
