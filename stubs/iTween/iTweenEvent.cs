// Stand-in for the iTween Visual Editor (iTweenEvent), written for this game's calls.
using UnityEngine;

/// <summary>
/// A named tween set up on an object. Play starts it: after the delay the object's position,
/// rotation or scale goes linearly from where it is then to the target over time seconds, one
/// step each frame.
/// </summary>
public class iTweenEvent : MonoBehaviour
{
    public enum TweenType
    {
        MoveTo,
        MoveBy,
        RotateTo,
        ScaleTo
    }

    public string tweenName = "";
    public TweenType type = TweenType.MoveTo;
    /// <summary>The target (MoveTo, RotateTo in euler degrees, ScaleTo) or the offset (MoveBy).</summary>
    public Vector3 vector;
    public float time = 1f;
    public float delay;
    /// <summary>Move and rotate in the parent's space instead of world space.</summary>
    public bool isLocal;

    private bool m_Playing;
    private bool m_Started;
    private float m_Elapsed;
    private Vector3 m_From;
    private Vector3 m_To;

    /// <summary>The event with this name on the object, or null when it has none.</summary>
    public static iTweenEvent GetEvent(GameObject obj, string name)
    {
        if (obj == null)
        {
            return null;
        }
        foreach (iTweenEvent tweenEvent in obj.GetComponents<iTweenEvent>())
        {
            if (tweenEvent.tweenName == name)
            {
                return tweenEvent;
            }
        }
        return null;
    }

    public void Play()
    {
        m_Playing = true;
        m_Started = false;
        m_Elapsed = 0f;
    }

    private void Update()
    {
        if (!m_Playing)
        {
            return;
        }
        m_Elapsed += Time.deltaTime;
        if (!m_Started)
        {
            if (m_Elapsed < delay)
            {
                return;
            }
            m_Elapsed -= delay;
            m_Started = true;
            m_From = Current();
            m_To = type == TweenType.MoveBy ? m_From + vector : vector;
        }
        float t = time > 0f ? Mathf.Clamp01(m_Elapsed / time) : 1f;
        Apply(t);
        if (t >= 1f)
        {
            m_Playing = false;
        }
    }

    private Vector3 Current()
    {
        switch (type)
        {
            case TweenType.RotateTo:
                return (isLocal ? transform.localRotation : transform.rotation).eulerAngles;
            case TweenType.ScaleTo:
                return transform.localScale;
            default:
                return isLocal ? transform.localPosition : transform.position;
        }
    }

    private void Apply(float t)
    {
        switch (type)
        {
            case TweenType.RotateTo:
                Quaternion rotation = Quaternion.Euler(
                    Mathf.LerpAngle(m_From.x, m_To.x, t),
                    Mathf.LerpAngle(m_From.y, m_To.y, t),
                    Mathf.LerpAngle(m_From.z, m_To.z, t));
                if (isLocal)
                {
                    transform.localRotation = rotation;
                }
                else
                {
                    transform.rotation = rotation;
                }
                break;
            case TweenType.ScaleTo:
                transform.localScale = Vector3.Lerp(m_From, m_To, t);
                break;
            default:
                if (isLocal)
                {
                    transform.localPosition = Vector3.Lerp(m_From, m_To, t);
                }
                else
                {
                    transform.position = Vector3.Lerp(m_From, m_To, t);
                }
                break;
        }
    }
}
