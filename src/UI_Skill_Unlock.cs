/*
 * Shows one skill-tree icon in one of three states: locked, unlocked, or affordable but not yet
 * unlocked. Start looks up the skill by skillID and applies a forced initial state. A coroutine
 * then re-evaluates the state whenever the skill screen is open, at most once every three unscaled
 * seconds. Unlock asks the skills panel to unlock the skill and, on success, may open a tutorial
 * over the skill screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class UI_Skill_Unlock : MonoBehaviour
{

    public enum UI_SKILL_STATE
    {
        LOCKED,
        UNLOCKED,
        CAN_UNLOCK
    }

    public UI_SKILL_STATE uiSkillState;

    public SkillData.SkillID skillID;
    public SkillData skillData;

    public Image imgSkill;
    Sprite sprLocked;
    Sprite sprUnlocked;

    GameManager gm;
    UISkillScreen uiSkillScreen;

    // Use this for initialization
    void Start()
    {
        gm = MonoSingleton<GameManager>.instance;
        uiSkillScreen = gm.GetSkillScreen();

        skillData = gm.data.gameSkillTree.data[skillID];

        sprLocked = skillData.iconLocked;
        sprUnlocked = skillData.iconUnlocked;

        // Forcing here applies the sprite even when the enum field already holds the target state,
        // for example its default LOCKED value.
        if(!skillData.unlocked)
            SetUISkillState(UI_SKILL_STATE.LOCKED, true);
        else
            SetUISkillState(UI_SKILL_STATE.UNLOCKED, true);

        StartCoroutine(CheckState());
    }

    /// <summary>
    /// Runs for the object's lifetime. Unlock changes made elsewhere can appear up to three seconds
    /// late, unless Unlock on this icon sets the state directly.
    /// </summary>
    public IEnumerator CheckState()
    {
        float time = 0;
        while (true)
        {
            //wait until skillcreen is opened
            while (!uiSkillScreen.isActive)
            {
                yield return null;
            }

            //Once is opened, configure state by using SetUISkillState
            //State can be LOCKED, UNLOCKED, CAN_UNLOCK
            if (skillData.unlocked)
                SetUISkillState(UI_SKILL_STATE.UNLOCKED);
            else
            {
                if (gm.data.gameSkillTree.CanUnlock(skillData, true))
                    SetUISkillState(UI_SKILL_STATE.CAN_UNLOCK);
                else
                    SetUISkillState(UI_SKILL_STATE.LOCKED);
            }


            // Unscaled time keeps the refresh interval ticking when the game's time scale is
            // paused.
            while (time < 3f)
            {
                time += Time.unscaledDeltaTime;
                yield return null;
            }
            time = 0f;
        }
    }

    /// <summary>
    /// Nothing happens when the panel refuses the unlock. On success, a non-negative tutorial id
    /// from SkillData, or the fixed one for SHADOW_VANISH, opens with the skill screen as caller,
    /// and that screen's UI is disabled.
    /// </summary>
    public void Unlock()
    {
        if (uiSkillScreen.panelSkills.UnlockSkill(skillData))
        {
            SetUISkillState(UI_SKILL_STATE.UNLOCKED,true);
            
            int tutIndex = SkillData.GetTutorialID(skillData);
            if (tutIndex >= 0)
            {
                gm.LaunchTutorial(tutIndex, uiSkillScreen);
                uiSkillScreen.EnableUI(false);
            }
            else if(skillData.skillID == SkillData.SkillID.SHADOW_VANISH)
            {
                gm.LaunchTutorial(13, uiSkillScreen);
                uiSkillScreen.EnableUI(false);
            }
        }
    }

    /// <summary>
    /// Repeated calls with the same state do nothing unless force is set, so the periodic check
    /// does not restart the pulse tween every three seconds.
    /// </summary>
    public void SetUISkillState(UI_SKILL_STATE state, bool force = false)
    {
        if (uiSkillState == state && !force)
            return;

        uiSkillState = state;

        // Each image has its own tween id, so leaving CAN_UNLOCK stops only this icon's pulse.
        DOTween.Kill("skillIcon" + imgSkill.GetInstanceID());
        switch (state)
        {
            case UI_SKILL_STATE.LOCKED:
                imgSkill.sprite = sprLocked;
                imgSkill.color = new Color(1f, 1f, 1f, 1f);
                break;

            case UI_SKILL_STATE.UNLOCKED:
                imgSkill.sprite = sprUnlocked;
                imgSkill.color = new Color(1f, 1f, 1f, 1f);
                break;

            case UI_SKILL_STATE.CAN_UNLOCK:
                imgSkill.sprite = sprUnlocked;
                imgSkill.color = new Color(1f, 1f, 1f, 0.1f);
                // Pulses the alpha between 0.1 and 0.25 every second, forever, on unscaled time.
                imgSkill.DOFade(0.25f, 1f).SetLoops(-1, LoopType.Yoyo).SetUpdate(true).SetId("skillIcon" + imgSkill.GetInstanceID());
                break;
        }
    }
}
