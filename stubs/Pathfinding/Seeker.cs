// Stand-in for the A* Pathfinding Project (Pathfinding), written for this game's calls.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// The component that asks for paths for its GameObject. A path is computed at once; as in the
    /// library, its callbacks (the one given to StartPath, then pathCallback) run later, in the
    /// seeker's next Update. IsDone is false while a path waits for delivery.
    /// </summary>
    public class Seeker : MonoBehaviour
    {
        public OnPathDelegate pathCallback;

        private readonly List<KeyValuePair<Path, OnPathDelegate>> pending = new List<KeyValuePair<Path, OnPathDelegate>>();

        public bool IsDone()
        {
            return pending.Count == 0;
        }

        public Path StartPath(Vector3 start, Vector3 end)
        {
            return StartPath(start, end, null);
        }

        /// <summary>Starts a straight path; a request made before the last was delivered replaces it.</summary>
        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            ABPath path = ABPath.Construct(start, end, callback);
            path.Calculate();
            PostProcess(path);
            pending.Clear();
            pending.Add(new KeyValuePair<Path, OnPathDelegate>(path, callback));
            return path;
        }

        /// <summary>Runs the seeker's path modifiers on a path; the stand-in's seeker has none, so the path stays as it is.</summary>
        public void PostProcess(Path path)
        {
        }

        private void Update()
        {
            if (pending.Count == 0)
            {
                return;
            }
            KeyValuePair<Path, OnPathDelegate> next = pending[0];
            pending.RemoveAt(0);
            if (next.Value != null)
            {
                next.Value(next.Key);
            }
            if (pathCallback != null)
            {
                pathCallback(next.Key);
            }
        }
    }
}
