// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System;

namespace UnityEngine
{
    /// <summary>Immediate-mode drawing. Nothing is drawn, but the matrix stack's pairing
    /// is checked.</summary>
    public sealed class GL
    {
        public const int QUADS = 7;

        private static int matrixDepth;

        public static void PushMatrix()
        {
            matrixDepth++;
        }

        public static void PopMatrix()
        {
            if (matrixDepth == 0)
            {
                throw new InvalidOperationException("GL.PopMatrix without a matching GL.PushMatrix.");
            }
            matrixDepth--;
        }

        public static void LoadOrtho()
        {
        }

        public static void Begin(int mode)
        {
        }

        public static void End()
        {
        }

        public static void Color(Color c)
        {
        }

        public static void TexCoord(Vector3 v)
        {
        }

        public static void Vertex(Vector3 v)
        {
        }
    }
}
