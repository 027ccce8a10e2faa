using RAIN.Navigation;
using RAIN.Navigation.Waypoints;
using UnityEngine;

/// <summary>
/// Leads a flying light sphere (an exploder EnemyLight) along the waypoint route WRoute, or to a
/// target it is sent to, where it waits before going back to the route. The light flies by itself
/// towards the point it is given; the patroler follows the light. LightSphereInstantiator creates
/// it and its light; in multiplayer only the master drives it and NetworkFlyingPatroler syncs the
/// others.
/// </summary>
public class FlyingPatroler : MonoBehaviour
{
    public enum FlyingPatrolerState
    {
        DISABLED = 0,
        PATROL = 1,
        GOING_TO_TARGET = 2,
        WAITING = 3,
    }

    [Header("Light")]
    public GameObject enemyLightPrefab;
    public EnemyLight enemyLight;

    [Header("Route")]
    public string WRoute = string.Empty;
    /// <summary>
    /// A point counts as reached within this distance, measured on the ground plane, because the
    /// light bobs up and down around it.
    /// </summary>
    public float reachDistance = 0.5f;

    [Header("State")]
    public FlyingPatrolerState state = FlyingPatrolerState.DISABLED;
    public PhotonView pView;

    WaypointSet route;
    int currentWaypoint;
    Vector3 target;
    float waitTimer;
    bool returnToPatrol = true;

    #region MonoBehaviour

    void Awake()
    {
        if (pView == null)
        {
            pView = GetComponentInParent<PhotonView>();
        }
    }

    void Update()
    {
        if (state == FlyingPatrolerState.DISABLED || enemyLight == null)
        {
            return;
        }
        // Non-master clients get position and state through NetworkFlyingPatroler.
        if (MonoSingleton<GameManager>.instance.MultiAndNonMaster())
        {
            return;
        }

        transform.position = enemyLight.transform.position;

        switch (state)
        {
            case FlyingPatrolerState.PATROL:
                if (route == null || route.Waypoints.Count == 0)
                {
                    break;
                }
                if (Reached(route.Waypoints[currentWaypoint].Position))
                {
                    currentWaypoint = (currentWaypoint + 1) % route.Waypoints.Count;
                    enemyLight.SetTargetPos(route.Waypoints[currentWaypoint].Position);
                }
                break;
            case FlyingPatrolerState.GOING_TO_TARGET:
                if (Reached(target))
                {
                    state = FlyingPatrolerState.WAITING;
                }
                break;
            case FlyingPatrolerState.WAITING:
                waitTimer -= Time.deltaTime;
                if (waitTimer <= 0f && returnToPatrol)
                {
                    StartPatrol();
                }
                break;
        }
    }

    #endregion

    #region Manager CALLS

    /// <summary>
    /// Looks up the route and starts patrolling from its waypoint closest to the light.
    /// </summary>
    public void Init()
    {
        CancelInvoke("DeactivateObjects");
        route = NavigationManager.Instance.GetWaypointSet(WRoute);
        currentWaypoint = 0;
        if (route != null && enemyLight != null)
        {
            Waypoint closest = route.GetClosestWaypoint(enemyLight.transform.position);
            if (closest != null)
            {
                currentWaypoint = route.Waypoints.IndexOf(closest);
            }
        }
        StartPatrol();
    }

    /// <summary>
    /// Sends the light to pos. Once there it waits waitTimeAfterReach seconds, then goes back to
    /// the route if returnToPatrol is set, or stays.
    /// </summary>
    public void SetTarget(Vector3 pos, bool returnToPatrol, float waitTimeAfterReach)
    {
        this.returnToPatrol = returnToPatrol;
        target = pos;
        waitTimer = waitTimeAfterReach;
        state = FlyingPatrolerState.GOING_TO_TARGET;
        enemyLight.SetTargetPos(pos);
    }

    public void SetStateToGoingToTarget(Vector3 pos, float waitTimeAfterReach)
    {
        SetTarget(pos, true, waitTimeAfterReach);
    }

    /// <summary>
    /// Turns the light off and deactivates it with the sphere's root object; forced at once,
    /// otherwise after the light's one-second fade.
    /// </summary>
    public void SetStateToDisabled(bool force)
    {
        state = FlyingPatrolerState.DISABLED;
        if (enemyLight != null)
        {
            enemyLight.TurnOff(force ? 0f : 1f);
        }
        if (force)
        {
            DeactivateObjects();
        }
        else
        {
            Invoke("DeactivateObjects", 1f);
        }
    }

    #endregion

    void StartPatrol()
    {
        state = FlyingPatrolerState.PATROL;
        if (route != null && route.Waypoints.Count > 0 && enemyLight != null)
        {
            enemyLight.SetTargetPos(route.Waypoints[currentWaypoint].Position);
        }
    }

    bool Reached(Vector3 point)
    {
        Vector3 d = enemyLight.transform.position - point;
        d.y = 0f;
        return d.magnitude < reachDistance;
    }

    /// <summary>
    /// Skipped when the sphere was summoned again in the meantime.
    /// </summary>
    void DeactivateObjects()
    {
        if (state != FlyingPatrolerState.DISABLED)
        {
            return;
        }
        if (enemyLight != null)
        {
            enemyLight.gameObject.SetActive(false);
        }
        if (transform.parent != null)
        {
            transform.parent.gameObject.SetActive(false);
        }
    }
}
