// Stand-in for RAIN AI (RAIN.Navigation.Waypoints), written for this game's calls.
using System.Collections.Generic;
using RAIN.Navigation;
using UnityEngine;

namespace RAIN.Navigation.Waypoints
{
    /// <summary>One point of a waypoint set, in world space.</summary>
    public class Waypoint
    {
        public Vector3 Position { get; set; }
    }

    /// <summary>A named, ordered list of waypoints (a patrol route).</summary>
    public class WaypointSet
    {
        private readonly List<Waypoint> waypoints = new List<Waypoint>();

        public string SetName { get; set; }

        public IList<Waypoint> Waypoints
        {
            get { return waypoints.AsReadOnly(); }
        }

        public void AddWaypoint(Waypoint waypoint)
        {
            waypoints.Add(waypoint);
        }

        public void InsertWaypoint(int index, Waypoint waypoint)
        {
            waypoints.Insert(index, waypoint);
        }

        public void RemoveWaypoint(Waypoint waypoint)
        {
            waypoints.Remove(waypoint);
        }

        /// <summary>The waypoint nearest to the position, or null for an empty set.</summary>
        public Waypoint GetClosestWaypoint(Vector3 position)
        {
            Waypoint closest = null;
            float best = float.MaxValue;
            foreach (Waypoint waypoint in waypoints)
            {
                float distance = (waypoint.Position - position).sqrMagnitude;
                if (distance < best)
                {
                    best = distance;
                    closest = waypoint;
                }
            }
            return closest;
        }
    }

    /// <summary>
    /// The component holding a waypoint set, named after its GameObject until renamed. The set is
    /// known to the NavigationManager from Awake until the component is destroyed.
    /// </summary>
    public class WaypointRig : MonoBehaviour
    {
        private WaypointSet waypointSet;

        public WaypointSet WaypointSet
        {
            get
            {
                if (waypointSet == null)
                {
                    waypointSet = new WaypointSet();
                    waypointSet.SetName = gameObject.name;
                }
                return waypointSet;
            }
        }

        private void Awake()
        {
            NavigationManager.Instance.AddWaypointSet(WaypointSet);
        }

        private void OnDestroy()
        {
            NavigationManager.Instance.RemoveWaypointSet(waypointSet);
        }
    }
}
