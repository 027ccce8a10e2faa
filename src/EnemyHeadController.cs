/*
 * Runs a small head-look state machine on top of an IKController. Callers ask the head to look at
 * a target with a priority and duration, or at a point of interest; UpdateManually counts the
 * matching timer down and returns to IDLE, where head IK is switched off. StartManually must run
 * first because it caches the IKController and EnemyDataScript. The other methods use these
 * without null checks, except SetIKHeadTarget and SetHeadIkActive. Most state-changing methods
 * return at once when GameManager.MultiAndNonMaster() is true. A look target blocks points of
 * interest until it expires, and a target of higher priority replaces a lower one.
 */
using UnityEngine;

public class EnemyHeadController : MonoBehaviour
{
    public enum HEAD_STATES
    {
        LOOK_TARGET,
        LOOK_POI,
        LOOK_SIDES,
        IDLE,
        DISABLED
    }

    /// <summary>
    /// Compared as integers in SetLookTarget, so the declaration order is the priority order.
    /// </summary>
    public enum LOOK_TARGET_PRIORITY
    {
        NONE,
        CURIOSITY,
        SUSPECT,
        PLAYER_SEEN,
        MAX,
    }
    private IKController IKC;
    private EnemyDataScript eds;

    public Transform headIKFeedback;
    public Transform headIKDummy;

    public bool debugMode = false;

    public HEAD_STATES headState;

    private LOOK_TARGET_PRIORITY lastPriority;

    public float rotVel;

    public float lookTargetTimer;
    private float POITimer;
    private float lookSidesTimer;

    /// <summary>
    /// Clears the IK controller, then re-enters IDLE with head IK switched on.
    /// </summary>
    public void Reset()
    {
        if( MonoSingleton<GameManager>.instance.MultiAndNonMaster() )
        {
            return;
        }

        IKC.Reset();
        Activate();
    }

    public Vector3 GetIKHeadTarget()
    {
        return IKC.headTarget;
    }

    public void SetIKHeadTarget(Vector3 looktarget)
    {
        if(!IKC)
        {
            return;
        }
        IKC.headTarget = looktarget;
    }

    public void SetLookTarget(Vector3 looktarget, bool vOffset = false, float time = 1.0f, bool outOfCone = false, LOOK_TARGET_PRIORITY priority = LOOK_TARGET_PRIORITY.NONE, bool force = false, bool forceSamePriority = false)
    {
        if( MonoSingleton<GameManager>.instance.MultiAndNonMaster() )
        {
            return;
        }

        // Vector3.zero is ignored, so a target exactly at the world origin can never be set.
        if(looktarget == Vector3.zero)
        {
            return;
        }

        if (!debugMode && headState != HEAD_STATES.DISABLED)
        {
            // A request is accepted when it outranks the current one, the previous look has timed
            // out, force is set, or it matches the current priority with forceSamePriority; e.g.
            // during a PLAYER_SEEN look a SUSPECT request is dropped until the timer runs out and
            // SetIdle resets lastPriority to NONE.
            if ((int)priority > (int)lastPriority
                || lookTargetTimer < 0.0f
                || force
                || (priority == lastPriority && forceSamePriority)
                )
            {
                IKC.headIKActive = true;
                headState = HEAD_STATES.LOOK_TARGET;
                lookTargetTimer = time;
                IKC.lookOutOfCone = outOfCone;
                lastPriority = priority;
                if (vOffset)
                {
                    // The 1.4-unit lift is added only to the IK target; the feedback marker below
                    // gets the raw point.
                    IKC.headTarget = looktarget + Vector3.up * 1.4f;
                }
                else
                {
                    IKC.headTarget = looktarget;
                }

                if (headIKFeedback)
                {
                    headIKFeedback.position = looktarget;
                }
            }
        }
    }

    public void SetPOI(Vector3 POI, bool vOffset = false, float time = 1.0f, bool outOfCone = false, bool overridePoint = false)
    {
        if( MonoSingleton<GameManager>.instance.MultiAndNonMaster() )
        {
            return;
        }

        // Unlike SetLookTarget, this leaves lastPriority unchanged and cannot interrupt a
        // LOOK_TARGET.
        if (!debugMode && headState != HEAD_STATES.DISABLED && headState != HEAD_STATES.LOOK_TARGET)
        {
            // A running POI (timer above 0) blocks new ones unless overridePoint is set.
            if (overridePoint || POITimer <= 0.0f)
            {
                IKC.headIKActive = true;
                headState = HEAD_STATES.LOOK_POI;
                POITimer = time;
                IKC.lookOutOfCone = outOfCone;
                if(vOffset)
                {
                    IKC.headTarget = POI + Vector3.up * 1.4f;
                }
                else
                {
                    IKC.headTarget = POI;
                }

                if (headIKFeedback)
                {
                    headIKFeedback.position = POI;
                }
            }
        }
    }

    public void SetLookSides(float time = 3.0f)
    {
        if( MonoSingleton<GameManager>.instance.MultiAndNonMaster() )
        {
            return;
        }

        // Only switches head IK on while IDLE; the state and timers are left as they are.
        if(!debugMode && headState == HEAD_STATES.IDLE)
        {
            IKC.headIKActive = true;
        }
    }

    public void SetIdle()
    {
        if( MonoSingleton<GameManager>.instance.MultiAndNonMaster() )
        {
            return;
        }

        IKC.headIKActive = false;
        headState = HEAD_STATES.IDLE;
        // NONE and a negative timer make the next SetLookTarget succeed at any priority.
        lastPriority = LOOK_TARGET_PRIORITY.NONE;
        lookTargetTimer = -1.0f;
    }

    void Awake()
    {
    }

    public void StartManually()
    {
        headState = HEAD_STATES.IDLE;
        IKC = gameObject.GetComponent<IKController>();
        eds = gameObject.GetComponent<EnemyDataScript>();
        lastPriority = LOOK_TARGET_PRIORITY.NONE;
        IKC.StartManually();
    }

    public void Activate()
    {
        if( MonoSingleton<GameManager>.instance.MultiAndNonMaster() )
        {
            return;
        }

        IKC.headIKActive = true;
        headState = HEAD_STATES.IDLE;
    }

    public void Deactivate()
    {
        if( MonoSingleton<GameManager>.instance.MultiAndNonMaster() )
        {
            return;
        }

        IKC.headIKActive = false;
        headState = HEAD_STATES.DISABLED;
    }

    /// <summary>
    /// Timers advance by Time.deltaTime only inside this method, so each look lasts only as long as
    /// this method keeps being called.
    /// </summary>
    public void UpdateManually()
    {
        if( MonoSingleton<GameManager>.instance.MultiAndNonMaster() )
        {
            return;
        }

        if (headState != HEAD_STATES.DISABLED)
        {
            if (debugMode && headIKDummy)
            {
                // In debug mode the head follows headIKDummy, and the look timers do not advance.
                IKC.headTarget = headIKDummy.position;
            }
            else
            {

                switch (headState)
                {
                    case HEAD_STATES.LOOK_TARGET:
                        // The timer can end slightly below zero, and the following call then runs
                        // SetIdle, so a look lasts about its time plus one call.
                        if (lookTargetTimer > 0.0f)
                        {
                            lookTargetTimer -= Time.deltaTime;
                        }
                        else
                        {
                            SetIdle();
                        }
                        break;

                    case HEAD_STATES.LOOK_POI:
                        if (POITimer > 0.0f)
                        {
                            POITimer -= Time.deltaTime;
                        }
                        else
                        {
                            SetIdle();
                        }
                        break;

                    case HEAD_STATES.LOOK_SIDES:
                        if (lookSidesTimer > 0.0f)
                        {
                            lookSidesTimer -= Time.deltaTime;
                        }
                        else
                        {
                            SetIdle();
                        }
                        break;

                    case HEAD_STATES.IDLE:
                        // This is re-applied on every call, so head IK turned on by Activate while
                        // IDLE is switched off again by the next UpdateManually.
                        IKC.headIKActive = false;
                        break;
                }
            }
        }
    }

    public Vector3 getLookAt()
    {
        if (IKC.headIKActive)
        {
            // Returns the unit direction from the eye bone to the IK controller's current target,
            // not the requested headTarget; with head IK off it falls back to the body's forward.
            Vector3 lookAt = IKC.headIKCurrentTarget - eds.enemyController.boneEyes.position;
            lookAt.Normalize();
            return lookAt;
        }
        else
        {
            return transform.forward;
        }
    }

    public Vector3 GetLookTarget()
    {
        return IKC.headIKCurrentTarget;
    }

    public void SetHeadIkActive(bool active)
    {
        if (!IKC)
            return;

        IKC.headIKActive = active;
    }

    public bool IsHeadIKActive()
    {
        return IKC.headIKActive;
    }

    public bool IsTargetOutOfView()
    {
        return IKC.outOfView;
    }
}
