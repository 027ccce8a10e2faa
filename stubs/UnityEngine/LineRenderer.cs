// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    /// <summary>A line through positions that are kept as set; nothing is drawn.</summary>
    public sealed class LineRenderer : Renderer
    {
        private Vector3[] points = new Vector3[0];

        public int positionCount
        {
            get { return points.Length; }
            set
            {
                Vector3[] next = new Vector3[value < 0 ? 0 : value];
                System.Array.Copy(points, next, System.Math.Min(points.Length, next.Length));
                points = next;
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            Vector3[] next = (Vector3[])points.Clone();
            next[index] = position;
            points = next;
        }

        public void SetPositions(Vector3[] positions)
        {
            if (positions == null)
            {
                return;
            }
            Vector3[] next = (Vector3[])points.Clone();
            System.Array.Copy(positions, next, System.Math.Min(positions.Length, next.Length));
            points = next;
        }
    }
}
