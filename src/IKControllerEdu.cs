/*
 * Self-initializing head look-at IK: Start caches the Animator and the GameManager singleton,
 * finds the eye bone headT and records head rotation presets from its rest pose.
 * SetHeadIKCurrentTarget reads headTarget as a direction in the bone's local space, or aims at
 * currentTargetObject when one is set, and eases a clamped yaw and pitch toward it. StartLookAt
 * and StopLookAt set headIKActive and the fade rate; OnAnimatorIK turns these into blending flags
 * and ramps lookAtWeight, and it keeps ramping even while a cinematic without dialog blocks target
 * updates.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animator))]
public class IKControllerEdu : MonoBehaviour {

	public enum WarriorAnimatorLayers
	{
		Base = 0,
		Illuminate = 1,
		Length = 2
	}

	public class IkGoalState
	{
		public bool blendingInIKGoal;
		public bool blendingOutIKGoal;
		public float weight;
	}

	private const int LookAtGoal = 4;

	public IkGoalState[] ikGoalStates;

	public float lookAtWeight = 0f;
	protected Animator animator;

	public bool ikActive = false;
	public bool headIKActive = false;
	public Vector3 headTarget = Vector3.zero;
	public Transform headT;

	[HideInInspector]public Vector3 headIKCurrentTarget;
	public Transform currentTargetObject;

	private float yaw;
	private float pitch;
	public float maxPitch = 60f;
	public float maxYaw = 60f;
	/// <summary>
	/// Per-second lerp factor for yaw and pitch; at 4 and 60 fps each pass closes about 7% of the
	/// remaining gap.
	/// </summary>
	public float responsiveness = 4f;

	public bool lookOutOfCone = false;
	public bool directionMode = false;

	private float incEffect;
	public bool restart = true;
	/// <summary>
	/// Filled in Start: walk, crouch and walking crouch tilt the rest local rotation by -30, -40
	/// and -50 degrees about local X, while run and cinematic are fixed rotations.
	/// </summary>
	public Quaternion idleHeadRotation;
	public Quaternion walkHeadRotation;
	public Quaternion crouchHeadRotation; 
	public Quaternion walkCrouchHeadRotation;
	public Quaternion runHeadRotation;
	public Quaternion brakeHeadRotation;
	public Quaternion cinematicHeadRotation;

	public float normalizedTime;
	private GameManager gm;

	void Start()
	{
		animator = GetComponent<Animator>();
		gm = MonoSingleton<GameManager>.instance;
		if (animator.layerCount == 2) // hack
		{
			animator.SetLayerWeight((int)WarriorAnimatorLayers.Illuminate, 1.0f);
		}

		ikGoalStates = new IkGoalState[LookAtGoal + 1];

		for (int id = 0; id < ikGoalStates.Length; id++)
		{
			ikGoalStates[id] = new IkGoalState();
		}

		if (this.transform.CompareTag ("Enemy")) {
			headT = GetComponent<EnemyDataScript> ().enemyController.boneEyes;
		} else {
			transform.FindChildRecursive ("Eyes", ref headT);
		}

		// Needs headT, so it must follow the lookup above.
		ResetIKHeadDirection ();

		idleHeadRotation = headT.localRotation;
		walkHeadRotation = idleHeadRotation * Quaternion.Euler(-30, 0, 0);
		runHeadRotation = Quaternion.Euler (-41.452f, -57.334f, 139.007f);
		brakeHeadRotation = idleHeadRotation;
		crouchHeadRotation = idleHeadRotation * Quaternion.Euler(-40, 0, 0);
		walkCrouchHeadRotation = idleHeadRotation * Quaternion.Euler(-50, 0, 0);
		cinematicHeadRotation = Quaternion.Euler (287.5772f, 293.3592f, 155.7826f);
		lookAtWeight = 0;


	}

	public void ResetIKHeadDirection ()
	{
		headIKCurrentTarget = headT.position + headT.forward;
	}

	public void SetIKHeadTarget(Vector3 newHeadTarget, float newResponsiveness = 4) {
		headTarget = newHeadTarget;
		responsiveness = newResponsiveness;
		directionMode = false;
	}

	public void SetIKHeadDirection(Vector3 newHeadDirection, float newResponsiveness = 4) {
		headTarget = newHeadDirection;
		responsiveness = newResponsiveness;
		directionMode = true;
	}

	public void StartLookAt(float time = 1)
	{
		headIKActive = true;
		// A zero or negative time gives an infinite rate: the next ramp step overshoots and
		// clamps, so the weight jumps straight to its bound.
		if (time <= 0)
			incEffect = Mathf.Infinity;
		else
			incEffect = 1 / time;
	}
	public void StopLookAt(float time = 1)
	{
		headIKActive = false;
		if (time <= 0)
			incEffect = Mathf.Infinity;
		else
			incEffect = 1 / time;
	}

	void OnAnimatorIK()
	{
		if (animator)
		{
			if (ikActive)
			{
				// Target and flags update only outside cinematics or during dialog; the ramp below
				// still runs on the last flags.
				if (gm.gameCinematic==false || gm.gameDialog == true)
				{
					animator.SetLookAtWeight (lookAtWeight);
					SetHeadIKCurrentTarget ();

					if (headIKActive) {
						animator.SetLookAtPosition (headIKCurrentTarget);

						// Flags flip once per change of headIKActive, so the ramp keeps the rate
						// from the latest StartLookAt or StopLookAt.
						if (!ikGoalStates [LookAtGoal].blendingInIKGoal) {
							ikGoalStates [LookAtGoal].blendingInIKGoal = true;
							ikGoalStates [LookAtGoal].blendingOutIKGoal = false;
						}
					} else {
						if (!ikGoalStates [LookAtGoal].blendingOutIKGoal) {
							ikGoalStates [LookAtGoal].blendingOutIKGoal = true;
							ikGoalStates [LookAtGoal].blendingInIKGoal = false;
						}
					}	
				}
			}

			//Control de la entrada y salida de transición del lookat
			if (ikGoalStates [LookAtGoal].blendingInIKGoal) {
				// Example: after StartLookAt(0.5) the rate is 2 per second, so the weight goes
				// from 0 to 1 in about half a second; the overshoot clamps to 1 and the flag
				// clears.
				lookAtWeight += incEffect*Time.deltaTime;
				animator.SetLookAtWeight (lookAtWeight);

				if (lookAtWeight > 1) {
					lookAtWeight = 1;
					animator.SetLookAtWeight (1);

					ikGoalStates [LookAtGoal].blendingInIKGoal = false;
				}
			} else {
				if (ikGoalStates [LookAtGoal].blendingOutIKGoal ) {
					lookAtWeight -= incEffect*Time.deltaTime;
					animator.SetLookAtWeight (lookAtWeight);
					if (lookAtWeight < 0) {
						lookAtWeight = 0;
						animator.SetLookAtWeight (0);

						ikGoalStates [LookAtGoal].blendingOutIKGoal = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Measures the target's signed yaw about the bone's up and its pitch out of the horizontal
	/// plane, clamps yaw to ±maxYaw and pitch to -maxPitch..0.4 × maxPitch (with 60, -60 to 24),
	/// eases both by responsiveness, and places the target 3 units along the rebuilt direction.
	/// </summary>
	private void SetHeadIKCurrentTarget ()
	{
		Vector3 yawProjToFWD = headT.TransformDirection(headTarget);

		if (currentTargetObject) {
			yawProjToFWD = currentTargetObject.position - headT.position;
		}
		float targetYaw = GARRINO.AngleAroundAxis(headT.forward, yawProjToFWD, headT.up);
		Vector3 yawVector = Vector3.Cross(headT.up, yawProjToFWD);

		Vector3 pitchProyection = yawProjToFWD - Vector3.Project(yawProjToFWD, headT.up);
		float targetPitch = GARRINO.AngleAroundAxis(pitchProyection, yawProjToFWD, yawVector);
		targetYaw = Mathf.Clamp(targetYaw, -maxYaw, maxYaw);
		targetPitch = Mathf.Clamp(targetPitch, -maxPitch, maxPitch * 0.4f);

		yaw = Mathf.Lerp(yaw, targetYaw,Time.deltaTime*responsiveness);
		pitch = Mathf.Lerp(pitch, targetPitch,Time.deltaTime*responsiveness);

		// The rebuilt aim pitches about headT.right, not about yawVector.
		yawProjToFWD = Quaternion.AngleAxis(yaw, headT.up) * Quaternion.AngleAxis (pitch, headT.right) * headT.forward;

		Vector3 headUp = headT.up;
		// OrthoNormalize normalizes the aim, so the target lies exactly 3 units from the eye; the
		// adjusted headUp is not used.
		Vector3.OrthoNormalize(ref yawProjToFWD, ref headUp);

		headIKCurrentTarget = headT.position + yawProjToFWD * 3;

		//debug
		if (GARRINO.IsDebug() && gm.data.@global.ARAGAMI_DEBUG.IK_RAYS)
		{
			Debug.DrawRay (headT.position, yawProjToFWD,Color.green);
			Debug.DrawRay (headT.position, yawVector,Color.yellow);
			Debug.DrawRay (headT.position, headT.forward,Color.blue);
			Debug.DrawRay (headT.position, headT.up,Color.green);
		}
	}
	/// <summary>
	/// Moves the point along the unit plane normal by its signed distance; a point at (0,3,0) with
	/// the plane y = 0 gives (0,0,0).
	/// </summary>
	void ProjectPointToPlane(Vector3 point, Plane plane, ref Vector3 projection) {
		float distance = plane.GetDistanceToPoint(point);
		projection = point - plane.normal * distance;
	}

	/// <summary>
	/// Coroutine: raises one limb goal's weight by 1 / delay per second until it reaches 1, or
	/// until FadeOutIKGoal for that goal clears blendingInIKGoal.
	/// </summary>
	public IEnumerator FadeInIKGoal(AvatarIKGoal ikGoal, float delay = 0.3f)
	{
		ikGoalStates[(int)ikGoal].blendingInIKGoal = true;
		ikGoalStates[(int)ikGoal].blendingOutIKGoal = false;
		float incEffect = 1 / delay;

		while (ikGoalStates[(int)ikGoal].weight < 1 && ikGoalStates[(int)ikGoal].blendingInIKGoal)
		{
			ikGoalStates[(int)ikGoal].weight += incEffect * Time.deltaTime;
			animator.SetIKPositionWeight(ikGoal, ikGoalStates[(int)ikGoal].weight);

			if (ikGoalStates[(int)ikGoal].weight > 1)
			{
				animator.SetIKPositionWeight(ikGoal, 1);
				ikGoalStates[(int)ikGoal].weight = 1;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Lowers the weight to 0 at 1 / delay per second, stopping early if FadeInIKGoal for that goal
	/// takes over.
	/// </summary>
	public IEnumerator FadeOutIKGoal(AvatarIKGoal ikGoal, float delay = 0.1f)
	{
		ikGoalStates[(int)ikGoal].blendingOutIKGoal = true;
		ikGoalStates[(int)ikGoal].blendingInIKGoal = false;
		float incEffect = 1 / delay;


		while (ikGoalStates[(int)ikGoal].weight > 0 && ikGoalStates[(int)ikGoal].blendingOutIKGoal)
		{
			ikGoalStates[(int)ikGoal].weight -= incEffect * Time.deltaTime;
			animator.SetIKPositionWeight(ikGoal, ikGoalStates[(int)ikGoal].weight);
			if (ikGoalStates[(int)ikGoal].weight < 0)
			{
				animator.SetIKPositionWeight(ikGoal, 0);
				ikGoalStates[(int)ikGoal].weight = 0;
			}
			yield return null;
		}
	}
		

}
