/*
 * Adds per-waypoint data to a RAIN waypoint rig: a wait time, an optional look direction and a
 * cached look point. extras[i] corresponds to waypoints.Waypoints[i]. The class runs in edit mode,
 * so selecting the object draws gizmos and, in archer view, fills look points by raycasting.
 * GetLookPoint computes a missing point lazily, and GetClosestWaypoint finds the nearest waypoint
 * by position.
 */
using UnityEngine;
using System.Collections.Generic;
using RAIN.Navigation.Waypoints;

[ExecuteInEditMode]
public class WaypointExtension : MonoBehaviour
{
	[System.Serializable]
	public class Waypoint_Extras
	{
	    public float          waitTime = 0.0f;
	    public bool           customLookAt = false;
	    public Vector3        lookPoint;
	    public Quaternion     lookAtRotation = Quaternion.identity;
		
		public Waypoint_Extras () {}
	}

	private Ray      ray;
	private RaycastHit hitInfo;

	public bool isPingPong;
	
	public List<Waypoint_Extras> extras = new List<Waypoint_Extras>();
	
	public WaypointSet waypoints;
	public WaypointRig rig;

	public bool archerView;

	void Start()
	{
		ray = new Ray();
		// The waypoint set comes from a WaypointRig on the same object.
		waypoints = GetComponent<WaypointRig>().WaypointSet;
	}

	void OnDrawGizmosSelected()
	{
		if (waypoints == null)
		{
			return;
		}

		// The loop follows extras.Count and indexes the waypoint list with the same i, so that
		// list must be at least as long.
		for (int i = 0; i < extras.Count; i++)
		{
			Waypoint_Extras waypoint_extras = extras[i];
			Waypoint        waypoint = waypoints.Waypoints[i];
			Vector3         look_Vector3;

			look_Vector3 = waypoint_extras.lookAtRotation * Vector3.forward;
			Gizmos.color = Color.blue;
			// Blue means a custom look direction from lookAtRotation; red means the rig's own
			// forward is used.
			if (!waypoint_extras.customLookAt)
			{
				Gizmos.color = Color.red;
				look_Vector3 = transform.forward;
			}

			Gizmos.DrawSphere(waypoint.Position + Vector3.up * 1.7f + look_Vector3, 0.1f);
			Gizmos.DrawRay(waypoint.Position + Vector3.up * 1.7f, look_Vector3);
			Gizmos.DrawRay(waypoint.Position, Vector3.up * 1.8f);

			if (waypoint_extras.customLookAt && archerView)
			{
				ray.origin = waypoint.Position + Vector3.up * 1.6f;
				ray.direction = look_Vector3;
				// The ray starts 1.6 above the waypoint and reaches 30 units, against the AI
				// vision mask. A miss stores the point at full range.
				if (Physics.Raycast(ray, out hitInfo, 30.0f, GARRINO.GetCollisionLayerMask (Constants.COL_LAYER_MASKS.AI_VISION)))
				{
					extras[i].lookPoint = hitInfo.point;
					Gizmos.color = Color.blue;
					Gizmos.DrawRay(ray.origin, ray.direction * hitInfo.distance);
				}
				else
				{
					extras[i].lookPoint = ray.origin + ray.direction * 30.0f;
					Gizmos.color = Color.red;
					Gizmos.DrawRay(ray.origin, ray.direction * 30.0f);
				}
			}
		}
	}

	public Vector3 GetLookPoint(int index)
	{
		// Out-of-range indices and waypoints without a custom look return Vector3.zero.
		if (index < 0 || index >= waypoints.Waypoints.Count || extras[index].customLookAt == false)
		{
			return Vector3.zero;
		}

		// Vector3.zero marks a point that has not been computed yet, so a real hit exactly at the
		// origin would be recomputed on every call.
		if (extras[index].lookPoint == Vector3.zero)
		{
			ray.origin = waypoints.Waypoints[index].Position + Vector3.up * 1.6f;
			ray.direction = extras[index].lookAtRotation * Vector3.forward;
			if (Physics.Raycast(ray, out hitInfo, 30.0f, GARRINO.GetCollisionLayerMask (Constants.COL_LAYER_MASKS.AI_VISION)))
			{
				extras[index].lookPoint = hitInfo.point;
			}
			else
			{
				extras[index].lookPoint = ray.origin + ray.direction * 30.0f;
			}
		}

		return extras[index].lookPoint;
	}

	public int GetClosestWaypoint(Vector3 pos)
	{
		int ret = 0;
		float closerDist = float.MaxValue;
		Vector3 diff;

		for (int h = 0; h < waypoints.Waypoints.Count; h++)
		{
			diff = waypoints.Waypoints[h].Position - pos;
			// Squared distances keep the ordering without a square root. Strict < means ties keep
			// the lower index, and an empty set returns 0.
			if (diff.sqrMagnitude < closerDist)
			{
				closerDist = diff.sqrMagnitude;
				ret = h;
			}
		}

		return ret;
	}
}
