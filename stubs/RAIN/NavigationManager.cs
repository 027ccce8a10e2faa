// Stand-in for RAIN AI (RAIN.Navigation), written for this game's calls.
using System.Collections.Generic;
using RAIN.Navigation.Graph;
using RAIN.Navigation.Waypoints;
using UnityEngine;

namespace RAIN.Navigation
{
    /// <summary>
    /// Keeps the waypoint sets and navigation graphs that exist: waypoint rigs and navmeshes
    /// register theirs, and the AI looks them up by name or by place.
    /// </summary>
    public class NavigationManager
    {
        public enum GraphType
        {
            Static
        }

        private static NavigationManager instance;

        private readonly List<WaypointSet> waypointSets = new List<WaypointSet>();
        private readonly List<RAINNavigationGraph> graphs = new List<RAINNavigationGraph>();

        public static NavigationManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new NavigationManager();
                }
                return instance;
            }
        }

        /// <summary>The registered set with that name (the most recently registered one when several share it), or null.</summary>
        public WaypointSet GetWaypointSet(string setName)
        {
            for (int i = waypointSets.Count - 1; i >= 0; i--)
            {
                if (waypointSets[i].SetName == setName)
                {
                    return waypointSets[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The registered graphs holding every one of the given tags (all graphs when no tag is
        /// given), except the one excluded. Graphs have no extent here, so the point and offset
        /// do not narrow the answer.
        /// </summary>
        public List<RAINNavigationGraph> GraphsForPoint(Vector3 position, float maxYOffset, GraphType graphType, List<string> tags, RAINNavigationGraph exclude)
        {
            List<RAINNavigationGraph> result = new List<RAINNavigationGraph>();
            foreach (RAINNavigationGraph graph in graphs)
            {
                if (graph == exclude)
                {
                    continue;
                }
                bool matches = true;
                if (tags != null)
                {
                    foreach (string tag in tags)
                    {
                        if (!graph.Tags.Contains(tag))
                        {
                            matches = false;
                            break;
                        }
                    }
                }
                if (matches)
                {
                    result.Add(graph);
                }
            }
            return result;
        }

        internal void AddWaypointSet(WaypointSet set)
        {
            if (set != null && !waypointSets.Contains(set))
            {
                waypointSets.Add(set);
            }
        }

        internal void RemoveWaypointSet(WaypointSet set)
        {
            waypointSets.Remove(set);
        }

        internal void AddGraph(RAINNavigationGraph graph)
        {
            if (graph != null && !graphs.Contains(graph))
            {
                graphs.Add(graph);
            }
        }

        internal void RemoveGraph(RAINNavigationGraph graph)
        {
            graphs.Remove(graph);
        }
    }
}
