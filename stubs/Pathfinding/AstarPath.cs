// Stand-in for the A* Pathfinding Project (Pathfinding), written for this game's calls.
using UnityEngine;

namespace Pathfinding
{
    /// <summary>A position in graph units: millimetres as integers.</summary>
    public struct Int3
    {
        public int x;
        public int y;
        public int z;

        public Int3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static explicit operator Int3(Vector3 v)
        {
            return new Int3(Mathf.RoundToInt(v.x * 1000f), Mathf.RoundToInt(v.y * 1000f), Mathf.RoundToInt(v.z * 1000f));
        }

        public static explicit operator Vector3(Int3 p)
        {
            return new Vector3(p.x * 0.001f, p.y * 0.001f, p.z * 0.001f);
        }
    }

    public class GraphNode
    {
        public Int3 position;
    }

    public struct NNInfo
    {
        public GraphNode node;
    }

    public class NNConstraint
    {
        public static NNConstraint Default
        {
            get { return new NNConstraint(); }
        }
    }

    /// <summary>
    /// The scene's recast navmesh. The stand-in builds no mesh and treats every point as walkable,
    /// so the node for a point lies at the point itself.
    /// </summary>
    public class RecastGraph
    {
        public GraphNode PointOnNavmesh(Vector3 position, NNConstraint constraint)
        {
            GraphNode node = new GraphNode();
            node.position = (Int3)position;
            return node;
        }
    }

    public class AstarData
    {
        public RecastGraph recastGraph = new RecastGraph();
    }

    /// <summary>
    /// The scene's pathfinding component; the last one woken is AstarPath.active. It holds a
    /// recast graph, as the scenes' pathfinding objects do. Paths started here are computed at
    /// once, and their callback runs at once.
    /// </summary>
    public class AstarPath : MonoBehaviour
    {
        public static AstarPath active;

        public AstarData astarData = new AstarData();

        public static void StartPath(Path path, bool pushToFront = false)
        {
            path.Calculate();
            if (path.callback != null)
            {
                path.callback(path);
            }
        }

        public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
        {
            NNInfo info = new NNInfo();
            if (astarData.recastGraph != null)
            {
                info.node = astarData.recastGraph.PointOnNavmesh(position, constraint);
            }
            return info;
        }

        private void Awake()
        {
            active = this;
        }

        private void OnDestroy()
        {
            if (active == this)
            {
                active = null;
            }
        }
    }
}
