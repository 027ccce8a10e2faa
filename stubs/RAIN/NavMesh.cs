// Stand-in for RAIN AI (RAIN.Navigation.NavMesh), written for this game's calls.
using RAIN.Navigation.Graph;
using UnityEngine;

namespace RAIN.Navigation.NavMesh
{
    /// <summary>
    /// A navigation mesh built in steps (StartCreatingContours, then CreateContours while Creating)
    /// and registered with the NavigationManager as a graph. No walkable geometry is computed:
    /// the stand-in's graph covers every point, so one step completes the build.
    /// </summary>
    public class NavMesh
    {
        private RAINNavigationGraph graph;

        public bool Creating { get; private set; }

        public void StartCreatingContours(int threadCount)
        {
            Creating = true;
        }

        public void CreateContours()
        {
            if (Creating)
            {
                graph = new RAINNavigationGraph();
                Creating = false;
            }
        }

        public void RegisterNavigationGraph()
        {
            if (graph == null)
            {
                graph = new RAINNavigationGraph();
            }
            NavigationManager.Instance.AddGraph(graph);
        }

        public void UnregisterNavigationGraph()
        {
            if (graph != null)
            {
                NavigationManager.Instance.RemoveGraph(graph);
            }
        }
    }

    /// <summary>The component holding a navigation mesh.</summary>
    public class NavMeshRig : MonoBehaviour
    {
        private NavMesh navMesh;

        public NavMesh NavMesh
        {
            get
            {
                if (navMesh == null)
                {
                    navMesh = new NavMesh();
                }
                return navMesh;
            }
        }
    }
}
