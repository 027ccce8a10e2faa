/*
 * Shows one subtitle line through the game manager's dialog system when its triggers complete.
 */
using UnityEngine;

public class VRAction_Subtitle : VRAction
{
    public string text;

    public override void Awake()
    {
        base.Awake();

        // Null becomes empty, so GetTextString and CompareActionType never get null from this
        // action.
        if (string.IsNullOrEmpty(text))
        {
            text = string.Empty;
        }


        actionType = ACTION_TYPE.SUBTITLE;
    }

    public override bool DoAction(bool force = false)
    {
        bool result = CheckCanTriggerAction(force);

        if (result)
        {
            ConversationData conv = new ConversationData();
            ConversationData.D_Line line = new ConversationData.D_Line();
            line.LevelEditorSubtitleString = text;
            conv.lines.Add(line);

            gm.LaunchDialog(conv, SubtitleScript.subPriority.NONE);

            for (int i = 0; i < relatedActions.Count; i++)
            {
                relatedActions[i].DoAction(true);
            }
            executed = true;
        }

        base.DoAction();

        return result;
    }

    public override string GetTextString()
    {
        return text;
    }

    public override void SetTextString(string newText)
    {
        text = newText;
    }
}
