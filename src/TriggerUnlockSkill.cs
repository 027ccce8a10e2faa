/*
 * Unlocks the chosen skill in the game's skill tree the first time something enters, passing
 * saveData through to the unlock.
 */
using UnityEngine;

public class TriggerUnlockSkill : SafeTrigger
{
    public SkillData.SkillID skillID = SkillData.SkillID.SHADOW_CREATION;
    public bool saveData = true;

    protected override void DoTriggerEnter(Collider c)
    {
        base.DoTriggerEnter(c);
        if (hasTriggered)
        {
            return;
        }
        hasTriggered = true;
        GameData.instance.gameSkillTree.UnlockSkill(skillID, false, saveData);
    }  
}
