using UnityEngine;

/// <summary>
/// Skill tree panel of the skill screen. The skill icons (UI_Skill_Unlock) ask it to unlock their
/// skill; the skill tree checks the points and saves the unlock.
/// </summary>
public class UIPanelSkills : MonoBehaviour
{
	/// <summary>
	/// True when the skill could be unlocked now and was unlocked.
	/// </summary>
	public bool UnlockSkill(SkillData skillData)
	{
		GameManager gm = MonoSingleton<GameManager>.instance;

		if (skillData.unlocked || !gm.data.gameSkillTree.CanUnlock(skillData, true))
		{
			return false;
		}

		if (!gm.data.gameSkillTree.UnlockSkill(skillData.skillID, true, true))
		{
			return false;
		}

		gm.skillUnlockedOnSkillScreen = true;
		MonoSingleton<AudioManager>.instance.PostEvent("UI/SkillTree/Unlock");
		return true;
	}
}
