/*
 * Drives the Animator's head look-at IK and the position weights of the limb IK goals.
 * StartManually must run before any IK pass does work, since it sets the animator that
 * OnAnimatorIK checks, fills ikGoalStates and finds the eye bone headT. While head IK is on, each
 * pass aims the head through SetHeadIKCurrentTarget, and FadeInIKLookAt or FadeOutIKLookAt set the
 * flags that ramp lookAtWeight. Every fade clears the opposite blending flag, so a newer fade
 * stops an older one.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animator))]
public class IKController : MonoBehaviour
{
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

    /// <summary>
    /// Slot for the look-at state; the slots below it are indexed by AvatarIKGoal values 0 to 3, so
    /// the array holds five states.
    /// </summary>
    private const int LookAtGoal = 4;

    public IkGoalState[] ikGoalStates;

    public float lookAtWeight = 0f;
    private float desiredWeight = 0f;
    protected Animator animator;

    public bool ikActive = false;
    public float maxUp;
    public float maxDown;
    public float maxLeft;
    public float maxRight;
    public bool headIKActive = false;
    public Vector3 headTarget = Vector3.zero;
    private Transform headT;
    [HideInInspector]public Vector3 headIKCurrentTarget;
    private Vector3 desiredLookAt;
    public Transform currentTargetObject;
    public Transform desiredTargetObject;
    private Plane XZ;
    private Plane YZ;

    public float yaw;
    public float pitch;

    public bool lookOutOfCone = false;
    public bool outOfView;
    /// <summary>
    /// Weight change per second, set as 1 / delay by the look-at fades; a delay of 0.5 gives 2 per
    /// second, a full fade in half a second.
    /// </summary>
    private float incEffect;
    private float ikDelay;
    private bool fadeIn;
    private bool fadeOut;

    public void StartManually()
    {
        animator = GetComponent<Animator>();
        if (animator.layerCount == 2) // hack
        {
            animator.SetLayerWeight((int)WarriorAnimatorLayers.Illuminate, 1.0f);
        }

        ikGoalStates = new IkGoalState[LookAtGoal + 1];

        for (int id = 0; id < ikGoalStates.Length; id++)
        {
            ikGoalStates[id] = new IkGoalState();
        }

        // Enemies take the eye bone from their enemy data, while others search their children for
        // one named Eyes. The lines below dereference headT, so one must be found.
        if (transform.CompareTag ("Enemy")) {
            headT = GetComponent<EnemyDataScript> ().enemyController.boneEyes;
        } else {
            transform.FindChildRecursive ("Eyes", ref headT);
        }

        desiredLookAt = transform.forward;
        headIKCurrentTarget = headT.position + headT.forward;
        XZ = new Plane(headT.up, headT.position);
        YZ = new Plane(headT.right, headT.position);
    }

    void OnAnimatorIK()
    {
        // Reset every pass, so when IK is off and no fade is running the Animator receives weight
        // 0.
        desiredWeight = 0;
        if (animator)
        {
            if (ikActive)
            {
                desiredWeight = lookAtWeight;

                if (headIKActive)
                {
                    SetHeadIKCurrentTarget();
                    animator.SetLookAtPosition(headIKCurrentTarget);

                    desiredWeight = lookAtWeight;

                    // Starts the fade only once; after it finishes blendingInIKGoal stays set, so
                    // later passes don't restart it.
                    if (!ikGoalStates[LookAtGoal].blendingInIKGoal)
                        FadeInIKLookAt (1f);
                }
                else
                {
                    FadeOutIKLookAt();
                }
            }

            //Control de la entrada y salida de transición del lookat
            if (fadeIn)
            {
                if (lookAtWeight < 1 && ikGoalStates[LookAtGoal].blendingInIKGoal)
                {
                    // Example: with incEffect 1 at 60 fps each pass adds about 0.017, reaching
                    // full weight after roughly one second; the overshoot is clamped to 1 and
                    // fadeIn ends.
                    lookAtWeight += incEffect * Time.deltaTime;
                    desiredWeight = lookAtWeight;

                    if (lookAtWeight > 1)
                    {
                        lookAtWeight = 1;
                        desiredWeight = 1;
                        fadeIn = false;
                    }
                }
            }
            else
            {
                if (fadeOut)
                {
                    if (lookAtWeight > 0 && ikGoalStates[LookAtGoal].blendingOutIKGoal)
                    {
                        lookAtWeight -= incEffect * Time.deltaTime;
                        desiredWeight = lookAtWeight;

                        if (lookAtWeight < 0)
                        {
                            lookAtWeight = 0;
                            desiredWeight = 0;
                            fadeOut = false;
                        }
                    }
                }
            }
        }

        if (animator)
            animator.SetLookAtWeight(desiredWeight);
    }

    /// <summary>
    /// Splits the direction to headTarget into a yaw in the eye bone's horizontal plane and a pitch
    /// in a vertical plane through that projection, clamps both to the cone, then eases
    /// headIKCurrentTarget toward a point 5 units along the result. XZ and YZ are re-oriented from
    /// the bone on each call.
    /// </summary>
    private void SetHeadIKCurrentTarget ()
    {
        desiredLookAt = headTarget - headT.position;
        desiredLookAt.Normalize();

        outOfView = false;

        Vector3 proj = Vector3.zero;
        Vector3 projToFwd = Vector3.zero;
        XZ.SetNormalAndPosition(headT.up, headT.position);
        GARRINO.ProjectPointToPlane(headTarget, XZ, ref proj);
        projToFwd = proj - headT.position;
        yaw = Vector3.Angle(headT.forward, projToFwd);

        // A target to the right keeps a positive yaw capped at maxRight; one to the left is made
        // negative and capped at -maxLeft, so 70 degrees left with maxLeft 50 gives yaw -50 and
        // sets outOfView.
        if (Vector3.Dot(headT.right, projToFwd) > 0)
        {
            if (yaw > maxRight)
            {
                yaw = maxRight;
                outOfView = true;
            }
        }
        else
        {
            if (yaw > maxLeft)
            {
                yaw = -maxLeft;
                outOfView = true;
            }
            else {
                yaw = -yaw;
            }
        }

        Vector3 yawProjToFWD = Vector3.zero;
        // Pitch axis: perpendicular to world up and the horizontal target direction, so the pitch
        // plane is vertical.
        Vector3 yawVector = Vector3.Cross(Vector3.up, projToFwd);
        yawVector.Normalize();
        if (outOfView)
            pitch = 0f;
        else
        {
            YZ.SetNormalAndPosition(yawVector, headT.position);
            GARRINO.ProjectPointToPlane(headTarget, YZ, ref proj);
            yawProjToFWD = proj - headT.position;
            pitch = Vector3.Angle(projToFwd, yawProjToFWD);
            // Targets above the eye bone give a negative pitch capped at -maxUp; targets below
            // keep a positive pitch capped at maxDown.
            if (Vector3.Dot(headT.up, desiredLookAt) > 0)
            {
                if (pitch > maxUp)
                {
                    pitch = -maxUp;
                    outOfView = true;
                }
                else {
                    pitch = -pitch;
                }
            }
            else
            {
                if (pitch > maxDown)
                {
                    pitch = maxDown;
                    outOfView = true;
                }
            }
        }
        if (outOfView && !lookOutOfCone) // if lookAt target is out of the look cone, just look forward
        {
            // A lerp factor of deltaTime * 5 covers about 8% of the remaining gap per pass at 60
            // fps, so the head settles forward over several frames instead of snapping.
            headIKCurrentTarget = Vector3.Lerp(headIKCurrentTarget, headT.position + transform.forward * 5, Time.deltaTime * 5);
            if (desiredTargetObject)
                desiredTargetObject.position = headT.position + transform.forward * 5;
        }
        else
        {
			desiredLookAt = Quaternion.AngleAxis(yaw, headT.up) * headT.forward;
            desiredLookAt = Quaternion.AngleAxis (pitch, yawVector) * desiredLookAt;

			desiredLookAt.Normalize();
            Vector3 diff = (headIKCurrentTarget - headT.position).normalized;
            // If the new aim points away from the current target direction, the target first eases
            // toward straight ahead instead of lerping across behind the head.
            if (Vector3.Dot(desiredLookAt, diff) < 0)
            {
                headIKCurrentTarget = Vector3.Lerp(headIKCurrentTarget, headT.position + headT.forward * 5, Time.deltaTime * 10);
                if (desiredTargetObject)
                    desiredTargetObject.position = headT.position + headT.forward * 5;
            }
            else {
                headIKCurrentTarget = Vector3.Lerp(headIKCurrentTarget, headT.position + desiredLookAt * 5, Time.deltaTime * 10);
                if (desiredTargetObject)
                    desiredTargetObject.position = headT.position + desiredLookAt * 5;
            }
            
		}
        if (currentTargetObject)
            currentTargetObject.position = headIKCurrentTarget;
    }

    /// <summary>
    /// Clears the opposite flags, so a running fade-out stops where it is and the ramp continues up
    /// from the current weight. A delay of 0 gives an infinite rate, so the weight jumps to 1 on
    /// the next step.
    /// </summary>
    public void FadeInIKLookAt(float delay = 1f) {
        ikGoalStates[LookAtGoal].blendingInIKGoal = true;
        ikGoalStates[LookAtGoal].blendingOutIKGoal = false;
        incEffect = 1 / delay;
        ikDelay = delay;
        fadeIn = true;
        fadeOut = false;
    }

    public void FadeOutIKLookAt(float delay = 0.5f)
    {
        ikGoalStates[LookAtGoal].blendingOutIKGoal = true;
        ikGoalStates[LookAtGoal].blendingInIKGoal = false;
        incEffect = 1 / delay;
        ikDelay = delay;
        fadeOut = true;
        fadeIn = false;
    }

    /// <summary>
    /// Coroutine for StartCoroutine: raises one limb goal's weight by 1 / delay per second,
    /// stopping at 1 or once FadeOutIKGoal for that goal clears blendingInIKGoal. The local
    /// incEffect leaves the look-at rate untouched.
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

    /// <summary>
    /// Zeroes only the weight; the fade flags keep their values, so a running fade continues from
    /// 0.
    /// </summary>
    public void Reset() {
        lookAtWeight = 0;
    }
		

}
