/*
 * Drives the six-slot radial shadow-power menu for the local player. Init maps each shadow power's
 * SkillData to the slot given by its wheelPosition, colours the slots and selects the first
 * unlocked power. Update opens and closes the wheel as the shadow system's selectingTechnique flag
 * changes. While open, it turns accumulated stick or mouse input into a clockwise angle and a
 * 60-degree sector, and selects that sector's technique. Single player pauses time while the wheel
 * is open, and multiplayer freezes the player's movement instead, so every tween here runs on
 * unscaled time.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using InControl;


public class UI_PowerWheel : MonoBehaviour
{

    public Image[] slots;

    /// <summary>
    /// Per-slot view state: the slot image, its skill, and the idle (colorOff) and highlighted
    /// (colorOn) tints.
    /// </summary>
    [Serializable]
    public class POWER_UI
    {
        public GameObject gameObject;
        public Image slotImage;
        public SkillData skill;

        public Color colorOff;
        public Color colorOn;
    }

    [HideInInspector]
    public POWER_UI[] uiPowers;
    [HideInInspector]
    public POWER_UI selectedPower;
    public RectTransform cursorRect;

    GameManager gm;
    CanvasGroupTools canvasGroupTools;

    ShadowSystemsController shadowSystem;
    /// <summary>
    /// Edge flag, so the open and close sounds, the pause and the alpha change fire once per
    /// transition and not every frame.
    /// </summary>
    bool isOpen = false;
    float angle = 0f;
    float powerWheelAngle = 0f;
    /// <summary>
    /// Accumulated selection vector. It is not reset between frames or openings, so the last chosen
    /// sector stays selected until the input moves the vector into another sector.
    /// </summary>
    Vector2 powerWheelDirection = Vector2.zero;
    float powerWheelSpeedJoystick = 40f;
    float powerWheelSpeedMouse = 40f;

    public Text selectedText;
    public Text selectedTextDescription;
    public Image selectedImage;

    public SkillData.WheelPosition currentWheelPosition;

    public Color colorDisabled = Color.grey;
    public Color colorYurei = Color.cyan;
    public Color colorShinigami = Color.red;

    private void Awake()
    {
        canvasGroupTools = GetComponent<CanvasGroupTools>();
    }

    void Start()
    {
        
    }

    /// <summary>
    /// Must run before Update does anything, because gm stays null until here and Update returns
    /// early while it is null.
    /// </summary>
    public void Init(ShadowSystemsController s)
    {
        if (!s.playerController.isMine)
        {
            Debug.LogError("Trying to Init ui_powerwheel with a shadowSystem that is not My Aragami's one");
            return;
        }

        shadowSystem = s;

        gm = MonoSingleton<GameManager>.instance;

        // Every slot is created empty first, because PopulatePowerUI fills slots by the skill's
        // wheelPosition and not in call order. The six skills need distinct positions from 0 to 5,
        // or a slot keeps a null skill that the loop below, Reload and SelectPowerInWheel would
        // dereference.
        uiPowers = new POWER_UI[6];
        SkillTree sk = MonoSingleton<GameData>.instance.gameSkillTree;

        SkillData kunai = sk.FindShadowPower(SkillData.ShadowPowerID.Kunai);
        SkillData kurosuna = sk.FindShadowPower(SkillData.ShadowPowerID.Kurosuna);
        SkillData shinen = sk.FindShadowPower(SkillData.ShadowPowerID.Shinen);
        SkillData karasu = sk.FindShadowPower(SkillData.ShadowPowerID.Karasu);
        SkillData kage = sk.FindShadowPower(SkillData.ShadowPowerID.Kage);
        SkillData sakkaku = sk.FindShadowPower(SkillData.ShadowPowerID.Sakkaku);

        for (int i = 0; i < 6; i++)
        {
            POWER_UI pui = new POWER_UI();

            uiPowers[i] = pui;
        }

        PopulatePowerUI(kunai);
        PopulatePowerUI(kurosuna);
        PopulatePowerUI(shinen);
        PopulatePowerUI(karasu);
        PopulatePowerUI(kage);
        PopulatePowerUI(sakkaku);

        int firstunlockedindex = 0;
        int unlockedSkillCount = 0;
        // The loop selects only the lowest unlocked slot, silently. For example, with slot 0
        // locked and slots 2 and 4 unlocked, firstunlockedindex is 2 and unlockedSkillCount ends
        // at 2.
        for (int x = 0; x < 6; x++)
        {
            if (uiPowers[x].skill.unlocked)
            {
                if (unlockedSkillCount == 0)
                {
                    firstunlockedindex = x;
                    SelectPowerInWheel((SkillData.WheelPosition)x, false);
                }
                unlockedSkillCount++;
            }
        }

        // With nothing unlocked, both the player's technique texture and the wheel's info panel
        // are blanked.
        if (unlockedSkillCount == 0)
        {
            shadowSystem.GetComponent<PlayerController>().SetTechniqueTextureEmpty();
            SelectPowerInWheelEmpty();
        }
        else
        {
            shadowSystem.SelectTechnique(shadowSystem.powerWheel[firstunlockedindex]);
        }
    }


    public void PopulatePowerUI(SkillData skill)
    {
        POWER_UI pui = uiPowers[(int)skill.wheelPosition];

        pui.slotImage = slots[(int)skill.wheelPosition];
        pui.gameObject = pui.slotImage.gameObject;
        pui.skill = skill;

        pui.slotImage.sprite = skill.symbol;

        // Slots 0 to 2 get the Shinigami idle tint, and slots 3 to 5 the Yurei tint.
        if ((int)pui.skill.wheelPosition < 3)
        {
            pui.colorOff = colorShinigami;
        }
        else
        {
            pui.colorOff = colorYurei;
        }

        pui.colorOn = Color.white;

        if (!pui.skill.unlocked)
        {
            pui.slotImage.color = colorDisabled;
        }
        else
        {
            pui.slotImage.color = pui.colorOff;
        }

    }

    /// <summary>
    /// Re-applies the locked or idle tint to every slot. ShowPowerWheel calls it so that skills
    /// unlocked since Init appear without a rebuild.
    /// </summary>
    public void Reload()
    {
        for(int i = 0; i < uiPowers.Length; i++)
        {
            POWER_UI pui = uiPowers[i];

            if (!pui.skill.unlocked)
            {
                pui.slotImage.color = colorDisabled;
            }
            else
            {
                pui.slotImage.color = pui.colorOff;
            }
        }
    }

    void Update()
    {
        if (gm == null)
        {
            return;
        }

        // Outside game scenes the wheel is only faded out; the isOpen state is left untouched.
        if (!gm.levelState.currentSceneData.isGameScene)
        {
            canvasGroupTools.SetDesiredAlpha(0f);
            return;
        }

        // Falls back to finding the player's ShadowSystemsController when Init has not supplied
        // one, and skips the frame if it is not found.
        if (shadowSystem == null)
        {
            GameObject pl = MonoSingleton<GameManager>.instance.GetPlayer();
            if (pl == null)
                return;

            shadowSystem = pl.GetComponent<ShadowSystemsController>();
            if (shadowSystem == null)
            {
                return;
            }
        }

        if (shadowSystem.selectingTechnique)
        {
            if (!isOpen)
            {
                isOpen = true;
                ShowPowerWheel();

                MonoSingleton<AudioManager>.instance.PostEvent("UI/PowerWheel/Open");
                MonoSingleton<AudioManager>.instance.PostEvent("Game/Pause");
                MonoSingleton<AudioManager>.instance.m_mixerManager.SetPowerScrollEffect(true);
            }

            // Multiplayer cannot pause time, so instead the player's motion is zeroed every frame
            // while the wheel is open.
            if (gm.GetIsMultiplayer())
            {
                ChosingShadowPowerMulti();
            }
            else
            {
                gm.SetTimeScalePause(true);
            }
            ShadowPowerSelector();
            // Rotates the cursor by the negated clockwise angle, because a positive z rotation in
            // Unity turns counter-clockwise.
            cursorRect.rotation = Quaternion.Euler(0f, 0f, angle);
        }
        else
        {
            if (isOpen)
            {
                isOpen = false;
                HidePowerWheel();

                if (!gm.GetIsMultiplayer())
                {
                    gm.SetTimeScalePause(false);
                }

                MonoSingleton<AudioManager>.instance.PostEvent("UI/PowerWheel/Close");
                MonoSingleton<AudioManager>.instance.PostEvent("Game/Resume");
                MonoSingleton<AudioManager>.instance.m_mixerManager.SetPowerScrollEffect(false);
            }
        }
    }

    public void ChosingShadowPowerMulti()
    {
        PlayerController pc = shadowSystem.playerController;

        pc.SetSprinting(false);
        pc.speed = 0f;
        pc.motion = Vector3.zero;
        pc.animator.SetFloat("Speed", 0f);
        pc.animator.SetBool("Sprint", false);
    }

    public void ShadowPowerSelector()
    {

        // Camera and move input are summed, so either stick, or the mouse, can steer the cursor.
        Vector2 inputdir = gm.playerInput.CamMove.Vector;
        inputdir += gm.playerInput.Move.Vector;
        float moveSpeed = powerWheelSpeedJoystick;
        if (gm.playerInput.LastInputType != BindingSourceType.DeviceBindingSource)
            moveSpeed = powerWheelSpeedMouse;

        // Unscaled delta time keeps steering working while single player has time paused. For
        // example, a full stick right at 40 units per second and 0.016 s frames adds 0.64 per
        // frame, so the vector reaches the magnitude cap of 2 in about four frames.
        powerWheelDirection += inputdir * Time.unscaledDeltaTime * moveSpeed;
        powerWheelDirection = Vector2.ClampMagnitude(powerWheelDirection, 2f);

        ShadowSystemsController.ShadowTechnique tech = shadowSystem.selectedShadowTechnique;

        // A zero vector, before any input, keeps the current technique.
        if (powerWheelDirection.magnitude != 0)
        {
            // Vector2.Angle gives only 0 to 180 degrees; a positive cross product z means the
            // vector lies left of up, so the angle is mirrored to give a clockwise angle from 0 to
            // 360. For example, (1,0) gives 90 and (-1,0) gives 270.
            powerWheelAngle = Vector2.Angle(Vector2.up, powerWheelDirection);
            Vector3 cross = Vector3.Cross(Vector2.up, powerWheelDirection);
            if (cross.z > 0)
                powerWheelAngle = 360 - powerWheelAngle;
            angle = -powerWheelAngle;

            if (powerWheelAngle < 0)
                powerWheelAngle = 360f + powerWheelAngle;

            if (powerWheelAngle >= 360)
            {
                powerWheelAngle = 0;
            }

            // The clockwise angle is split into 60-degree sectors: 90 degrees gives index 1, and
            // 270 gives index 4.
            int index = (int)(powerWheelAngle / 60f);
            Mathf.Clamp(index, 0, 5);

            currentWheelPosition = (SkillData.WheelPosition)index;
            tech = shadowSystem.powerWheel[(int)currentWheelPosition];
        }

        // The technique changes only when the sector maps to a different technique, so holding
        // still does not reselect it or replay the scroll sound.
        if (tech != shadowSystem.selectedShadowTechnique)
        {
            shadowSystem.SelectTechnique(tech);
            SelectPowerInWheel(currentWheelPosition);
        }

    }

    /// <summary>
    /// A locked slot counts as no selection: the previous highlight is undone and the info panel is
    /// blanked.
    /// </summary>
    public void SelectPowerInWheel(SkillData.WheelPosition pos, bool playSFX = true)
    {
        POWER_UI pui = uiPowers[(int)pos];

        if (pui == null || pui.slotImage == null)
            return;

        if (!pui.skill.unlocked)
        {
            pui = null;
        }

        // Re-selecting the current power returns early, so its tweens and sound are not restarted.
        if (selectedPower == pui)
            return;

        // The scroll sound plays only when landing on an unlocked power. Init passes false so the
        // initial selection is silent.
        if (playSFX && pui != null)
        {
            MonoSingleton<AudioManager>.instance.PostEvent("UI/PowerWheel/Scroll");
        }

        UnselectCurrentPower();
        selectedPower = pui;

        if (selectedPower == null)
        {
            SelectPowerInWheelEmpty();
            return;
        }

        selectedPower.slotImage.sprite = selectedPower.skill.symbol;
        // SetUpdate(true) makes the highlight tweens run on unscaled time, so they still animate
        // while single-player time is paused.
        selectedPower.slotImage.DOColor(selectedPower.colorOn, 0.25f).SetUpdate<Tweener>(true);
        selectedPower.gameObject.GetComponent<RectTransform>().DOScale(1.3f, 0.25f).SetUpdate<Tweener>(true);

        selectedImage.sprite = selectedPower.skill.symbol;
        selectedImage.color = selectedPower.colorOff;
        selectedText.text = selectedPower.skill.GetTranslatedName().ToUpper();
        selectedTextDescription.text = selectedPower.skill.GetTranslatedDescription();
    }

    /// <summary>
    /// Clears the info panel by making the image fully transparent and emptying both texts.
    /// </summary>
    public void SelectPowerInWheelEmpty()
    {

        selectedImage.sprite = null;
        selectedImage.color = new Color(1, 1f, 1f, 0f);
        selectedText.text = "";
        selectedTextDescription.text = "";

    }

    /// <summary>
    /// Reverses the highlight tweens back to the idle tint and scale 1, tolerating a missing
    /// selection.
    /// </summary>
    public void UnselectCurrentPower()
    {
        if (selectedPower == null || selectedPower.slotImage == null)
            return;

        selectedPower.slotImage.DOColor(selectedPower.colorOff, 0.25f).SetUpdate<Tweener>(true);
        selectedPower.gameObject.GetComponent<RectTransform>().DOScale(1f, 0.25f).SetUpdate<Tweener>(true);
    }

    public void ShowPowerWheel()
    {
        Reload();
        canvasGroupTools.SetDesiredAlpha(1f);
    }

    public void HidePowerWheel()
    {
        canvasGroupTools.SetDesiredAlpha(0f);
    }

    public bool IsOpen()
    {
        return isOpen;
    }
}
