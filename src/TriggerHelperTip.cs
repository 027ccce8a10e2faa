/*
 * While something is inside, accumulates time in Update and launches the configured dialog each
 * time waitTime seconds pass, then restarts the count; leaving resets the timer.
 */
using UnityEngine;

public class TriggerHelperTip : SafeTrigger
{

    public string conversationID;
    public float waitTime = 20f;
    public float timer;
    private bool inside;
    public bool forceGroup = true;

    public override void Start()
    {
        typeTrigger = TRIGGER_TARGET.ANY;
    }

    public override bool Update()
    {
        // When the base Update reports false, nothing is counted this frame.
        if (!base.Update())
        {
            return false;
        }
        if (!inside)
        {
            timer = 0f;
            return false;
        }
        timer += Time.deltaTime;
        // Example: with waitTime 20, a collider staying 45 s triggers the dialog at 20 s and 40 s.
        if (timer >= waitTime)
        {
            LaunchSub();
            timer = 0f;
        }
        return true;
    }

    protected override void DoTriggerEnter(Collider c)
    {
        inside = true;
    }

    protected override void DoTriggerExit(Collider c)
    {
        inside = false;
    }

    public void LaunchSub()
    {
        GameManager.instance.LaunchDialog(conversationID, SubtitleScript.subPriority.YAMIKO_COMMENT, forceGroup);
    }
}
