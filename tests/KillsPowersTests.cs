using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game behind the first scene's start, as the stealth kill, shadow power and boss tests
/// need it: a fresh run, the skill database the asset would hold, and the player character.
/// </summary>
static class PowersScene
{
    public static string FreshRun(string name)
    {
        string dir = Path.Combine(Path.GetTempPath(), "powers-tests", name + "-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        GameProcess.New();
        PlayerLoopDriver.SetDataFolders(dir, dir);
        Program.BuildFirstScene();
        PlayerLoopDriver.Frame();
        return dir;
    }

    /// <summary>
    /// The skill database asset: the six wheel powers with their places, Shinen's upgrade needing
    /// Shinen, and the shadow leap unlocked from the start. GameData loads the save with it.
    /// </summary>
    public static GameData LoadSkills()
    {
        SkillDatabase db = ScriptableObject.CreateInstance<SkillDatabase>();
        Power(db, SkillData.SkillID.KUNAI, SkillData.ShadowPowerID.Kunai, SkillData.WheelPosition.NorthEast);
        Power(db, SkillData.SkillID.SHINEN, SkillData.ShadowPowerID.Shinen, SkillData.WheelPosition.East);
        Power(db, SkillData.SkillID.KUROSUNA, SkillData.ShadowPowerID.Kurosuna, SkillData.WheelPosition.SouthEast);
        Power(db, SkillData.SkillID.VISION, SkillData.ShadowPowerID.Karasu, SkillData.WheelPosition.SouthWest);
        Power(db, SkillData.SkillID.KAGE, SkillData.ShadowPowerID.Kage, SkillData.WheelPosition.West);
        Power(db, SkillData.SkillID.SAKKAKU, SkillData.ShadowPowerID.Sakkaku, SkillData.WheelPosition.NorthWest);
        db.FindItem(SkillData.SkillID.SHINEN_2).requirements.Add(SkillData.SkillID.SHINEN);
        db.FindItem(SkillData.SkillID.SHINEN_2).unlockCost = 2;
        db.FindItem(SkillData.SkillID.SHADOW_LEAP).unlocked = true;
        GameData data = MonoSingleton<GameManager>.instance.data;
        data.skillDatabase = db;
        data.LoadSavedData();
        return data;
    }

    static void Power(SkillDatabase db, SkillData.SkillID id, SkillData.ShadowPowerID power, SkillData.WheelPosition place)
    {
        SkillData s = db.FindItem(id);
        s.isShadowPower = true;
        s.shadowPowerID = power;
        s.wheelPosition = place;
        s.kiMaxUses = 2;
        // The term table's English name and description of the power.
        I2.Loc.LocalizationManager.Sources[0].AddTerm(SkillData.LocIdName + id).Languages[0] = power.ToString();
        I2.Loc.LocalizationManager.Sources[0].AddTerm(SkillData.LocIdDescription + id).Languages[0] = "The " + power + " technique.";
    }

    /// <summary>
    /// The player character "Aragami" with the given extra components; it wakes once all are on.
    /// </summary>
    public static GameObject Player(params Type[] more)
    {
        GameObject player = new GameObject("Aragami");
        player.SetActive(false);
        player.tag = "Player";
        player.layer = LayerMask.NameToLayer("_col_player");
        CharacterController body = player.AddComponent<CharacterController>();
        body.center = Vector3.up * 0.9f;
        body.height = 1.8f;
        player.AddComponent<Animator>();
        Transform eyes = new GameObject("Eyes").transform;
        eyes.SetParent(player.transform);
        eyes.localPosition = new Vector3(0f, 1.6f, 0f);
        player.AddComponent<PlayerController>().boneEyes = eyes;
        player.AddComponent<ShadowSystemsController>();
        foreach (Type t in more)
        {
            player.AddComponent(t);
        }
        player.SetActive(true);
        MonoSingleton<GameManager>.instance.players[0] = player;
        return player;
    }

    /// <summary>
    /// The level's pathfinding and an enemy as its prefab holds it (body, animator, head, bones,
    /// the "AI" rig with its main vision, the perception UI), facing +Z at pos. It wakes when
    /// activated; its Start, on the next frame, registers it in the level.
    /// </summary>
    public static EnemyDataScript Enemy<T>(string name, Vector3 pos, Action<T> parts = null) where T : EnemyController
    {
        if (UnityEngine.Object.FindObjectOfType<Pathfinding.AstarPath>() == null)
        {
            MonoSingleton<LevelState>.instance.Init(true, true);
            new GameObject("AstarPath").AddComponent<Pathfinding.AstarPath>();
        }
        return EnemyScene.Enemy<T>(name, pos, null, 1, c =>
        {
            CharacterController body = c.GetComponent<CharacterController>();
            body.center = Vector3.up;
            body.height = 2f;
            c.gameObject.AddComponent<AudioEnemyManager>();
            if (c is WarriorController w)
            {
                // The weapon's colliders are on a layer of their own, not the level's geometry.
                w.swordHitBox.layer = LayerMask.NameToLayer("_col_weapon");
                w.sword.layer = w.swordHitBox.layer;
            }
            if (parts != null)
            {
                parts(c);
            }
        });
    }

    /// <summary>
    /// The HUD's interaction bar with its slot prefab, in a game scene (the bar hides elsewhere);
    /// made after the level's enemies, whose first one starts the level state.
    /// </summary>
    public static UI_Interaction_Bar InteractionBar()
    {
        GameManager gm = MonoSingleton<GameManager>.instance;
        gm.levelState.currentSceneData = new MySceneData { id = 5, sceneName = "Level_1-1", isGameScene = true };
        return WorldScene.InteractionBar();
    }

    /// <summary>
    /// A square floor of the given size whose top is at centre.
    /// </summary>
    public static void Floor(Vector3 centre, float size)
    {
        GameObject floor = new GameObject("Floor", typeof(BoxCollider));
        floor.transform.position = centre + Vector3.down * 0.1f;
        floor.transform.localScale = new Vector3(size, 0.2f, size);
    }

    /// <summary>
    /// Whether the run has sent the achievement (each one is sent once a run).
    /// </summary>
    public static bool Achieved(GameManager.ACHIEVEMENTS a)
    {
        bool[] done = (bool[])typeof(GameManager).GetField("achievementsTriggered", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MonoSingleton<GameManager>.instance);
        return done != null && done[(int)a];
    }
}

/// <summary>
/// Shadow powers and skills (unlock trigger, skill tree, power wheel, skill screen icons, shadow orbs, skill scrolls, Shinen).
/// </summary>
public class ShadowPowersTests
{
    [Fact]
    public void UnlockTriggerSavesTheSkillAndThePowerWheelSelectsIt()
    {
        PowersScene.FreshRun("unlock");
        GameData data = PowersScene.LoadSkills();
        GameObject player = PowersScene.Player();
        TriggerUnlockSkill trigger = new GameObject("TriggerUnlockShinen", typeof(BoxCollider)).AddComponent<TriggerUnlockSkill>();
        trigger.skillID = SkillData.SkillID.SHINEN;
        PlayerLoopDriver.Frame();

        GameProcess.Raise(trigger, "OnTriggerEnter", player.GetComponent<CharacterController>());
        PlayerLoopDriver.Frame();

        Assert.True(data.gameSkillTree.IsUnlocked(SkillData.SkillID.SHINEN));

        UI_PowerWheel wheel = PowerWheel();
        ShadowSystemsController shadows = player.GetComponent<ShadowSystemsController>();
        wheel.Init(shadows);

        Assert.Equal(SkillData.ShadowPowerID.Shinen, shadows.selectedShadowTechnique.GetPowerID());
        Assert.Equal(2, shadows.selectedShadowTechnique.uses);
        Assert.Equal(SkillData.SkillID.SHINEN, wheel.selectedPower.skill.skillID);
        Assert.Equal("SHINEN", wheel.selectedText.text);
        Assert.Equal(wheel.colorDisabled, wheel.slots[(int)SkillData.WheelPosition.NorthEast].color);

        // The unlock was written to the save: the next start reads it back.
        data.LoadSavedData();
        Assert.True(data.gameSkillTree.IsUnlocked(SkillData.SkillID.SHINEN));
        Assert.False(data.gameSkillTree.IsUnlocked(SkillData.SkillID.KUNAI));
    }

    /// <summary>
    /// The HUD's power wheel with its six slots, cursor and preview.
    /// </summary>
    internal static UI_PowerWheel PowerWheel()
    {
        GameObject wheelObject = new GameObject("UI_PowerWheel", typeof(CanvasGroup), typeof(CanvasGroupTools));
        UI_PowerWheel wheel = wheelObject.AddComponent<UI_PowerWheel>();
        wheel.slots = new Image[6];
        for (int i = 0; i < 6; i++)
        {
            wheel.slots[i] = new GameObject("Slot" + i, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        }
        wheel.cursorRect = new GameObject("Cursor", typeof(RectTransform)).GetComponent<RectTransform>();
        wheel.selectedImage = new GameObject("Selected", typeof(Image)).GetComponent<Image>();
        wheel.selectedText = new GameObject("Name", typeof(Text)).GetComponent<Text>();
        wheel.selectedTextDescription = new GameObject("Description", typeof(Text)).GetComponent<Text>();
        return wheel;
    }

    /// <summary>
    /// A level with the HUD's bar and wheel, the given powers unlocked, guards at the places, the
    /// kill-ready player at the origin (the camera behind it aims at the floor 6 ahead) and that
    /// floor, once everything has started.
    /// </summary>
    static ShadowSystemsController PowersLevel(string name, SkillData.SkillID[] powers, Vector3[] guards)
    {
        PowersScene.FreshRun(name);
        GameData data = PowersScene.LoadSkills();
        foreach (SkillData.SkillID id in powers)
        {
            data.gameSkillTree.UnlockSkill(id);
        }
        for (int i = 0; i < guards.Length; i++)
        {
            PowersScene.Enemy<WarriorController>("Warrior" + i, guards[i]);
        }
        PowersScene.InteractionBar();
        PowerWheel();
        ShadowSystemsController shadows = StealthKillTests.KillReadyPlayer(Vector3.zero).GetComponent<ShadowSystemsController>();
        shadows.energyRecovery = 0f;
        PowersScene.Floor(Vector3.zero, 40f);
        GameProcess.Frames(4);
        return shadows;
    }

    internal static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        PlayerLoopDriver.Frame();
        Input.SetKey(key, false);
        GameProcess.Frames(2);
    }

    [Fact]
    public void WheelKeyPicksShinenWhoseTriggerTakesThreeGuardsOnUsePower()
    {
        Vector3[] places = { new Vector3(2f, 0f, 6f), new Vector3(-2f, 0f, 6f), new Vector3(0f, 0f, 8f) };
        ShadowSystemsController shadows = PowersLevel("wheel-shinen", new[] { SkillData.SkillID.KUNAI, SkillData.SkillID.SHINEN }, places);
        shadows.shinenTriggerPrefab = PlayerLoopDriver.CreatePrefab("ShinenTrigger", typeof(SphereCollider), typeof(ShinenTrigger));
        shadows.shinenTriggerPrefab.GetComponent<ShinenTrigger>().explosionPrefab = PlayerLoopDriver.CreatePrefab("ShinenExplosion");
        GameManager gm = MonoSingleton<GameManager>.instance;
        UI_PowerWheel wheel = gm.GetPowerWheelUI();
        ShadowSystemsController.ShadowTechnique shinen = shadows.powerWheel[(int)SkillData.WheelPosition.East];
        // The player's start readied the wheel with the first power.
        Assert.Equal(SkillData.ShadowPowerID.Kunai, shadows.selectedShadowTechnique.GetPowerID());

        // Held, the wheel key opens the wheel and stops time; the stick to the right picks Shinen.
        Input.SetKey(KeyCode.D, true);
        Input.SetKey(KeyCode.Q, true);
        GameProcess.Frames(3);
        Assert.True(wheel.IsOpen());
        Assert.Equal(0f, Time.timeScale);
        Input.SetKey(KeyCode.D, false);
        Press(KeyCode.Q);
        Assert.False(wheel.IsOpen());
        Assert.Equal(1f, Time.timeScale);
        Assert.Same(shinen, shadows.selectedShadowTechnique);

        // Use Power spawns the trigger where the player aims, for a use and energy.
        Press(KeyCode.E);
        ShinenTrigger trigger = shadows.shinenTriggerSpawned;
        Assert.Equal(0f, trigger.transform.position.y, 3);
        Assert.Equal(5.97f, trigger.transform.position.z, 1);
        Assert.Equal(1, shinen.uses);
        Assert.Equal(1f - shadows.techniqueCost, shadows.energy, 3);

        // The guards that walk in are its victims and the bar offers the throw; Use Power throws it.
        EnemyController[] guards = Array.ConvertAll(new[] { 0, 1, 2 }, i => GameObject.Find("Warrior" + i).GetComponent<EnemyController>());
        foreach (EnemyController g in guards)
        {
            GameProcess.Raise(trigger, "OnTriggerStay", g.GetComponent<CharacterController>());
        }
        PlayerLoopDriver.Frame();
        Assert.Equal(guards, shadows.techniqueVictims);
        Assert.True(gm.GetInteractionBar().ActionActive(gm.playerInput.Power.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.SHINEN));
        Press(KeyCode.E);
        PlayerLoopDriver.Frame();
        Assert.All(guards, g => Assert.True(g.eds.isDead));
        Assert.True(PowersScene.Achieved(GameManager.ACHIEVEMENTS.GOD_EATER));
        Assert.Null(shadows.shinenTriggerSpawned);
        Assert.Equal(1, shinen.uses);
    }

    [Fact]
    public void KunaiKillsTheAimedGuardALeapLandsInShadowAndKageEndsWithTheEnergy()
    {
        ShadowSystemsController shadows = PowersLevel("kunai-leap-kage", new[] { SkillData.SkillID.KUNAI, SkillData.SkillID.KAGE }, new[] { new Vector3(0f, 0f, 3f) });
        GameManager gm = MonoSingleton<GameManager>.instance;
        AssassinationSystemsController assassination = shadows.GetComponent<AssassinationSystemsController>();
        EnemyController guard = assassination.aimedEnemy;
        ShadowSystemsController.ShadowTechnique kunai = shadows.selectedShadowTechnique;
        Assert.Equal("Warrior0", guard.name);
        Assert.True(gm.GetInteractionBar().ActionActive(gm.playerInput.Power.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.KUNAI));

        // Mark marks the aimed guard; Use Power throws the kunai: it dies, heard around it.
        Press(KeyCode.R);
        Assert.True(guard.isMarked);
        Press(KeyCode.E);
        Assert.True(guard.eds.isDead);
        Assert.Equal(1, kunai.uses);
        Assert.Equal(1f - shadows.techniqueCost, shadows.energy, 3);
        Assert.Equal(guard.transform.position, MonoSingleton<aiBlackboard>.instance.decoyPos);

        // The leap, let go, takes the player to the shadowed floor it aims at, for its cost.
        Input.SetMouseButton(1, true);
        PlayerLoopDriver.Frame();
        Assert.True(shadows.playerController.canLeapAndLand);
        Assert.Equal(ShadowSystemsController.HiddenStatus.SHADOWS_NATURAL, shadows.hiddenStatusDestiny);
        Vector3 destiny = shadows.playerController.teleportLocation;
        Input.SetMouseButton(1, false);
        GameProcess.Frames(3, 0.1f);
        Assert.Equal(destiny, shadows.transform.position);
        Assert.Equal(1f - shadows.techniqueCost - shadows.leapCost, shadows.energy, 3);

        // Kage, picked on the wheel's left, hides the player and changes the mix until the energy
        // is spent, even as it comes back.
        Input.SetKey(KeyCode.A, true);
        Input.SetKey(KeyCode.Q, true);
        GameProcess.Frames(3);
        Input.SetKey(KeyCode.A, false);
        Press(KeyCode.Q);
        Press(KeyCode.E);
        Assert.True(shadows.IsKage());
        Assert.Equal(ShadowSystemsController.HiddenStatus.INVISIBLE, shadows.hiddenStatus);
        UnityEngine.Audio.AudioMixer mixer = gm.GetAudioMixer().m_mixer;
        Assert.Equal("KageEffect", mixer.currentSnapshot.name);
        shadows.energyRecovery = 0.1f;
        shadows.energy = 0f;
        PlayerLoopDriver.Frame();
        Assert.False(shadows.IsKage());
        Assert.Equal("Default", mixer.currentSnapshot.name);
    }

    [Fact]
    public void SkillScreenIconBuysASkillOnlyWithItsRequirementAndPoints()
    {
        PowersScene.FreshRun("skillscreen");
        GameData data = PowersScene.LoadSkills();
        GameObject screenObject = new GameObject("UISkillScreen", typeof(CanvasGroup), typeof(CanvasGroupTools));
        UISkillScreen screen = screenObject.AddComponent<UISkillScreen>();
        screen.panelSkills = screenObject.AddComponent<UIPanelSkills>();
        UI_Skill_Unlock icon = new GameObject("Skill_SHINEN_2").AddComponent<UI_Skill_Unlock>();
        icon.skillID = SkillData.SkillID.SHINEN_2;
        icon.imgSkill = new GameObject("Icon", typeof(Image)).GetComponent<Image>();
        PlayerLoopDriver.Frame();
        Assert.Equal(UI_Skill_Unlock.UI_SKILL_STATE.LOCKED, icon.uiSkillState);

        // Two scrolls give two points (the same scroll only once), but Shinen is still locked.
        Assert.True(data.gameSkillTree.ObtainScroll(4, false));
        Assert.False(data.gameSkillTree.ObtainScroll(4, false));
        Assert.True(data.gameSkillTree.ObtainScroll(5, false));
        Assert.Equal(2, data.gameSkillTree.scrollsAvailable);
        screen.EnableUI(true);
        PlayerLoopDriver.Frame();
        Assert.Equal(UI_Skill_Unlock.UI_SKILL_STATE.LOCKED, icon.uiSkillState);
        icon.Unlock();
        Assert.False(data.gameSkillTree.IsUnlocked(SkillData.SkillID.SHINEN_2));

        // With Shinen the upgrade can be bought; buying spends its cost and saves.
        data.gameSkillTree.UnlockSkill(SkillData.SkillID.SHINEN);
        PlayerLoopDriver.Frame(3.1f);
        PlayerLoopDriver.Frame();
        Assert.Equal(UI_Skill_Unlock.UI_SKILL_STATE.CAN_UNLOCK, icon.uiSkillState);
        icon.Unlock();
        Assert.Equal(UI_Skill_Unlock.UI_SKILL_STATE.UNLOCKED, icon.uiSkillState);
        Assert.True(data.gameSkillTree.IsUnlocked(SkillData.SkillID.SHINEN_2));
        Assert.Equal(0, data.gameSkillTree.scrollsAvailable);
        data.LoadSavedData();
        Assert.True(data.gameSkillTree.IsUnlocked(SkillData.SkillID.SHINEN_2));
        Assert.Equal(0, data.gameSkillTree.scrollsAvailable);
        Assert.Equal(2, data.gameSkillTree.scrollsObtained);
    }

    [Fact]
    public void ShadowOrbGrowsOnEnergyThenShrinksAndIsRemoved()
    {
        PowersScene.FreshRun("orb");
        GameManager gm = MonoSingleton<GameManager>.instance;
        ShadowSystemsController shadows = PowersScene.Player().GetComponent<ShadowSystemsController>();
        shadows.energyRecovery = 0f;
        GameObject orbObject = new GameObject("ShadowOrb", typeof(Light));
        orbObject.GetComponent<Light>().range = 0f;
        ShadowOrbScript orb = orbObject.AddComponent<ShadowOrbScript>();
        orb.shadowSystem = shadows;
        orb.direction = 1;

        PlayerLoopDriver.Frame(0.1f);
        Assert.Contains(orbObject, gm.shadowOrbsCreatedList);
        for (int i = 0; i < 2; i++)
        {
            PlayerLoopDriver.Frame(0.1f);
        }
        // Growing 0.5 a frame, it is full size (1.25) on the third frame; each growing frame costs 0.0175.
        Assert.Equal(1.25f, orbObject.GetComponent<Light>().range, 3);
        Assert.Equal(-1, orb.direction);
        Assert.Equal(1f - 3 * 0.0175f, shadows.energy, 0.0001f);

        // 3.75 s slowly down to 0.5, then fast to nothing.
        for (int i = 0; i < 44; i++)
        {
            PlayerLoopDriver.Frame(0.1f);
        }
        Assert.True(orbObject != null);
        for (int i = 0; i < 3; i++)
        {
            PlayerLoopDriver.Frame(0.1f);
        }
        Assert.True(orbObject == null);
        Assert.DoesNotContain(orbObject, gm.shadowOrbsCreatedList);
        Assert.Equal(1f - 3 * 0.0175f, shadows.energy, 0.0001f);
    }
    /// <summary>
    /// The level's HUD parts a scroll reaches: the objective markers' canvas and prefab, and the
    /// event messages.
    /// </summary>
    internal static ObjectiveManager ScrollHud()
    {
        new GameObject("UI_Objectives", typeof(RectTransform)).transform.SetParent(GameObject.Find("CanvasGame").transform);
        UIEventMessage messages = new GameObject("UIEventMessage").AddComponent<UIEventMessage>();
        messages.messageTexts = new TMPro.TextMeshProUGUI[4];
        for (int i = 0; i < 4; i++)
        {
            messages.messageTexts[i] = new GameObject("Message" + i, typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>();
        }
        GameObject marker = PlayerLoopDriver.CreatePrefab("UI_Scroll", typeof(RectTransform), typeof(CanvasGroup), typeof(CanvasGroupTools), typeof(ObjectiveUI));
        ObjectiveDatabase od = ScriptableObject.CreateInstance<ObjectiveDatabase>();
        od.Data.Add(new ObjectiveDatabase.ObjectiveData { id = ObjectiveDatabase.ObjectiveID.DEFAULT, textID = "OBJECTIVES/DEFAULT" });
        GameObject objectives = new GameObject("ObjectiveManager");
        objectives.SetActive(false);
        ObjectiveManager om = objectives.AddComponent<ObjectiveManager>();
        om.objectiveDatabase = od;
        om.uiscrollPrefab = marker;
        objectives.SetActive(true);
        return om;
    }

    static SkillScroll Scroll(int id)
    {
        GameObject go = new GameObject("SkillScroll" + id, typeof(BoxCollider), typeof(MeshRenderer));
        go.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        go.SetActive(false);
        SkillScroll scroll = go.AddComponent<SkillScroll>();
        scroll.scrollID = id;
        scroll.particlesAshes = new GameObject("Ashes", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        scroll.particlesAshes.transform.SetParent(go.transform);
        go.SetActive(true);
        return scroll;
    }

    [Fact]
    public void ScrollHeldHalfASecondGivesAPointOnceAndIsGoneOnTheNextRun()
    {
        PowersScene.FreshRun("scroll");
        GameData data = PowersScene.LoadSkills();
        GameManager gm = MonoSingleton<GameManager>.instance;
        I2.Loc.LocalizationManager.Sources[0].AddTerm("UI/SKILL_POINTS_AVAILABLE").Languages[0] = "Skill points: $";
        GameObject player = PowersScene.Player(typeof(IKControllerEdu), typeof(AudioAragami), typeof(AssassinationSystemsController));
        ObjectiveManager om = ScrollHud();
        UI_Interaction_Bar bar = PowersScene.InteractionBar();
        SkillScroll scroll = Scroll(7);
        PlayerLoopDriver.Frame();
        Assert.False(scroll.IsTriggered());
        Assert.Single(om.scrollUIs);

        // Inside, the hold prompt is offered; a press let go at once does not take the scroll.
        GameProcess.Raise(scroll, "OnTriggerEnter", player.GetComponent<CharacterController>());
        PlayerLoopDriver.Frame(0.1f);
        PlayerLoopDriver.Frame(0.1f);
        Assert.True(bar.ActionActive(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, true));
        Input.SetKey(KeyCode.F, true);
        PlayerLoopDriver.Frame(0.1f);
        Input.SetKey(KeyCode.F, false);
        for (int i = 0; i < 8; i++)
        {
            PlayerLoopDriver.Frame(0.1f);
        }
        Assert.False(scroll.IsTriggered());
        Assert.Equal(0, data.gameSkillTree.scrollsAvailable);

        // Held for half a second: one point, the message with the count, the marker gone, saved.
        Input.SetKey(KeyCode.F, true);
        for (int i = 0; i < 8; i++)
        {
            PlayerLoopDriver.Frame(0.1f);
        }
        Input.SetKey(KeyCode.F, false);
        PlayerLoopDriver.Frame(0.1f);
        Assert.True(scroll.IsTriggered());
        Assert.Equal(1, data.gameSkillTree.scrollsAvailable);
        Assert.Equal("Skill points: 1", gm.GetEventMessageUI().messageTexts[(int)UIEventMessage.EVENT_POSITION.TOP_RIGHT].text);
        Assert.Empty(om.scrollUIs);
        Assert.False(bar.ActionActive(gm.playerInput.Interact.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.INTERACT, true));
        Assert.Contains(Fabric.EventManager.Instance.PostedEvents, e => e.eventName == "ActionEvent/SkillScroll/Get");

        // Pressing again inside gives nothing more.
        Input.SetKey(KeyCode.F, true);
        for (int i = 0; i < 8; i++)
        {
            PlayerLoopDriver.Frame(0.1f);
        }
        Input.SetKey(KeyCode.F, false);
        Assert.Equal(1, data.gameSkillTree.scrollsObtained);

        // The next run reads the save: the same scroll starts taken and dissolved, with no marker.
        data.LoadSavedData();
        SkillScroll again = Scroll(7);
        PlayerLoopDriver.Frame();
        Assert.True(again.IsTriggered());
        Assert.Equal(1f, again.GetComponent<MeshRenderer>().material.GetFloat("_SliceAmount"));
        Assert.Empty(om.scrollUIs);
        Assert.Equal(1, data.gameSkillTree.scrollsAvailable);
    }

    [Fact]
    public void ShinenGathersEnemiesOnlyWhileSelectedAndExplodesOnThrow()
    {
        PowersScene.FreshRun("shinen");
        PowersScene.LoadSkills();
        ShadowSystemsController shadows = PowersScene.Player().GetComponent<ShadowSystemsController>();
        EnemyController a = PowersScene.Enemy<WarriorController>("WarriorA", new Vector3(-20f, 0f, 0f)).enemyController;
        EnemyController b = PowersScene.Enemy<WarriorController>("WarriorB", new Vector3(-25f, 0f, 0f)).enemyController;
        EnemyController c = PowersScene.Enemy<WarriorController>("WarriorC", new Vector3(-30f, 0f, 0f)).enemyController;
        PlayerLoopDriver.Frame();
        PowersScene.Floor(new Vector3(10f, 0f, 10f), 10f);
        GameObject explosion = PlayerLoopDriver.CreatePrefab("ShinenExplosion");
        ShinenTrigger shinen = new GameObject("ShinenTrigger", typeof(SphereCollider)).AddComponent<ShinenTrigger>();
        shinen.transform.position = new Vector3(10f, 0.5f, 10f);
        shinen.explosionPrefab = explosion;
        Assert.Equal(4f, shinen.GetComponent<SphereCollider>().radius);

        // Thrown before the power handed it its owner, it does nothing.
        shinen.ThrowShinen();
        Assert.False(shinen.triggered);

        shinen.SetOwner(shadows);
        shadows.SelectTechnique(shadows.powerWheel[(int)SkillData.WheelPosition.NorthEast]);
        GameProcess.Raise(shinen, "OnTriggerStay", a.GetComponent<CharacterController>());
        Assert.Empty(shinen.enemies);
        shadows.SelectTechnique(shadows.powerWheel[(int)SkillData.WheelPosition.East]);
        GameProcess.Raise(shinen, "OnTriggerStay", a.GetComponent<CharacterController>());
        GameProcess.Raise(shinen, "OnTriggerStay", a.GetComponent<CharacterController>());
        GameProcess.Raise(shinen, "OnTriggerStay", b.GetComponent<CharacterController>());
        GameProcess.Raise(shinen, "OnTriggerStay", shadows.GetComponent<CharacterController>());
        Assert.Equal(new[] { a, b }, shinen.enemies);
        GameProcess.Raise(shinen, "OnTriggerExit", b.GetComponent<CharacterController>());
        Assert.Equal(new[] { a }, shinen.enemies);

        // Three victims: the explosion stands 2 above the ground under it, the black hole 1.3
        // above the trigger, and the achievement is sent.
        shadows.techniqueVictims.AddRange(new[] { a, b, c });
        shinen.ThrowShinen();
        PlayerLoopDriver.Frame(0.1f);
        GameObject boom = GameObject.Find("ShinenExplosion(Clone)");
        Assert.NotNull(boom);
        Assert.Equal(new Vector3(10f, 2f, 10f), boom.transform.position);
        Assert.Equal(new Vector3(10f, 1.8f, 10f), MonoSingleton<aiBlackboard>.instance.blackHolePos);
        Assert.True(PowersScene.Achieved(GameManager.ACHIEVEMENTS.GOD_EATER));
        Assert.Empty(shadows.techniqueVictims);
        Assert.Empty(shinen.enemies);

        // Once thrown it gathers no more.
        GameProcess.Raise(shinen, "OnTriggerStay", b.GetComponent<CharacterController>());
        Assert.Empty(shinen.enemies);
    }
}

/// <summary>
/// Stealth kills (AssassinationSystemsController, StealthKillDatabase, CheckSilentKillBehaviour, SilentKillBehaviour) count in score and stats.
/// </summary>
public class StealthKillTests
{
    internal static AssassinationSystemsController KillReadyPlayer(Vector3 position)
    {
        GameManager gm = MonoSingleton<GameManager>.instance;
        gm.GetMainCamera().AddComponent<CameraController>();
        GameObject messages = new GameObject("UIEventMessage");
        UIEventMessage eventMessage = messages.AddComponent<UIEventMessage>();
        eventMessage.scoreText = new GameObject("Score", typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>();
        eventMessage.scoreReasonText = new GameObject("Reason", typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>();
        new GameObject("Subtitles", typeof(CanvasGroup), typeof(CanvasGroupTools), typeof(SubtitleScript));

        GameObject player = PowersScene.Player(typeof(IKControllerEdu), typeof(AudioAragami), typeof(AssassinationSystemsController));
        player.transform.position = position;

        // The kill database asset: one ground kill from behind a common enemy.
        StealthKillDatabase kills = ScriptableObject.CreateInstance<StealthKillDatabase>();
        StealthKillData back = kills.AddNewItem();
        back.name = "KillBack";
        back.animationName = "KillBack";
        back.killType = Constants.KillTypes.Base;
        back.enemyType = Constants.EnemyTypes.Base;
        back.animationId = 3;
        back.enabled = true;
        back.killTranform.position = new Vector3(0f, 0f, -1f);
        back.killTranform.rotation = Quaternion.identity;
        AssassinationSystemsController assassination = player.GetComponent<AssassinationSystemsController>();
        assassination.stealthKillDatabase = kills;
        return assassination;
    }

    [Fact]
    public void AssassinateBehindAnEnemyKillsItAndCountsTheKill()
    {
        PowersScene.FreshRun("kill");
        GameData data = PowersScene.LoadSkills();
        GameManager gm = MonoSingleton<GameManager>.instance;
        EnemyDataScript enemy = PowersScene.Enemy<WarriorController>("Warrior", Vector3.zero);
        AssassinationSystemsController assassination = KillReadyPlayer(new Vector3(0f, 0f, -1.2f));
        PlayerLoopDriver.Frame();
        PlayerLoopDriver.Frame();

        Assert.Contains(enemy, gm.levelState.aliveEnemies);
        Assert.Same(enemy.gameObject, assassination.targetEnemies[1].victim);

        Input.SetKey(KeyCode.Space, true);
        PlayerLoopDriver.Frame();
        Animator animator = assassination.GetComponent<Animator>();
        new CheckSilentKillBehaviour().OnStateUpdate(animator, new AnimatorStateInfo(), 0);

        Assert.True(enemy.isDead);
        Assert.True(assassination.playerController.killing);
        Assert.Equal(3, animator.GetInteger("KillSelector"));
        Assert.Equal((int)Constants.KillTypes.Base, animator.GetInteger("TypeKill"));
        Assert.Equal(100, gm.levelState.currentLevelStats.tempScore);
        Assert.Equal(1, data.save.gameStats.globalStats.total_kills);
        Assert.Equal("Stealth Kill", UnityEngine.Object.FindObjectOfType<UIEventMessage>().scoreReasonText.text);
    }

    [Fact]
    public void TwoGuardsAreKilledOneAfterTheOtherTheSecondHearsTheFirstAndThePlayerWalksBetweenAndAfter()
    {
        PowersScene.FreshRun("twokills");
        PowersScene.LoadSkills();
        EnemyDataScript first = PowersScene.Enemy<WarriorController>("Warrior", new Vector3(0f, 0f, 3f));
        EnemyDataScript second = PowersScene.Enemy<WarriorController>("Warrior2", new Vector3(5f, 0f, 3f));
        AssassinationSystemsController assassination = KillReadyPlayer(new Vector3(0f, 0f, 1.8f));
        PlayerController pc = assassination.playerController;
        PowersScene.Floor(Vector3.zero, 40f);
        GameProcess.Frames(2);

        foreach (EnemyDataScript victim in new[] { first, second })
        {
            Assert.Same(victim.gameObject, assassination.targetEnemies[1].victim);
            Input.SetKey(KeyCode.Space, true);
            PlayerLoopDriver.Frame();
            Input.SetKey(KeyCode.Space, false);
            new CheckSilentKillBehaviour().OnStateUpdate(pc.animator, new AnimatorStateInfo(), 0);
            Assert.True(victim.isDead);

            // The kill's sub-state machine plays out; then D held walks the player 5 m to the right.
            KillsBehaviour kills = new KillsBehaviour();
            kills.OnStateMachineEnter(pc.animator, 0);
            GameProcess.Frames(20);
            if (victim == first)
            {
                // The other guard, 5 m away, heard the kill.
                Assert.True(second.event_noise);
                Assert.Equal(first.transform.position, second.eventSoundPos);
            }
            kills.OnStateMachineExit(pc.animator, 0);
            Vector3 before = pc.transform.position;
            Input.SetKey(KeyCode.D, true);
            for (int i = 0; i < 40; i++)
            {
                PlayerLoopDriver.Frame(5f / 3.5f / 40f);
                new UpdateMotionBehaviour().OnStateUpdate(pc.animator, new AnimatorStateInfo(), 0);
            }
            Input.SetKey(KeyCode.D, false);
            Assert.Equal(5f, pc.transform.position.x - before.x, 1);
            PlayerLoopDriver.Frame();
        }
        Assert.Equal(2, MonoSingleton<GameManager>.instance.data.save.gameStats.globalStats.total_kills);
    }

    static void Kill(StealthKillDatabase kills, string name, Constants.KillTypes type, int id)
    {
        StealthKillData k = kills.AddNewItem();
        k.name = name;
        k.animationName = name;
        k.killType = type;
        k.enemyType = Constants.EnemyTypes.Base;
        k.animationId = id;
        k.enabled = true;
        k.killTranform.position = new Vector3(0f, 0f, -1f);
        k.killTranform.rotation = Quaternion.identity;
    }

    [Fact]
    public void HoldingAssassinateMakesAShadowKillAndATapAGroundKill()
    {
        foreach (bool hold in new[] { true, false })
        {
            PowersScene.FreshRun("shadowkill");
            GameData data = PowersScene.LoadSkills();
            data.gameSkillTree.UnlockSkill(SkillData.SkillID.SHADOW_KILL);
            GameManager gm = MonoSingleton<GameManager>.instance;
            EnemyDataScript enemy = PowersScene.Enemy<WarriorController>("Warrior", Vector3.zero);
            UI_Interaction_Bar bar = PowersScene.InteractionBar();
            AssassinationSystemsController assassination = KillReadyPlayer(new Vector3(0f, 0f, -1.2f));
            Kill(assassination.stealthKillDatabase, "ShadowKill", Constants.KillTypes.Shadow, 7);
            ShadowSystemsController shadows = assassination.GetComponent<ShadowSystemsController>();
            PlayerLoopDriver.Frame();
            PlayerLoopDriver.Frame();
            PlayerLoopDriver.Frame();

            // Behind a common enemy the bar offers the ground kill and, with the skill, the held shadow kill.
            Assert.Same(enemy.gameObject, assassination.targetEnemies[1].victim);
            Assert.True(bar.ActionActive(gm.playerInput.Assassinate.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.KILL_GROUND));
            Assert.True(bar.ActionActive(gm.playerInput.Assassinate.Name, UI_Interaction_Bar.INTERACTIVE_ACTION.KILL_SHADOW, true));
            ShadowSystemsController.ShadowTechnique shinen = shadows.powerWheel[(int)SkillData.WheelPosition.East];
            shinen.uses = 0;

            Input.SetKey(KeyCode.Space, true);
            PlayerLoopDriver.Frame(0.1f);
            Animator animator = assassination.GetComponent<Animator>();
            new CheckSilentKillBehaviour().OnStateUpdate(animator, new AnimatorStateInfo(), 0);
            Assert.False(enemy.isDead);
            if (!hold)
            {
                Input.SetKey(KeyCode.Space, false);
            }
            for (int i = 0; i < 12; i++)
            {
                PlayerLoopDriver.Frame(0.1f);
            }

            Assert.True(enemy.isDead);
            if (hold)
            {
                Assert.Equal((int)Constants.KillTypes.Shadow, animator.GetInteger("TypeKill"));
                Assert.Equal(125, gm.levelState.currentLevelStats.tempScore);
                Assert.Equal("Shadow Kill", UnityEngine.Object.FindObjectOfType<UIEventMessage>().scoreReasonText.text);
                Assert.True(PowersScene.Achieved(GameManager.ACHIEVEMENTS.THE_DARKNESS));
                Assert.Equal(1, shinen.uses);
            }
            else
            {
                Assert.Equal((int)Constants.KillTypes.Base, animator.GetInteger("TypeKill"));
                Assert.Equal(3, animator.GetInteger("KillSelector"));
                Assert.Equal(100, gm.levelState.currentLevelStats.tempScore);
                Assert.False(PowersScene.Achieved(GameManager.ACHIEVEMENTS.THE_DARKNESS));
                Assert.Equal(0, shinen.uses);
            }
            Input.SetKey(KeyCode.Space, false);
        }
    }

    [Fact]
    public void ChainedKillMarksTheNextVictimThenKillsItOnceOnAssassinate()
    {
        PowersScene.FreshRun("multikill");
        PowersScene.LoadSkills();
        GameManager gm = MonoSingleton<GameManager>.instance;
        EnemyDataScript first = PowersScene.Enemy<WarriorController>("Warrior", Vector3.zero);
        EnemyDataScript second = PowersScene.Enemy<WarriorController>("Warrior2", new Vector3(2.5f, 0f, 0f));
        AssassinationSystemsController assassination = KillReadyPlayer(new Vector3(0f, 0f, -1.2f));
        PlayerLoopDriver.Frame();
        PlayerLoopDriver.Frame();
        Input.SetKey(KeyCode.Space, true);
        PlayerLoopDriver.Frame();
        Animator animator = assassination.GetComponent<Animator>();
        new CheckSilentKillBehaviour().OnStateUpdate(animator, new AnimatorStateInfo(), 0);
        Assert.True(first.isDead);
        Input.SetKey(KeyCode.Space, false);
        PlayerLoopDriver.Frame();

        // The kill animation's state: entering clears MultiKill; while clear nothing happens.
        SilentKillBehaviour state = new SilentKillBehaviour();
        state.OnStateEnter(animator, new AnimatorStateInfo(), 0);
        state.OnStateUpdate(animator, new AnimatorStateInfo(), 0);
        Assert.False(state.reflexMode);
        Assert.False(second.isDead);

        // The animation raises MultiKill: the next victim in reach is marked, time slows.
        animator.SetBool("MultiKill", true);
        state.OnStateUpdate(animator, new AnimatorStateInfo(), 0);
        Assert.True(state.reflexMode);
        Assert.Same(second.gameObject, assassination.targetEnemies[1].victim);
        Assert.Equal(0.2f, Time.timeScale, 3);
        state.OnStateUpdate(animator, new AnimatorStateInfo(), 0);
        Assert.False(second.isDead);

        // Assassinate kills it once as a Base kill; time is back to normal.
        Input.SetKey(KeyCode.Space, true);
        PlayerLoopDriver.Frame();
        state.OnStateUpdate(animator, new AnimatorStateInfo(), 0);
        Assert.True(state.multiKill);
        Assert.True(second.isDead);
        Assert.Equal(200, gm.levelState.currentLevelStats.tempScore);
        Assert.True(PowersScene.Achieved(GameManager.ACHIEVEMENTS.WOMBO_COMBO));
        Assert.Equal(1f, Time.timeScale, 3);

        // Leaving the state resets it for the next entry.
        state.OnStateExit(animator, new AnimatorStateInfo(), 0);
        Assert.False(state.multiKill);
        Assert.False(state.reflexMode);
        Assert.False(animator.GetBool("MultiKill"));
    }
}

/// <summary>
/// Boss fights; Hikaru's fight moves on a phase per hit taken, Yami's counts hits by technique.
/// </summary>
public class BossFightTests
{
    [Fact]
    public void HikaruMovesToTheNextPhaseOnEachHitAndSummonsMoreSpheres()
    {
        PowersScene.FreshRun("hikaru");
        PowersScene.Player(typeof(IKControllerEdu), typeof(AudioAragami), typeof(AssassinationSystemsController));
        EnemyDataScript eds = PowersScene.Enemy<HikaruController>("Hikaru", new Vector3(0f, 0f, 5f), EnemyScene.HikaruParts);
        HikaruController hikaru = (HikaruController)eds.enemyController;
        PlayerLoopDriver.Frame();
        Assert.True(eds.IsBoss());
        Assert.Equal(0, hikaru.numOfHits);

        // Phase 0 needs one sphere alive, phase 1 two, phase 2 four; after three hits no more.
        int[] needed = { 1, 2, 4 };
        for (int hit = 0; hit < 3; hit++)
        {
            hikaru.numOfCurrentLightSpheres = needed[hit] - 1;
            Assert.False(hikaru.CheckNumOfCurrentLightSpheres());
            hikaru.numOfCurrentLightSpheres = needed[hit];
            Assert.True(hikaru.CheckNumOfCurrentLightSpheres());

            // The rear hit's animation event.
            hikaru.numOfCurrentLightSpheres = 0;
            hikaru.gameObject.SendMessage("CreateShadowInHikaruBase", 10f);
            Assert.Equal(hit + 1, hikaru.numOfHits);
            Assert.True(hikaru.hitRear);
        }
        hikaru.numOfCurrentLightSpheres = 0;
        Assert.True(hikaru.CheckNumOfCurrentLightSpheres());
    }
    /// <summary>
    /// The final arena as its scene holds it: the boss manager with its three last-hit anchors and
    /// the last cinematic, eight ground nav points 12 units around the centre, the dialogue lines
    /// the fight speaks, and Yami with her prefab's parts.
    /// </summary>
    static YamiBossFight YamiArena()
    {
        GameManager gm = MonoSingleton<GameManager>.instance;
        ConversationsDatabase db = ScriptableObject.CreateInstance<ConversationsDatabase>();
        ConversationSet final = db.AddNewItem(ConversationSet.Conversation_Category.Level11);
        final.name = "F";
        foreach (string n in new[] { "21", "22", "23", "24" })
        {
            ConversationData c = final.AddNewItem();
            c.name = n;
            c.lines.Add(new ConversationData.D_Line { lineId = "DIALOG/F_" + n });
        }
        ConversationSet enemies = db.AddNewItem(ConversationSet.Conversation_Category.Enemies);
        for (int i = 0; i <= (int)Constants.SuspectTriggerTypes.YAMI_ST_AGAIN; i++)
        {
            enemies.AddNewItem().lines.Add(new ConversationData.D_Line { lineId = "DIALOG/ENEMY_" + i });
        }
        gm.conversationsDatabase = db;
        GameObject subtitles = new GameObject("Subtitles", typeof(CanvasGroup), typeof(CanvasGroupTools));
        subtitles.AddComponent<SubtitleScript>().subtitleText = new GameObject("Text", typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>();
        ShadowPowersTests.ScrollHud();

        EnemyDataScript eds = PowersScene.Enemy<YamiController>("Yami", Vector3.zero, y =>
        {
            y.feetShadowOrb = new GameObject("FeetOrb").AddComponent<Light>();
            y.feetShadowOrb.transform.SetParent(y.transform);
            y.eyesStand = new GameObject("EyesStand").transform;
            y.eyesStand.SetParent(y.transform);
            y.eyesCrouched = new GameObject("EyesCrouched").transform;
            y.eyesCrouched.SetParent(y.transform);
            GameObject shield = new GameObject("ShieldInstantiator");
            shield.SetActive(false);
            shield.transform.SetParent(y.transform);
            y.shieldInstantiator = shield.AddComponent<InstantiatorScript>();
            y.shieldInstantiator.prefab = PlayerLoopDriver.CreatePrefab("AreaAttack", typeof(YamiAreaAttackController));
            shield.SetActive(true);
            y.shadowLeapFxGO = PlayerLoopDriver.CreatePrefab("ShadowLeapFx", typeof(ShadowLeapController_particles));
            y.particlesNoisePrefab = PlayerLoopDriver.CreatePrefab("ParticlesNoiseSpeech");
        });

        GameObject arena = new GameObject("Arena");
        arena.SetActive(false);
        GameObject manager = new GameObject("YamiBossFight");
        manager.transform.SetParent(arena.transform);
        YamiBossFight fight = manager.AddComponent<YamiBossFight>();
        fight.YamiGO = eds.gameObject;
        fight.YamiNavPointsGO = new GameObject("YamiNavPoints");
        fight.YamiNavPointsGO.transform.SetParent(arena.transform);
        for (int i = 0; i < 8; i++)
        {
            GameObject point = new GameObject("NavPoint" + i);
            point.transform.SetParent(fight.YamiNavPointsGO.transform);
            point.transform.position = Quaternion.Euler(0f, i * 45f, 0f) * new Vector3(0f, 0f, 12f);
            YamiNavPoint np = point.AddComponent<YamiNavPoint>();
            np.type = YamiNavPoint.YamiNavPointType.HIGH_DOWN;
            np.YamiRot = new GameObject("YamiRot").transform;
            np.YamiRot.SetParent(point.transform, false);
        }
        fight.lastHitPosHighGO = new GameObject("LastHitHigh");
        fight.lastHitPosHighGO.transform.position = new Vector3(0f, 9f, 0f);
        fight.lastHitPosMidGO = new GameObject("LastHitMid");
        fight.lastHitPosMidGO.transform.position = new Vector3(0f, 6f, 0f);
        fight.lastHitPosLowGO = new GameObject("LastHitLow");
        fight.lastHitPosLowGO.transform.position = new Vector3(2f, 3f, 1f);
        GameObject cine = new GameObject("TriggerCinematicFinal4");
        cine.SetActive(false);
        fight.cine4 = cine.AddComponent<GARRINO_Cinematic2>();
        arena.SetActive(true);
        return fight;
    }

    [Fact]
    public void YamiCountsHitsByTechniqueAndOpensTheLastHitAfterThree()
    {
        PowersScene.FreshRun("yami");
        PowersScene.LoadSkills();
        PowersScene.Player(typeof(IKControllerEdu), typeof(AudioAragami), typeof(AssassinationSystemsController));
        YamiBossFight fight = YamiArena();
        PlayerLoopDriver.Frame();
        YamiController yami = fight.yamiController;
        RAIN.Memory.RAINMemory memory = yami.eds.AI.WorkingMemory;
        Assert.Equal(8, fight.yamiNavPoints.Count);
        Assert.False(fight.IsBossFightStarted());
        Assert.False(yami.eds.BTEnabled);
        Assert.False(fight.cine4.enabled);

        // The opening cinematic starts the fight: her tree runs and she has somewhere to go.
        fight.StartBossFight();
        Assert.True(fight.IsBossFightStarted());
        Assert.True(yami.eds.BTEnabled);
        Assert.NotNull(yami.wanderNavTarget);

        // The tree's flee step picks one of the six nav points furthest from the player as the leap.
        GameObject.FindWithTag("Player").transform.position = new Vector3(0f, 0f, -30f);
        yami.eds.lastPointSensed = new Vector3(0f, 0f, -30f);
        Y_SetFleePoint flee = new Y_SetFleePoint();
        flee.Start(yami.eds.AI);
        Assert.Equal(RAIN.Action.RAINAction.ActionResult.SUCCESS, flee.Execute(yami.eds.AI));
        Assert.NotEqual("NavPoint4", yami.currentNavPoint.name);
        Assert.Equal(yami.currentNavPoint.transform.position, memory.GetItem<Vector3>("leapPos"));

        // Shinen hits once and sends her fleeing; again, unblinded, it only makes her flee.
        yami.ShadowTechniqueReceived(Constants.ShadowTechniques.SHINEN);
        Assert.Equal(1, yami.numOfHits);
        Assert.True(memory.GetItem<bool>("flee"));
        memory.SetItem<bool>("flee", false);
        yami.ShadowTechniqueReceived(Constants.ShadowTechniques.SHINEN);
        Assert.Equal(1, yami.numOfHits);
        Assert.True(memory.GetItem<bool>("flee"));

        // Kurosuna only blinds her, once; blinded, Shinen counts again, then the kunai.
        yami.ShadowTechniqueReceived(Constants.ShadowTechniques.KUROSUNA);
        Assert.True(memory.GetItem<bool>("blinded"));
        Assert.Equal(1, yami.numOfHits);
        yami.ShadowTechniqueReceived(Constants.ShadowTechniques.SHINEN);
        Assert.Equal(2, yami.numOfHits);
        memory.SetItem<bool>("flee", false);
        yami.ShadowTechniqueReceived(Constants.ShadowTechniques.KUNAI);
        Assert.Equal(3, yami.numOfHits);
        Assert.False(memory.GetItem<bool>("flee"));
        Assert.Equal(new Vector3(2f, 0f, 1f), memory.GetItem<Vector3>("leapPos"));

        // From now on techniques do nothing.
        yami.ShadowTechniqueReceived(Constants.ShadowTechniques.KUNAI);
        Assert.Equal(3, yami.numOfHits);

        // The last hit stops her tree; the last cinematic is switched on.
        fight.OnLastHitExecuted();
        Assert.False(yami.eds.BTEnabled);
        fight.StartLastCinematic();
        Assert.True(fight.cine4.enabled);
    }
}
