using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

/// <summary>
/// Moves an enemy along the paths its Seeker delivers. EnemyDataScript asks the Seeker for paths
/// and calls UpdateManually once per frame after the behaviour tree has thought; EnemyController
/// sets maxSpeed, acceleration and rotationSpeed from the desired speed and the attention degree.
/// The body moves towards the next point of the path (the partial target) and turns towards its
/// motion at rotationSpeed degrees per second. A rotationSpeed of 0 leaves the turning to the
/// animations.
/// </summary>
[RequireComponent(typeof(Seeker))]
public class CustomNavigator : MonoBehaviour
{
    [Header("Movement")]
    public float maxSpeed = 1.5f;
    public float acceleration = 4f;
    public float rotationSpeed = 360f;
    /// <summary>
    /// The path's end counts as reached within this distance, measured on the ground plane.
    /// </summary>
    public float endReachedDistance = 0.5f;
    /// <summary>
    /// A path point counts as passed within this distance, and the next one becomes the partial
    /// target.
    /// </summary>
    public float pickNextWaypointDistance = 0.2f;

    private Seeker seeker;
    private CharacterController characterController;

    private readonly List<Vector3> path = new List<Vector3>();
    private int currentWaypoint;
    private bool targetReached = true;

    private Vector3 velocity;
    private float currentSpeed;
    private Vector3 dirToPartialTargetNorm;
    private Vector3 targetPoint;

    #region Properties

    public Seeker Seeker
    {
        get
        {
            if (seeker == null)
            {
                seeker = GetComponent<Seeker>();
            }
            return seeker;
        }
    }

    /// <summary>
    /// The motion of the last update, in units per second.
    /// </summary>
    public Vector3 Velocity { get { return velocity; } }

    public float CurrentSpeed { get { return currentSpeed; } }

    /// <summary>
    /// Horizontal unit direction from the body to the point of the path it is heading for. Zero
    /// when there is no path.
    /// </summary>
    public Vector3 DirToPartialTargetNorm { get { return dirToPartialTargetNorm; } }

    /// <summary>
    /// The end of the current path. Without a path it is the spot where the body stands.
    /// </summary>
    public Vector3 TargetPoint { get { return targetPoint; } }

    #endregion

    #region MonoBehaviour

    void Awake()
    {
        characterController = GetComponent<CharacterController>();
        targetPoint = transform.position;
        Seeker.pathCallback += OnPathComplete;
    }

    void OnDestroy()
    {
        if (seeker != null)
        {
            seeker.pathCallback -= OnPathComplete;
        }
    }

    #endregion

    #region Path

    /// <summary>
    /// A new path replaces the one being followed. Its first point is where the search started,
    /// so following begins at the second one.
    /// </summary>
    void OnPathComplete(Path p)
    {
        if (p.error || p.vectorPath.Count == 0)
        {
            return;
        }
        path.Clear();
        path.AddRange(p.vectorPath);
        currentWaypoint = path.Count > 1 ? 1 : 0;
        targetPoint = path[path.Count - 1];
        targetReached = false;
    }

    /// <summary>
    /// Drops the current path and stops at once.
    /// </summary>
    public void AbortMovement()
    {
        path.Clear();
        currentWaypoint = 0;
        targetReached = true;
        currentSpeed = 0f;
        velocity = Vector3.zero;
        dirToPartialTargetNorm = Vector3.zero;
        targetPoint = transform.position;
    }

    #endregion

    #region Movement

    /// <summary>
    /// One step of movement, called by EnemyDataScript every frame. Does nothing while the
    /// navigator is disabled.
    /// </summary>
    public void UpdateManually()
    {
        if (!enabled)
        {
            return;
        }

        float dt = Time.deltaTime;
        Vector3 position = transform.position;

        if (!targetReached && path.Count > 0)
        {
            // Points already passed are skipped; the last one is kept as the partial target.
            while (currentWaypoint < path.Count - 1 && Distance2D(position, path[currentWaypoint]) < pickNextWaypointDistance)
            {
                currentWaypoint++;
            }
            if (Distance2D(position, targetPoint) <= endReachedDistance)
            {
                targetReached = true;
            }
        }

        if (targetReached || path.Count == 0)
        {
            currentSpeed = 0f;
            velocity = Vector3.zero;
            dirToPartialTargetNorm = Vector3.zero;
            return;
        }

        Vector3 partialTarget = path[currentWaypoint];
        Vector3 toTarget = partialTarget - position;
        Vector3 flat = new Vector3(toTarget.x, 0f, toTarget.z);
        dirToPartialTargetNorm = flat.sqrMagnitude > 0f ? flat.normalized : Vector3.zero;

        // The speed never stays above maxSpeed, so a lowered maxSpeed slows the body at once; it
        // rises towards maxSpeed by acceleration per second.
        currentSpeed = Mathf.Min(currentSpeed, maxSpeed);
        currentSpeed = Mathf.MoveTowards(currentSpeed, maxSpeed, acceleration * dt);

        // A step never goes past the partial target.
        float distance = toTarget.magnitude;
        float step = Mathf.Min(currentSpeed * dt, distance);
        Vector3 motion = distance > 0f ? toTarget / distance * step : Vector3.zero;
        velocity = dt > 0f ? motion / dt : Vector3.zero;

        if (characterController != null)
        {
            if (characterController.enabled)
            {
                characterController.Move(motion);
            }
        }
        else
        {
            transform.position = position + motion;
        }

        if (rotationSpeed > 0f && dirToPartialTargetNorm != Vector3.zero)
        {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dirToPartialTargetNorm), rotationSpeed * dt);
        }
    }

    static float Distance2D(Vector3 a, Vector3 b)
    {
        a.y = 0f;
        b.y = 0f;
        return Vector3.Distance(a, b);
    }

    #endregion
}
