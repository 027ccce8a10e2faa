using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The player's skills and skill scrolls. The skills come from a SkillDatabase (copies, so the
/// asset is never changed); what is unlocked and which scrolls were found is kept here and saved
/// with the game data. Each scroll found gives one skill point (scrollsAvailable); unlocking a
/// skill from the skill screen spends its unlockCost.
/// </summary>
[Serializable]
public class SkillTree
{
    #region CLASSES

    /// <summary>
    /// A skill scroll of a level, by the id set on its SkillScroll.
    /// </summary>
    [Serializable]
    public class SC_Data
    {
        public int id;
        public bool obtained = false;
    }

    #endregion

    #region PUBLIC_VARIABLES

    /// <summary>
    /// Skill points ready to spend.
    /// </summary>
    public int scrollsAvailable = 0;

    /// <summary>
    /// Scrolls found in total.
    /// </summary>
    public int scrollsObtained = 0;

    public List<SC_Data> scrolls = new List<SC_Data>();

    public List<SkillData.SkillID> unlockedSkills = new List<SkillData.SkillID>();

    /// <summary>
    /// The skills by id, built by Init from the database.
    /// </summary>
    [NonSerialized]
    public Dictionary<SkillData.SkillID, SkillData> data = new Dictionary<SkillData.SkillID, SkillData>();

    #endregion

    #region PRIVATE_VARIABLES

    [NonSerialized]
    private SkillDatabase database;

    #endregion

    #region INIT

    /// <summary>
    /// Builds the skills from the database and marks the ones in unlockedSkills, plus those the
    /// database starts unlocked.
    /// </summary>
    public void Init(SkillDatabase skillDatabase)
    {
        database = skillDatabase;
        data = new Dictionary<SkillData.SkillID, SkillData>();
        foreach (SkillData skill in database.Data)
        {
            if (skill.skillID == SkillData.SkillID.NONE || data.ContainsKey(skill.skillID))
            {
                continue;
            }
            data[skill.skillID] = new SkillData(skill);
        }
        foreach (SkillData skill in data.Values)
        {
            if (skill.unlocked && !unlockedSkills.Contains(skill.skillID))
            {
                unlockedSkills.Add(skill.skillID);
            }
        }
        foreach (SkillData.SkillID id in unlockedSkills)
        {
            SkillData skill;
            if (data.TryGetValue(id, out skill))
            {
                skill.unlocked = true;
            }
        }
    }

    /// <summary>
    /// Back to the start: the database's unlocks only, no scrolls, no points.
    /// </summary>
    public void ResetData()
    {
        scrollsAvailable = 0;
        scrollsObtained = 0;
        scrolls.Clear();
        unlockedSkills.Clear();
        if (database != null)
        {
            Init(database);
        }
    }

    #endregion

    #region SKILLS

    public bool IsUnlocked(SkillData.SkillID id)
    {
        SkillData skill;
        return data.TryGetValue(id, out skill) && skill.unlocked;
    }

    /// <summary>
    /// A locked skill whose requirements are all unlocked; with checkCost the points must cover
    /// its cost too.
    /// </summary>
    public bool CanUnlock(SkillData skill, bool checkCost)
    {
        if (skill == null || skill.unlocked)
        {
            return false;
        }
        foreach (SkillData.SkillID requirement in skill.requirements)
        {
            if (!IsUnlocked(requirement))
            {
                return false;
            }
        }
        return !checkCost || scrollsAvailable >= skill.unlockCost;
    }

    /// <summary>
    /// Unlocks the skill; pay spends its cost and needs CanUnlock, save writes the game data.
    /// False for an unknown skill or one that can't be bought.
    /// </summary>
    public bool UnlockSkill(SkillData.SkillID id, bool pay = false, bool save = false)
    {
        SkillData skill;
        if (!data.TryGetValue(id, out skill))
        {
            return false;
        }
        if (skill.unlocked)
        {
            return true;
        }
        if (pay)
        {
            if (!CanUnlock(skill, true))
            {
                return false;
            }
            scrollsAvailable -= skill.unlockCost;
        }
        skill.unlocked = true;
        if (!unlockedSkills.Contains(id))
        {
            unlockedSkills.Add(id);
        }
        if (save)
        {
            MonoSingleton<GameData>.instance.SaveGameData();
        }
        return true;
    }

    /// <summary>
    /// Unlocks (or locks again) every shadow technique.
    /// </summary>
    public void UnlockAllST(bool unlock)
    {
        foreach (SkillData skill in data.Values)
        {
            if (!skill.isShadowPower)
            {
                continue;
            }
            skill.unlocked = unlock;
            if (unlock && !unlockedSkills.Contains(skill.skillID))
            {
                unlockedSkills.Add(skill.skillID);
            }
            else if (!unlock)
            {
                unlockedSkills.Remove(skill.skillID);
            }
        }
    }

    /// <summary>
    /// Every skill and every known scroll.
    /// </summary>
    public void UnlockEverything()
    {
        foreach (SkillData skill in data.Values)
        {
            UnlockSkill(skill.skillID);
        }
        UnlockAllScrolls();
    }

    /// <summary>
    /// The shadow power on the wheel with this id, or null.
    /// </summary>
    public SkillData FindShadowPower(SkillData.ShadowPowerID id)
    {
        foreach (SkillData skill in data.Values)
        {
            if (skill.isShadowPower && skill.shadowPowerID == id)
            {
                return skill;
            }
        }
        return null;
    }

    #endregion

    #region SCROLLS

    /// <summary>
    /// The scroll with this id; a scroll seen for the first time is added, not obtained.
    /// </summary>
    public SC_Data GetSkillScroll(int id)
    {
        SC_Data scroll = scrolls.Find(x => x.id == id);
        if (scroll == null)
        {
            scroll = new SC_Data();
            scroll.id = id;
            scrolls.Add(scroll);
        }
        return scroll;
    }

    /// <summary>
    /// Marks the scroll obtained and gives one point; false when it was already obtained.
    /// </summary>
    public bool ObtainScroll(int id, bool save)
    {
        SC_Data scroll = GetSkillScroll(id);
        if (scroll.obtained)
        {
            return false;
        }
        scroll.obtained = true;
        scrollsObtained++;
        scrollsAvailable++;
        if (save)
        {
            MonoSingleton<GameData>.instance.SaveGameData();
        }
        return true;
    }

    /// <summary>
    /// Obtains every known scroll that is not obtained yet.
    /// </summary>
    public void UnlockAllScrolls()
    {
        for (int i = 0; i < scrolls.Count; i++)
        {
            ObtainScroll(scrolls[i].id, false);
        }
    }

    #endregion
}
