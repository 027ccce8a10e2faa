/*
 * Unlocks one skill in the game's skill tree when its triggers complete, and shows that skill's
 * icon on its marker.
 */
using UnityEngine;

public class VRAction_GivePower : VRAction
{
    public SkillData.SkillID skillId;

    public override void Awake()
    {
        base.Awake();
        actionType = ACTION_TYPE.GIVE_POWER;
    }

    public override void Init()
    {
        base.Init();
        // Needs the marker: it switches the icon to this skill when play starts.
        relationManager.SetPowerTexture((int)skillId);
    }

    public override bool DoAction(bool force = false)
    {
        bool result = CheckCanTriggerAction(force);

        if (result)
        {
            MonoSingleton<GameManager>.instance.data.gameSkillTree.UnlockSkill(skillId);
            executed = true;

            for (int i = 0; i < relatedActions.Count; i++)
            {
                relatedActions[i].DoAction(true);
            }
        }

        executed = executed || result;
        base.DoAction();

        return result;
    }
    
    public SkillData.SkillID GetSkill()
    {
        return skillId;
    }

    public override int GetSkillId()
    {
        return (int)skillId;
    }

    public override void SetPowerId(int id)
    {
        skillId = (SkillData.SkillID)id;
    }
}
