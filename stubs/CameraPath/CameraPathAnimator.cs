// Stand-in for Camera Path Animator (CameraPathAnimator), written for this game's calls.
using UnityEngine;

/// <summary>
/// Runs a camera path's animation over animationTime seconds of game time. The path itself is
/// scene data that is not rebuilt, so only the timing runs: currentTime advances each frame while
/// playing, and AnimationFinishedEvent is raised once it reaches animationTime.
/// </summary>
public class CameraPathAnimator : MonoBehaviour
{
    public delegate void AnimationFinishedEventHandler();

    public event AnimationFinishedEventHandler AnimationFinishedEvent;

    /// <summary>Length of the whole animation in seconds.</summary>
    public float animationTime = 10f;

    private float m_Elapsed;
    private bool m_Playing;

    /// <summary>Seconds into the animation.</summary>
    public float currentTime
    {
        get { return m_Elapsed; }
    }

    public void Play()
    {
        m_Playing = true;
        if (m_Elapsed >= animationTime)
        {
            m_Elapsed = 0f;
        }
    }

    public void Stop()
    {
        m_Playing = false;
        m_Elapsed = 0f;
    }

    private void Update()
    {
        if (!m_Playing)
        {
            return;
        }
        m_Elapsed += Time.deltaTime;
        if (m_Elapsed >= animationTime)
        {
            m_Elapsed = animationTime;
            m_Playing = false;
            if (AnimationFinishedEvent != null)
            {
                AnimationFinishedEvent();
            }
        }
    }
}
