// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Mesh data kept as set: vertices, triangles, normals, uvs, colours and named blend shapes.
    /// bounds follows the vertices (RecalculateBounds, or when vertices are set).</summary>
    public sealed class Mesh : Object
    {
        private Vector3[] vertexData = new Vector3[0];
        private int[] triangleData = new int[0];
        private Vector3[] normalData = new Vector3[0];
        private Vector2[] uvData = new Vector2[0];
        private Color[] colorData = new Color[0];
        private readonly List<string> blendShapes = new List<string>();
        private Bounds box;

        public Mesh()
        {
            name = string.Empty;
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])vertexData.Clone(); }
            set
            {
                vertexData = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public int[] triangles
        {
            get { return (int[])triangleData.Clone(); }
            set { triangleData = value == null ? new int[0] : (int[])value.Clone(); }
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

        public int GetBlendShapeIndex(string blendShapeName)
        {
            return blendShapes.IndexOf(blendShapeName);
        }

        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
        {
            if (!blendShapes.Contains(shapeName))
            {
                blendShapes.Add(shapeName);
            }
        }

        public void RecalculateBounds()
        {
            if (vertexData.Length == 0)
            {
                box = default(Bounds);
                return;
            }
            Bounds b = new Bounds(vertexData[0], Vector3.zero);
            for (int i = 1; i < vertexData.Length; i++)
            {
                b.Encapsulate(vertexData[i]);
            }
            box = b;
        }
    }
}
