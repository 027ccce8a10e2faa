/*
 * Looks up a conversation by subtitleID and launches it once, delay seconds after something first
 * stays in the trigger, passing forceGroup and forceOverwrite through.
 */
using UnityEngine;

public class TriggerSubtitles : SafeTrigger
{
    public string subtitleID;
    public float delay = 0f;
    public bool forceOverwrite = false;
    public bool forceGroup = true;

    protected override void DoTriggerStay(Collider c)
    {
        if (hasTriggered)
        {
            return;
        }
        hasTriggered = true;
        ReseteableTriggered();
        Invoke("LaunchSub", delay);
    }

    public void LaunchSub()
    {
        // An empty ID still marks the trigger used but launches nothing.
        if(string.IsNullOrEmpty(subtitleID))
        {
            return;
        }
        ConversationData cd = GameManager.instance.conversationsDatabase.GetConversationData(subtitleID);
        GameManager.instance.LaunchDialog(cd, SubtitleScript.subPriority.YAMIKO_COMMENT, forceGroup, forceOverwrite);
    }
}
