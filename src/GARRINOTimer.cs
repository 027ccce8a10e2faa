using UnityEngine;
using System;

/// <summary>
/// Countdown timer advanced by its owner: SetTarget starts it, each Count() takes the frame's time
/// off counter and returns true once, on the call that runs it out; it is stopped after that.
/// A timer made with its period instead fires each period: Stop only starts its period again
/// (Hikaru's Init stops its track timer, which must go on firing). A real time timer counts
/// unscaled time.
/// </summary>
[Serializable]
public class GARRINOTimer
{
    #region PUBLIC_VARIABLES

    /// <summary>
    /// Seconds left.
    /// </summary>
    public float counter = 0f;

    public float target = 0f;

    public bool realTime = false;

    #endregion

    #region PRIVATE_VARIABLES

    private bool stopped = true;

    /// Made with its period: fires each period.
    private bool repeat = false;

    #endregion

    #region CONSTRUCTORS

    public GARRINOTimer()
    {
    }

    public GARRINOTimer(bool realTime)
    {
        this.realTime = realTime;
    }

    public GARRINOTimer(float target)
    {
        SetTarget(target);
        repeat = true;
    }

    #endregion

    #region PUBLIC_FUNCTIONS

    /// <summary>
    /// Starts counting down from target seconds.
    /// </summary>
    public void SetTarget(float target)
    {
        this.target = target;
        counter = target;
        stopped = false;
    }

    /// <summary>
    /// Starts again from the last target.
    /// </summary>
    public void Reset()
    {
        SetTarget(target);
    }

    /// <summary>
    /// Advances the timer; true on the call that runs it out (or ends a period).
    /// </summary>
    public bool Count()
    {
        if (stopped)
        {
            return false;
        }
        counter -= realTime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (counter <= 0f)
        {
            counter = repeat ? target : 0f;
            stopped = !repeat;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stops the timer; complete also runs the counter out. A timer made with its period starts it
    /// again.
    /// </summary>
    public void Stop(bool complete)
    {
        if (repeat)
        {
            counter = target;
            return;
        }
        stopped = true;
        if (complete)
        {
            counter = 0f;
        }
    }

    public bool Stopped()
    {
        return stopped;
    }

    #endregion
}
