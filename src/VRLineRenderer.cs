using UnityEngine;

/// <summary>
/// One link line of the relations editor, from a trigger to an action, from an action to an object
/// it uses, or from an action to the action that follows it. A capsule collider lies along the line
/// so the line can be picked (and deleted) with a ray.
/// </summary>
public class VRLineRenderer : MonoBehaviour
{
    public enum VRLINE_TYPE
    {
        TRIGGER_ACTION,
        ACTION_REFERENCE,
        ACTION_ACTION,
    }

    public VRLINE_TYPE linetype;

    /// <summary>
    /// The marker of the action the line belongs to.
    /// </summary>
    public RelationManager rm;

    /// <summary>
    /// TRIGGER_ACTION lines: the trigger.
    /// </summary>
    public VRTrigger trigger;

    /// <summary>
    /// ACTION_REFERENCE lines: the reference on the used object.
    /// </summary>
    public VRReference_Action reference;

    /// <summary>
    /// ACTION_ACTION lines: the marker of the following action.
    /// </summary>
    public RelationManager relatedAction;

    public Color startColor = Color.white;
    public Color endColor = Color.white;

    public float capsuleRadius = 0.15f;

    private LineRenderer line;
    private CapsuleCollider capsule;
    private Vector3 startPoint;
    private Vector3 endPoint;

    void Awake()
    {
        line = GetComponent<LineRenderer>();
        capsule = GetComponent<CapsuleCollider>();
        if (line != null)
        {
            line.positionCount = 2;
        }
    }

    public void SetPoints(Vector3 start, Vector3 end)
    {
        startPoint = start;
        endPoint = end;
        UpdateLine();
    }

    public void SetStartPoint(Vector3 start)
    {
        SetPoints(start, endPoint);
    }

    public void SetEndPoint(Vector3 end)
    {
        SetPoints(startPoint, end);
    }

    /// <summary>
    /// Colours of the start and end of the line (red at a trigger, blue at an action, green at a
    /// following action).
    /// </summary>
    public void SetColors(Color start, Color end)
    {
        startColor = start;
        endColor = end;
    }

    public void EnableCapsule(bool enable)
    {
        if (capsule != null)
        {
            capsule.enabled = enable;
        }
    }

    /// <summary>
    /// The object sits at the middle of the line looking along it, so the capsule (on its z axis)
    /// covers the whole line. The line's points are in world space and are not moved by this.
    /// </summary>
    private void UpdateLine()
    {
        if (line != null)
        {
            line.SetPosition(0, startPoint);
            line.SetPosition(1, endPoint);
        }

        Vector3 direction = endPoint - startPoint;
        transform.position = (startPoint + endPoint) / 2f;
        if (direction.sqrMagnitude > 0f)
        {
            transform.rotation = Quaternion.LookRotation(direction);
        }
        if (capsule != null)
        {
            capsule.direction = 2;
            capsule.center = Vector3.zero;
            capsule.radius = capsuleRadius;
            capsule.height = direction.magnitude + capsuleRadius * 2f;
        }
    }
}
