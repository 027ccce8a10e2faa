/*
 * Turns Unity's trigger callbacks into at most one enter, stay or exit call per frame for
 * subclasses. OnTriggerEnter, OnTriggerStay and OnTriggerExit only record playerInsideFlag and
 * lastCollider. Update compares that flag with its value on the previous frame and calls
 * DoTriggerEnter, DoTriggerExit or DoTriggerStay, which subclasses override. In multiplayer,
 * colliders are filtered through IsMyTarget, and in ALL mode the flag is raised only once enough
 * distinct objects are inside. hasTriggered halts both the recording and the dispatch, and
 * ForceTriggerReset clears all of this state so that a trigger registered with LevelState can fire
 * again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SafeTrigger : MonoBehaviour, IReseteable
{
    [Header("Safe Trigger")]
    public bool isEnabled = true;
    public enum TRIGGER_TARGET
    {
        MINE,
        ANY,
        ALL,
    }

    /// <summary>
    /// The collider behind the latest flag change; in ALL mode it is the one whose arrival
    /// completed the count.
    /// </summary>
    public Collider lastCollider = null;
    protected bool playerInsideFlag;
    /// <summary>
    /// Distinct game objects currently inside, used only in multiplayer ALL mode; Start replaces it
    /// with an empty list when typeTrigger is ALL at that point.
    /// </summary>
    public List<GameObject> collidersInside;

    public int reseteableID;

    /// <summary>
    /// The flag as Update saw it on the previous frame; the edge between this value and
    /// playerInsideFlag picks which Do method runs.
    /// </summary>
    protected bool playerInsidePrevious;

    public TRIGGER_TARGET typeTrigger;

    public bool hasTriggered;

    /// <summary>
    /// TriggerReset acts, and ReseteableTriggered registers the trigger with LevelState, only when
    /// this is true.
    /// </summary>
    public bool resetteable;

    public virtual void Awake()
    {
    
    }

    public void SetReseteableID(int id)
    {
        reseteableID = id;
    }

    public int GetReseteableID()
    {
        return reseteableID;
    }

    public virtual void Start()
    {
        if (typeTrigger == TRIGGER_TARGET.ALL)
        {
            collidersInside = new List<GameObject>();
        }
    }

    public virtual void TriggerReset()
    {
        if (resetteable)
        {
            ForceTriggerReset();
        }
    }

    /// <summary>
    /// Stopping coroutines and pending Invoke calls first keeps delayed actions started before the
    /// reset from firing after it. This runs whether or not resetteable is set.
    /// </summary>
    public virtual void ForceTriggerReset()
    {
        StopAllCoroutines();
        CancelInvoke();
        hasTriggered = false;
        isEnabled = true;
        playerInsideFlag = false;
        playerInsidePrevious = false;
        lastCollider = null;
        if (collidersInside != null)
        {
            collidersInside.Clear();
        }

        GARRINO_Cinematic2 cinematic = GetComponent<GARRINO_Cinematic2>();

        if (cinematic)
        {
            cinematic.Reset();
        }
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public void DestroyThis()
    {
        Destroy(this);
    }

    public virtual void ReseteableTriggered()
    {
        if (resetteable)
        {
            MonoSingleton<LevelState>.instance.AddReseteable(this);
        }
    }

    public virtual void TriggerStart()
    {
        hasTriggered = true;
        ReseteableTriggered();
    }

    /// <summary>
    /// Returns false when the trigger is switched off or the object or component is inactive, and
    /// true otherwise, including after it has fired; overriding subclasses use this to gate their
    /// own logic. Example: the flag going false to true gives DoTriggerEnter, staying true on the
    /// next frame gives DoTriggerStay, and going true to false gives DoTriggerExit.
    /// </summary>
    public virtual bool Update()
    {
        if (!isEnabled)
        {
            return false;
        }
        if (!gameObject.activeInHierarchy || !enabled)
        {
            SafeDisable();
            return false;
        }
        // Once the trigger has fired, no Do method runs and the previous-frame flag is no longer
        // updated.
        if (hasTriggered)
        {
            return true;
        }
        if (!playerInsidePrevious && playerInsideFlag)
        {
            DoTriggerEnter(lastCollider);
        }
        else if (playerInsidePrevious && !playerInsideFlag)
        {
            DoTriggerExit(lastCollider);
        }
        else if (playerInsideFlag)
        {
            DoTriggerStay(lastCollider);
        }
        playerInsidePrevious = playerInsideFlag;

        return true;
    }

    void OnTriggerEnter(Collider c)
    {
        if (!enabled)
        {
            return;
        }
        if (hasTriggered)
        {
            return;
        }
        if (!isEnabled)
            return;
        if (MonoSingleton<GameManager>.instance.GetIsMultiplayer())
        {
            if (!IsMyTarget(c))
            {
                return;
            }
            // In ALL mode the object only joins the list; AddColliderInside raises the flag when
            // the count is reached.
            if (typeTrigger == TRIGGER_TARGET.ALL)
            {
                AddColliderInside(c);
                return;
            }
        }
        lastCollider = c;
        playerInsideFlag = true;
    }

    void OnTriggerStay(Collider c)
    {
        if (!enabled)
        {
            return;
        }
        if (hasTriggered)
        {
            return;
        }
        if (!isEnabled)
            return;
        if (MonoSingleton<GameManager>.instance.GetIsMultiplayer())
        {
            if (!IsMyTarget(c))
            {
                return;
            }
            // Stay runs the same filtering as enter, so an object that is already inside when the
            // trigger is reset still raises the flag.
            if (typeTrigger == TRIGGER_TARGET.ALL)
            {
                AddColliderInside(c);
                return;
            }
        }
        lastCollider = c;
        playerInsideFlag = true;
    }

    void OnTriggerExit(Collider c)
    {
        if (!enabled)
        {
            return;
        }
        if (hasTriggered)
        {
            return;
        }
        if (!isEnabled)
            return;
        if (MonoSingleton<GameManager>.instance.GetIsMultiplayer())
        {
            if (!IsMyTarget(c))
            {
                return;
            }
            // In ALL mode the object leaves the list. Unlike the enter path, the code then falls
            // through, so any exit also lowers the flag.
            if (typeTrigger == TRIGGER_TARGET.ALL)
            {
                RemoveColliderInside(c);
            }
        }
        lastCollider = c;
        playerInsideFlag = false;
    }

    protected virtual void DoTriggerEnter(Collider c)
    {
    }

    protected virtual void DoTriggerExit(Collider c)
    {
    }

    protected virtual void DoTriggerStay(Collider c)
    {
    }

    /// <summary>
    /// Duplicates are ignored by game object, and the count is compared with GetNumPlayersAlive
    /// only when a new object is added. Example: with 2 players alive, the first arrival makes the
    /// count 1 and nothing happens; the second makes it 2 and raises the flag.
    /// </summary>
    public void AddColliderInside(Collider c)
    {
        if (!MonoSingleton<GameManager>.instance.GetIsMultiplayer())
            return;
        if (!collidersInside.Contains(c.gameObject))
        {
            collidersInside.Add(c.gameObject);
            if (collidersInside.Count >= MonoSingleton<GameManager>.instance.GetNumPlayersAlive())
            {
                lastCollider = c;
                playerInsideFlag = true;
            }
        }
    }

    public void RemoveColliderInside(Collider c)
    {
        if (!MonoSingleton<GameManager>.instance.GetIsMultiplayer())
            return;
        if (collidersInside.Contains(c.gameObject))
        {
            collidersInside.Remove(c.gameObject);
        }
    }

    /// <summary>
    /// Called from Update when the object or component is inactive. If the trigger has already
    /// fired and has a collider, it calls DoTriggerExit for that collider and clears hasTriggered.
    /// </summary>
    public void SafeDisable()
    {
        if (hasTriggered)
        {
            if (lastCollider != null)
            {
                DoTriggerExit(lastCollider);
                hasTriggered = false;
            }
        }
    }

    /// <summary>
    /// Any type other than MINE accepts every collider. For MINE, a player passes only if its
    /// PlayerController is local (isMine); if the lookup or the read throws, the collider is
    /// accepted only when it has an EnemyDataScript.
    /// </summary>
    public bool IsMyTarget(Collider c)
    {
        if (typeTrigger != TRIGGER_TARGET.MINE)
        {
            return true;
        }
        try
        {
            PlayerController pc = c.GetComponent<PlayerController>();
            return pc.isMine;
        }
        catch
        {
            if (c.GetComponent<EnemyDataScript>())
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Editor outline drawn in the object's local space; a BoxCollider takes precedence over a
    /// SphereCollider.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.matrix = transform.localToWorldMatrix;

        BoxCollider box = transform.GetComponent<BoxCollider>();
        if (box != null)
        {
            Gizmos.DrawWireCube(box.center, box.size);
            return;
        }

        SphereCollider sphere = transform.GetComponent<SphereCollider>();
        if (sphere != null)
        {
            Gizmos.DrawWireSphere(sphere.center, sphere.radius);
        }
    }

}
