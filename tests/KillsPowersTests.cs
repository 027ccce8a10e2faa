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

    static Transform Bone(Transform parent, string name, Vector3 local)
    {
        Transform t = new GameObject(name).transform;
        t.SetParent(parent);
        t.localPosition = local;
        return t;
    }

    static GameObject UIPrefab(string name, bool marks)
    {
        GameObject prefab = PlayerLoopDriver.CreatePrefab(name, typeof(RectTransform));
        if (marks)
        {
            EnemyUIElements ui = prefab.AddComponent<EnemyUIElements>();
            ui.noticeMark = prefab.AddComponent<Image>();
            ui.suspectMark = new GameObject("Suspect", typeof(Image)).GetComponent<Image>();
            ui.alertMark = new GameObject("Alert", typeof(Image)).GetComponent<Image>();
            ui.suspectMark.transform.SetParent(prefab.transform);
            ui.alertMark.transform.SetParent(prefab.transform);
        }
        return prefab;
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
        GameObject e = new GameObject(name);
        e.SetActive(false);
        e.tag = "Enemy";
        e.layer = LayerMask.NameToLayer("_col_enemies");
        e.transform.position = pos;
        e.AddComponent<Animator>();
        CharacterController body = e.AddComponent<CharacterController>();
        body.center = Vector3.up;
        body.height = 2f;
        e.AddComponent<AudioEnemyManager>();
        e.AddComponent<EnemyHeadController>();
        e.AddComponent<IKController>();
        e.AddComponent<Pathfinding.Seeker>();
        e.AddComponent<CustomNavigator>();
        T c = e.AddComponent<T>();
        Transform hip = Bone(e.transform, "hip", Vector3.up);
        c.boneHip = hip;
        c.boneChest = Bone(hip, "chest", Vector3.up * 0.4f);
        c.boneNeck = Bone(c.boneChest, "neck", Vector3.up * 0.2f);
        c.boneHead = Bone(c.boneNeck, "head", Vector3.up * 0.1f);
        c.boneHead.localRotation = Quaternion.Euler(90f, 0f, 0f);
        c.boneEyes = Bone(c.boneNeck, "eyes", Vector3.up * 0.15f);
        if (c is WarriorController w)
        {
            GameObject shield = new GameObject("LightShieldTrigger");
            shield.transform.SetParent(e.transform);
            w.lightShieldTrigger = shield;
            // The weapon's colliders are on a layer of their own, not the level's geometry.
            GameObject hitbox = new GameObject("hitbox", typeof(BoxCollider));
            hitbox.layer = LayerMask.NameToLayer("_col_weapon");
            hitbox.transform.SetParent(hip);
            w.swordHitBox = hitbox;
            c.boneWeapon = Bone(c.boneChest, "weapon", Vector3.right * 0.5f);
            w.sword = new GameObject("Sword", typeof(MeshRenderer), typeof(Rigidbody), typeof(BoxCollider));
            w.sword.transform.SetParent(c.boneWeapon);
            w.sword.layer = hitbox.layer;
            w.swordSheath = new GameObject("Sheath");
            w.swordSheath.transform.SetParent(hip);
            w.swordLight = new GameObject("SwordLight").AddComponent<Light>();
            w.swordLight.transform.SetParent(w.sword.transform);
            w.particlesSword = new GameObject("ParticlesSword", typeof(LightAuraController));
            w.particlesSword.transform.SetParent(w.sword.transform);
        }
        if (parts != null)
        {
            parts(c);
        }
        GameObject ai = new GameObject("AI");
        ai.transform.SetParent(e.transform);
        RAIN.Core.AIRig rig = ai.AddComponent<RAIN.Core.AIRig>();
        rig.enabled = false;
        rig.AI.Senses.AddSensor(new RAIN.Perception.Sensors.VisualSensor { SensorName = "mainVision", Range = 20f, HorizontalAngle = 90f, VerticalAngle = 90f });
        EnemyDataScript eds = e.AddComponent<EnemyDataScript>();
        eds.playgroundId = 1;
        eds.perceptionInterfacePrefab = UIPrefab("EnemyUI", true);
        eds.visionInterfacePrefab = UIPrefab("EnemyVision", false);
        e.SetActive(true);
        return eds;
    }

    /// <summary>
    /// What the physics engine would send when other enters the trigger.
    /// </summary>
    public static void Enter(MonoBehaviour trigger, Collider other)
    {
        Type t = trigger.GetType();
        while (t.GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly) == null)
        {
            t = t.BaseType;
        }
        t.GetMethod("OnTriggerEnter", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
            .Invoke(trigger, new object[] { other });
    }
}

/// <summary>
/// Job 10: shadow powers and skills (unlock trigger, skill tree, power wheel, skill screen icons, shadow orbs).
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

        PowersScene.Enter(trigger, player.GetComponent<CharacterController>());
        PlayerLoopDriver.Frame();

        Assert.True(data.gameSkillTree.IsUnlocked(SkillData.SkillID.SHINEN));

        GameObject wheelObject = new GameObject("UI_PowerWheel", typeof(CanvasGroup), typeof(CanvasGroupTools));
        UI_PowerWheel wheel = wheelObject.AddComponent<UI_PowerWheel>();
        wheel.slots = new Image[6];
        for (int i = 0; i < 6; i++)
        {
            wheel.slots[i] = new GameObject("Slot" + i, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        }
        wheel.selectedImage = new GameObject("Selected", typeof(Image)).GetComponent<Image>();
        wheel.selectedText = new GameObject("Name", typeof(Text)).GetComponent<Text>();
        wheel.selectedTextDescription = new GameObject("Description", typeof(Text)).GetComponent<Text>();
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
}

/// <summary>
/// Job 9: stealth kills (AssassinationSystemsController, StealthKillDatabase, CheckSilentKillBehaviour) count in score and stats.
/// </summary>
public class StealthKillTests
{
    static AssassinationSystemsController KillReadyPlayer(Vector3 position)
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
}

/// <summary>
/// Job 15: boss fights; Hikaru's fight moves on a phase per hit taken.
/// </summary>
public class BossFightTests
{
    [Fact]
    public void HikaruMovesToTheNextPhaseOnEachHitAndSummonsMoreSpheres()
    {
        PowersScene.FreshRun("hikaru");
        PowersScene.Player(typeof(IKControllerEdu), typeof(AudioAragami), typeof(AssassinationSystemsController));
        EnemyDataScript eds = PowersScene.Enemy<HikaruController>("Hikaru", new Vector3(0f, 0f, 5f), h =>
        {
            h.gameObject.AddComponent<HikaruFXController>();
            h.lightShieldTrigger = new GameObject("LightShieldTrigger");
            h.lightShieldTrigger.transform.SetParent(h.transform);
            GameObject bubble = new GameObject("LightBubble");
            bubble.SetActive(false);
            bubble.transform.SetParent(h.transform);
            h.lightBubbleC = bubble.AddComponent<LightBubbleController>();
            h.lightBubbleC.shield = new GameObject("Shield", typeof(MeshRenderer));
            h.lightBubbleC.shield.GetComponent<MeshRenderer>().material = new Material(Shader.Find("LightShield"));
            bubble.SetActive(true);
        });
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
}
