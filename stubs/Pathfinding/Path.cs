// Stand-in for the A* Pathfinding Project (Pathfinding), written for this game's calls.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    /// <summary>
    /// A path request and its result. The stand-in has no obstacles, so a path is the straight
    /// line from its start to its end and never fails.
    /// </summary>
    public class Path
    {
        private bool done;

        public OnPathDelegate callback;

        public bool error;

        public List<Vector3> vectorPath = new List<Vector3>();

        public bool IsDone()
        {
            return done;
        }

        /// <summary>Length of vectorPath, summed segment by segment.</summary>
        public float GetTotalLength()
        {
            float length = 0f;
            for (int i = 1; i < vectorPath.Count; i++)
            {
                length += Vector3.Distance(vectorPath[i - 1], vectorPath[i]);
            }
            return length;
        }

        protected virtual void CalculateStep()
        {
        }

        /// <summary>Computes the result at once and marks the path done.</summary>
        internal void Calculate()
        {
            if (done)
            {
                return;
            }
            CalculateStep();
            done = true;
        }
    }

    /// <summary>A path from one point to another.</summary>
    public class ABPath : Path
    {
        public Vector3 startPoint;
        public Vector3 endPoint;
        public Vector3 originalStartPoint;
        public Vector3 originalEndPoint;

        public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback = null)
        {
            ABPath path = new ABPath();
            path.originalStartPoint = start;
            path.originalEndPoint = end;
            path.startPoint = start;
            path.endPoint = end;
            path.callback = callback;
            return path;
        }

        protected override void CalculateStep()
        {
            vectorPath.Clear();
            vectorPath.Add(startPoint);
            vectorPath.Add(endPoint);
        }
    }
}
