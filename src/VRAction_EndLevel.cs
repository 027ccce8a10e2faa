/*
 * Ends the level one second after its triggers complete. In a playable-only session it loads the
 * configured next scene; otherwise it returns to the editor.
 */
using UnityEngine;

public class VRAction_EndLevel : VRAction
{
    public Constants.SCENES nextScene = Constants.SCENES.SCORE_SCREEN;

    public override void Awake()
    {
        base.Awake();
        actionType = ACTION_TYPE.END_LEVEL;

    }

    public override bool DoAction(bool force = false)
    {
        bool result = CheckCanTriggerAction(force);

        if (result)
        {
            // Invoke uses scaled game time, and EndLevel runs only if the VR manager still reports
            // being in game at that moment.
            Invoke("EndLevel", 1);
            executed = true;

            for (int i = 0; i < relatedActions.Count; i++)
            {
                relatedActions[i].DoAction(true);
            }
        }

        base.DoAction();

        return result;
    }

    void EndLevel()
    {
        if (!vr.inGame)
        {
            return;
        }
        if (MonoSingleton<VRManager>.instance.isOnlyPlayable)
        {
            MonoSingleton<GARRINOSceneManager>.instance.LoadScene(GARRINO.SceneToString(nextScene), false);
        }
        else
        {
            MonoSingleton<VRManager>.instance.returnToEditor();
        }
    }
}
