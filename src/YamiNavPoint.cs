using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Waypoint for the boss. It knows its floor and nearby points, and tests whether a position is
/// hidden from it or visible to it.
/// </summary>
public class YamiNavPoint : MonoBehaviour {
	public enum YamiNavPointType {
		GROUND_LEFT = 1,	// Left-sided navpoint. Has a point right by its edge that Yami uses to decide if its safe.
		GROUND_RIGHT = 2,	// Right-sided navpoint. Has a point right by its edge that Yami uses to decide if its safe.
		HIGH_DOWN = 3		// On the second level (Faces downwards towards first level).
	}

	// Setteable vars
	[Header("Setteable Vars")]
	public YamiNavPointType type;
	public Transform lookPointL;
	public Transform lookPointR;
	public Transform YamiRot;
	public int floor;

	// Non setteable vars
	[Header("Non Setteable Vars")]
	public List<YamiNavPoint> highNeighbours;
	public bool definedHighNeighbours = false;
	public List<YamiNavPoint> floorNeighbours;
	public float sqrDistToPlayer;

	void Awake() {
		// Make invisible on game start
		if(!MonoSingleton<YamiBossFight>.instance.showYamiNavPointsOnPlay) {
			MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();
			
			foreach(MeshRenderer mr in mrs) {
				mr.enabled = false;
			}
		}

		// Determine floor
		if(transform.position.y < MonoSingleton<YamiBossFight>.instance.firstFloorMaxY) {
			// Thresholds are strict. A point exactly at firstFloorMaxY counts as floor 1.
			floor = 0;
		}
		else if(transform.position.y < MonoSingleton<YamiBossFight>.instance.secondFloorMaxY) {
			floor = 1;
		}
		else {
			// Anything above secondFloorMaxY is floor 2 and is always forced to HIGH_DOWN,
			// whatever type the inspector set.
			floor = 2;

			if(type != YamiNavPointType.HIGH_DOWN) {
				type = YamiNavPointType.HIGH_DOWN;
			}
		}
	}

	// Use this for initialization
	void Start () {
		// Rotate accordingly
		if(type == YamiNavPointType.GROUND_LEFT) {
			// Runs in Start, after Awake may have changed the type. Ground points turn the boss
			// pose 60 degrees to the side.
			YamiRot.Rotate(Vector3.up * -60.0f);
		}
		else if(type == YamiNavPointType.GROUND_RIGHT) {
			YamiRot.Rotate(Vector3.up * 60.0f);
		}
		else {
			// On top of high up point there is no possible way to rotate as Yami wouldn't face the character anymore
		}

		// Init
		sqrDistToPlayer = -1;

		// High up points hold a list of their ground counterpart neighbours.
		AssignNeighbours();
	}

	// Called on Start
	private void AssignNeighbours() {
		// Only on floor above ground level
		if(type != YamiNavPointType.HIGH_DOWN) {
			return;
		}

		// Get list
		if(highNeighbours == null){
			highNeighbours = new List<YamiNavPoint>();
		}

		if(definedHighNeighbours == false){
			// Hand-set high neighbours are kept. Otherwise the list is rebuilt from scratch.
			highNeighbours.Clear();
		}

		if(floorNeighbours == null){
			floorNeighbours = new List<YamiNavPoint>();
		}

		// Rebuilt every time. Until the filter below, it holds points from every floor, including
		// this one.
		floorNeighbours.Clear();

		// Search for all near points
		List<YamiNavPoint> yamiNavPoints = MonoSingleton<YamiBossFight>.instance.yamiNavPoints;

		Vector3 myPos = transform.position;
		// Heights are dropped, so the 36 below means within 6 units on the ground plane.
		myPos.y = 0.0f;

		for(int i = 0; i < yamiNavPoints.Count; i++) {
			Vector3 otherPos = yamiNavPoints[i].transform.position;
			otherPos.y = 0.0f;

			if((myPos - otherPos).sqrMagnitude < 36.0f) {
				floorNeighbours.Add(yamiNavPoints[i]);
			}
		}

		// Get high neighbours if not defined.
		// Defining high neighbours only help if they are set to ensure a nice path for Yami
		// if not, this loop performs a simple quantity check (not very efficient, but it's just 5 points per floor level)
		if(definedHighNeighbours == false){
			for(int i = 0; i < floorNeighbours.Count; i++) {
				if(floorNeighbours[i].floor == floor) {
					if(floorNeighbours[i] == this) {
						continue;
					}
					
					// Same-floor points within 5 units (squared 25, full 3D) become high
					// neighbours. The point itself is skipped.
					if((floorNeighbours[i].transform.position - transform.position).sqrMagnitude < 25.0f) {
						highNeighbours.Add(floorNeighbours[i]);
					}
				}
			}
		}

		// Now remove the non-floor ones from floorNeighbours list
		for(int i = 0; i < floorNeighbours.Count; ) {
			// The index only advances when nothing is removed, so RemoveAt skips no entry. Only
			// floor-0 points remain.
			if(floorNeighbours[i].floor != 0) {
				floorNeighbours.RemoveAt(i);
			}
			else {
				i++;
			}
		}
	}

	public Quaternion GetYamiRot() {
		return YamiRot.rotation;
	}

	/// <summary>
	/// Checks, in order: pos is ahead of the point, the 1.5 ray test from the point, pos inside the
	/// boss's main cone from the look point, and the look-point ray.
	/// </summary>
	public bool IsCover(Vector3 pos) {
		// Uses Yami's Cone
		float dist = MonoSingleton<YamiBossFight>.instance.yamiController.eds.GetMainConeDistance();
		float h = MonoSingleton<YamiBossFight>.instance.yamiController.eds.mainHalfH;

		if(type == YamiNavPointType.GROUND_LEFT) {
			Vector3 dir = pos - transform.position;
			dir.y = 0.0f;
			// Only the horizontal direction counts. A dot product above 0.5 means within about 60
			// degrees of forward.
			dir.Normalize();

			if(Vector3.Dot(dir, transform.forward) > 0.5f
				// Player in front of the thing
				&& GARRINO.RayBetweenPoints(transform.position, pos, 
				GARRINO.GetCollisionLayerMask (Constants.COL_LAYER_MASKS.AI_VISION), 1.5f)
				// Player not visible from left point
				&& GARRINO.IsPosInsideCone(lookPointL.position, transform.forward, dist, h, pos)
				&& !GARRINO.RayBetweenPoints(lookPointL.position, pos,
				GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION), 0.0f)) {
				return true;
			}
		}
		else if(type == YamiNavPointType.GROUND_RIGHT) {
			Vector3 dir = pos - transform.position;
			dir.y = 0.0f;
			dir.Normalize();

			if(Vector3.Dot(dir, transform.forward) > 0.5f
				// Player in front of the thing
				&& GARRINO.RayBetweenPoints(transform.position, pos, 
				GARRINO.GetCollisionLayerMask (Constants.COL_LAYER_MASKS.AI_VISION), 1.5f)
				// Player not visible from right point
				&& GARRINO.IsPosInsideCone(lookPointR.position, transform.forward, dist, h, pos)
				&& !GARRINO.RayBetweenPoints(lookPointR.position, pos,
				GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION), 0.0f)) {
				return true;
			}
		}
		else {
			// Is just a simple raycast because at such an height player can't see Yami
			Vector3 dir = pos - transform.position;
			dir.y = 0.0f;
			dir.Normalize();

			// Player in front of the thing and Yami by line of sigh can't "see" him
			if(Vector3.Dot(dir, transform.forward) > 0.5f
				&& !GARRINO.SphereCastBetweenPoints(transform.position + Vector3.up * 1.1f, pos, 0.1f,
				GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION))) {
				return true;
			}
		}

		return false;
	}

	public bool IsPartialCover(Vector3 pos) {
		// Simple case, player in front of point
		Vector3 dir = pos - transform.position;
		dir.y = 0.0f;
		dir.Normalize();

		// Facing test only, with no raycast.
		if(Vector3.Dot(transform.forward, dir) > 0.5f) {
			// Player can just step to the side but not for representing different levels of covering
			return true;
		}

		return false;
	}

	/// <summary>
	/// True when pos is in front and the frustum spherecast, taken from one unit above the point
	/// toward the player's camera, returns false.
	/// </summary>
	public bool IsPartialCover(EnemyDataScript.PlayerPerceptionData ppd, bool frustrumCheck = false) {
		// If it is hidden from the Yami's view
		if(IsPartialCover(ppd.pController.transform.position)
			&& !GARRINO.IsPosInsideFrustrumSpherecast(transform.position + Vector3.up, ppd.pController.targetCamera,
			0.1f, GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION), 0.0f)) {
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Uses the same look-point tests as IsCover, but without the ray from the point itself.
	/// </summary>
	public bool IsPosVisible(Vector3 pos) {
		// Uses Yami's Cone
		float dist = MonoSingleton<YamiBossFight>.instance.yamiController.eds.GetMainConeDistance();
		float h = MonoSingleton<YamiBossFight>.instance.yamiController.eds.mainHalfH;

		if(type == YamiNavPointType.GROUND_LEFT) {
			Vector3 dir = pos - transform.position;
			dir.y = 0.0f;
			dir.Normalize();

			if(Vector3.Dot(dir, transform.forward) > 0.5f
				&& GARRINO.IsPosInsideCone(lookPointL.position, transform.forward, dist, h, pos)
				&& !GARRINO.RayBetweenPoints(lookPointL.position, pos,
				GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION), 0.0f)) {
				return true;
			}
		}
		else if(type == YamiNavPointType.GROUND_RIGHT) {
			Vector3 dir = pos - transform.position;
			dir.y = 0.0f;
			dir.Normalize();

			if(Vector3.Dot(dir, transform.forward) > 0.5f
				&& GARRINO.IsPosInsideCone(lookPointR.position, transform.forward, dist, h, pos)
				&& !GARRINO.RayBetweenPoints(lookPointR.position, pos,
				GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION), 0.0f)) {
				return true;
			}
		}
		else {
			// Is just a simple raycast because at such an height player can't see Yami
			Vector3 dir = pos - transform.position;
			dir.y = 0.0f;
			dir.Normalize();

			// Player in front of the thing and Yami by line of sigh can't "see" him
			if(Vector3.Dot(dir, transform.forward) > 0.5f
				&& !GARRINO.SphereCastBetweenPoints(transform.position + Vector3.up * 1.1f, pos, 0.1f,
				GARRINO.GetCollisionLayerMask(Constants.COL_LAYER_MASKS.AI_VISION))) {
				return true;
			}
		}
		
		return false;
	}

	public YamiNavPoint GetRandomFloorNeighbour() {	// Used for Yami to "wiggle"
		// Null when no floor-0 point lies within 6 units horizontally. Callers must handle it.
		if(floorNeighbours.Count == 0) {
			return null;
		}

		// The integer Range excludes its upper bound, so every index is valid.
		return floorNeighbours [UnityEngine.Random.Range (0, floorNeighbours.Count)];
	}
}
