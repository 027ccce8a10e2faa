using UnityEngine;

/// <summary>
/// Waits timeSetted + 0.5 seconds after its triggers complete, then affects its related actions.
/// Timer type 0 runs them; type 1 marks them executed, so CheckCanTriggerAction then blocks them.
/// The marker shows the time and uses its tint for the type.
/// </summary>
public class VRAction_Timer : VRAction {

    public float timeSetted;
    public int timerType;
    //0 realizan acciones, 1 cancelan acciones

    public override void Awake ()
    {
        base.Awake();
        actionType = ACTION_TYPE.TIMER;
    }

    public override void Reset()
    {
        base.Reset();
        // Stops a pending RealizeActions or CancelActions so a reset level does not run it later.
        CancelInvoke("RealizeActions");
        CancelInvoke("CancelActions");
    }

    public override bool DoAction(bool force = false)
    {
        bool result = CheckCanTriggerAction(force);

        if (result)
        {
            executed = true;

            if (timerType==0)
            {
                // Unlike the other actions, related actions are not run here; RealizeActions or
                // CancelActions runs them when the delay ends.
                base.Invoke("RealizeActions", timeSetted + .5f);
            }
            else
            {
                base.Invoke("CancelActions", timeSetted + .5f);
            }
            
        }

        return result;
    }

    /// <summary>
    /// Negative times are clamped to 0. "n2" shows two decimals with group separators that depend
    /// on the culture, for example 1234.5 becomes "1,234.50" under an English culture.
    /// </summary>
    public override void SetTime(float time)
    {
        if (time<=0)
        {
            time = 0;
        }
        timeSetted = time;
        relationManager.SetTextMeshString(time.ToString("n2"));
    }

    public override float GetTime()
    {
        return timeSetted;
    }

    public void RealizeActions()
    {
        for (int i = 0; i < relatedActions.Count; i++)
        {
            relatedActions[i].DoAction(true);
        }
    }

    public void CancelActions()
    {
        for (int i = 0; i < relatedActions.Count; i++)
        {
            relatedActions[i].executed = true;
        }
    }

    public override int GetTimerType()
    {
        return timerType;
    }

    /// <summary>
    /// Only the values 0 and 1 are swapped; any other timerType stays as it is and keeps its tint.
    /// </summary>
    public override void InvertTimerType()
    {
        switch (timerType)
        {
            case 0:
                timerType = 1;
                relationManager.ChangeMaterialClor(Color.red);
                break;
            case 1:
                timerType = 0;
                relationManager.ChangeMaterialClor(Color.white);
                break;
        }
    }
}
