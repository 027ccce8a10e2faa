using System;
using System.Collections.Generic;
using System.IO;
using AstarPath = Pathfinding.AstarPath;
using Seeker = Pathfinding.Seeker;
using RAIN.Action;
using RAIN.BehaviorTrees;
using RAIN.Core;
using RAIN.Minds;
using RAIN.Navigation.Waypoints;
using RAIN.Perception.Sensors;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Builds what a level scene holds for its enemies behind the first scene's GameManager: the
/// pathfinding object, the player "Aragami" and warriors with their bones, sword, AI rig
/// (child "AI" with the "mainVision" sensor) and perception UI prefabs, as the scene file would.
/// </summary>
static class EnemyScene
{
    public static GameManager gm;

    /// <summary>A fresh run: the first scene is built and its first frame runs (it quits at the Steam check).</summary>
    public static void FreshRun()
    {
        GameProcess.New();
        string dir = Path.Combine(Path.GetTempPath(), "enemy-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        PlayerLoopDriver.SetDataFolders(dir, dir);
        Program.BuildFirstScene();
        gm = MonoSingleton<GameManager>.instance;
        // The level's singletons exist before the frame, as the level scene holds them.
        Assert.NotNull(MonoSingleton<aiBlackboard>.instance);
        Assert.NotNull(MonoSingleton<LevelState>.instance);
        Assert.NotNull(MonoSingleton<MusicManager>.instance);
        PlayerLoopDriver.Frame();
        // A level scene loads and LevelState starts the level. The camera stands back from the
        // guards, beyond the 10 m in which their spoken comments show (the comment lines are content
        // not in this tree), and the reflex-mode option is off.
        gm.GetMainCamera().transform.position = new Vector3(0f, 5f, -30f);
        gm.data.local.game_reflex = false;
        MonoSingleton<LevelState>.instance.Init(true, true);
        new GameObject("AstarPath").AddComponent<AstarPath>();
        GameObject messages = new GameObject("UIEventMessage");
        messages.transform.SetParent(gm.GetCanvasGame().transform);
        Message = messages.AddComponent<UIEventMessage>();
        Message.scoreText = new GameObject("Score").AddComponent<TMPro.TextMeshProUGUI>();
        Message.scoreReasonText = new GameObject("ScoreReason").AddComponent<TMPro.TextMeshProUGUI>();
    }

    public static UIEventMessage Message;

    public static PlayerController Player(Vector3 pos)
    {
        GameObject p = new GameObject("Aragami");
        p.SetActive(false);
        p.tag = "Player";
        p.layer = LayerMask.NameToLayer("_col_player");
        p.transform.position = pos;
        p.AddComponent<CharacterController>();
        p.AddComponent<Animator>();
        PlayerController pc = p.AddComponent<PlayerController>();
        p.AddComponent<ShadowSystemsController>();
        // The player's kill search and head look are not part of these jobs: they stay off.
        p.AddComponent<IKControllerEdu>().enabled = false;
        p.AddComponent<AssassinationSystemsController>().enabled = false;
        p.SetActive(true);
        gm.players[0] = p;
        return pc;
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
    /// A warrior (or an archer) facing +Z at pos, whose behaviour tree is the given node. Its Start
    /// runs on the next frame.
    /// </summary>
    public static EnemyDataScript Enemy<TController>(string name, Vector3 pos, BTNode tree, int playground = 1)
        where TController : EnemyController
    {
        GameObject e = new GameObject(name);
        e.SetActive(false);
        e.tag = "Enemy";
        e.layer = LayerMask.NameToLayer("_col_enemies");
        e.transform.position = pos;
        e.AddComponent<Animator>();
        e.AddComponent<CharacterController>();
        e.AddComponent<EnemyHeadController>();
        e.AddComponent<IKController>();
        e.AddComponent<Seeker>();
        e.AddComponent<CustomNavigator>();
        TController c = e.AddComponent<TController>();
        c.model = Bone(e.transform, "model", Vector3.zero);
        Transform hip = Bone(e.transform, "hip", Vector3.up);
        c.boneHip = hip;
        c.boneChest = Bone(hip, "chest", Vector3.up * 0.4f);
        c.boneNeck = Bone(c.boneChest, "neck", Vector3.up * 0.2f);
        c.boneHead = Bone(c.boneNeck, "head", Vector3.up * 0.1f);
        // The vision code takes the head bone's up axis as the look direction.
        c.boneHead.localRotation = Quaternion.Euler(90f, 0f, 0f);
        c.boneEyes = Bone(c.boneNeck, "eyes", Vector3.up * 0.15f);
        if (c is WarriorController w)
        {
            GameObject shield = new GameObject("LightShieldTrigger");
            shield.transform.SetParent(e.transform);
            w.lightShieldTrigger = shield;
            GameObject hitbox = new GameObject("hitbox", typeof(BoxCollider));
            hitbox.transform.SetParent(hip);
            w.swordHitBox = hitbox;
            c.boneWeapon = Bone(c.boneChest, "weapon", Vector3.right * 0.5f);
            w.sword = new GameObject("Sword", typeof(MeshRenderer), typeof(Rigidbody), typeof(BoxCollider));
            w.sword.GetComponent<MeshRenderer>().material = new Material((Shader)null);
            w.sword.transform.SetParent(c.boneWeapon);
            w.swordSheath = new GameObject("Sheath");
            w.swordSheath.transform.SetParent(hip);
            w.swordLight = new GameObject("SwordLight").AddComponent<Light>();
            w.swordLight.transform.SetParent(w.sword.transform);
            w.particlesSword = new GameObject("ParticlesSword", typeof(LightAuraController));
            w.particlesSword.transform.SetParent(w.sword.transform);
        }
        GameObject ai = new GameObject("AI");
        ai.transform.SetParent(e.transform);
        AIRig rig = ai.AddComponent<AIRig>();
        rig.enabled = false;
        rig.AI.Senses.AddSensor(new VisualSensor { SensorName = "mainVision", Range = 20f, HorizontalAngle = 90f, VerticalAngle = 90f });
        ((BasicMind)rig.AI.Mind).BehaviorTree = tree;
        EnemyDataScript eds = e.AddComponent<EnemyDataScript>();
        eds.playgroundId = playground;
        eds.perceptionInterfacePrefab = UIPrefab("EnemyUI", true);
        eds.visionInterfacePrefab = UIPrefab("EnemyVision", false);
        e.SetActive(true);
        return eds;
    }

    /// <summary>A patrol route (a WaypointRig with its WaypointExtension) through the given points.</summary>
    public static WaypointExtension Route(string name, bool pingPong, params Vector3[] points)
    {
        GameObject r = new GameObject(name);
        WaypointRig rig = r.AddComponent<WaypointRig>();
        foreach (Vector3 p in points)
        {
            rig.WaypointSet.AddWaypoint(new Waypoint { Position = p });
        }
        WaypointExtension we = r.AddComponent<WaypointExtension>();
        we.isPingPong = pingPong;
        return we;
    }

    public static float Alpha(Image mark)
    {
        return mark.color.a;
    }
}

/// <summary>Job 6: enemy senses and detection (UpdateSenses, EnemyDataScript, aiBlackboard events).</summary>
public class EnemySensesTests
{
    [Fact]
    public void UpdateSensesAlertsTheGuardAndItsPlaygroundWhenThePlayerIsSeenClose()
    {
        EnemyScene.FreshRun();
        PlayerController player = EnemyScene.Player(new Vector3(0f, 0f, 4f));
        EnemyDataScript eds = EnemyScene.Enemy<WarriorController>("Warrior_1", Vector3.zero, new BTActionNode(new UpdateSenses()));

        PlayerLoopDriver.Frame();   // Start
        PlayerLoopDriver.Frame();   // the tree's first tick: the player stands in the alert zone
        Assert.Equal(EnemyDataScript.AttentionDegrees.ALERT, eds.attentionDegree);
        Assert.Equal(1f, EnemyScene.Alpha(eds.perceptionInterface.alertMark));
        PlayerLoopDriver.Frame();   // alerted, the guard chases what it sees

        Assert.True(eds.AI.WorkingMemory.GetItem<bool>("playerSeen"));
        Assert.Equal(player.transform.position, eds.AI.WorkingMemory.GetItem<Vector3>("lastPointSensed"));
        Assert.Equal(player.transform.position, eds.targetChasePlayer);
        LevelState ls = MonoSingleton<LevelState>.instance;
        Assert.True(ls.CheckAlertState(1, LevelState.PlaygroundInfo.ALERT_STATE.ALERT));
        Assert.Equal(1, ls.currentLevelStats.timesDetected);
        Assert.Equal("Alert Triggered", EnemyScene.Message.scoreReasonText.text);
        PlayerLoopDriver.Frame();
        Assert.Equal(1, ls.currentLevelStats.timesDetected);
    }

    [Fact]
    public void NoisesHeardRaiseCautionOnceEachCooldownAndTheThirdInputAlerts()
    {
        EnemyScene.FreshRun();
        EnemyScene.Player(new Vector3(0f, 0f, -40f));
        EnemyDataScript eds = EnemyScene.Enemy<WarriorController>("Warrior_1", Vector3.zero, new BTActionNode(new UpdateSenses()));
        PlayerLoopDriver.Frame();
        aiBlackboard bb = MonoSingleton<aiBlackboard>.instance;

        bb.Noise(new Vector3(20f, 0f, 0f), 10f);          // too far to hear
        Assert.False(eds.event_noise);
        bb.Noise(new Vector3(5f, 0f, 0f), 10f);
        Assert.True(eds.event_noise);
        PlayerLoopDriver.Frame();
        Assert.Equal(EnemyDataScript.AttentionDegrees.CAUTION, eds.attentionDegree);
        Assert.True(eds.AI.WorkingMemory.GetItem<bool>("investigate"));
        Assert.Equal(new Vector3(5f, 0f, 0f), eds.AI.WorkingMemory.GetItem<Vector3>("lastPointSensed"));
        Assert.Equal(eds.suspectTime, eds.AI.WorkingMemory.GetItem<float>("suspectTimer"));
        Assert.Equal(1, MonoSingleton<LevelState>.instance.currentLevelStats.suspicionsRaised);
        Assert.Equal(1f, EnemyScene.Alpha(eds.perceptionInterface.suspectMark));

        bb.Noise(new Vector3(0f, 0f, 6f), 10f);           // within the 2 s cooldown: only a glance
        PlayerLoopDriver.Frame();
        Assert.Equal(1, eds.cautionceptionCount);

        for (int i = 0; i < 150; i++) PlayerLoopDriver.Frame();
        bb.Noise(new Vector3(0f, 0f, 6f), 10f);
        PlayerLoopDriver.Frame();
        Assert.Equal(2, eds.cautionceptionCount);
        for (int i = 0; i < 150; i++) PlayerLoopDriver.Frame();
        eds.SuspectSoundOrContact(new Vector3(1f, 0f, 0f), EnemyDataScript.CautionSources.CONTACT);
        Assert.Equal(EnemyDataScript.AttentionDegrees.ALERT, eds.attentionDegree);
        Assert.Equal(0, eds.cautionceptionCount);
    }

    [Fact]
    public void ThePlayersDeathEndsTheAlertOfTheGuardsNearby()
    {
        EnemyScene.FreshRun();
        PlayerController player = EnemyScene.Player(new Vector3(0f, 0f, 4f));
        EnemyDataScript eds = EnemyScene.Enemy<WarriorController>("Warrior_1", Vector3.zero, new BTActionNode(new UpdateSenses()));
        EnemyDataScript far = EnemyScene.Enemy<WarriorController>("Warrior_2", new Vector3(60f, 0f, 0f), new BTActionNode(new UpdateSenses()), 2);
        PlayerLoopDriver.Frame();
        PlayerLoopDriver.Frame();
        Assert.Equal(EnemyDataScript.AttentionDegrees.ALERT, eds.attentionDegree);

        player.ReceiveDamage(true, eds.enemyController);
        Assert.Same(eds.transform, MonoSingleton<aiBlackboard>.instance.playerKiller);
        Assert.True(eds.event_playerKilled);
        Assert.False(far.event_playerKilled);
        PlayerLoopDriver.Frame();

        Assert.False(eds.event_playerKilled);
        Assert.Equal(EnemyDataScript.AttentionDegrees.NORMAL, eds.attentionDegree);
        Assert.True(eds.permanentCaution);
        Assert.True(eds.AI.WorkingMemory.GetItem<bool>("intruderDead"));
    }
}

/// <summary>Job 7: enemy behaviour-tree actions reading and writing working memory.</summary>
public class EnemyActionTests
{
    [Fact]
    public void SetPatrolWaypointStartsThePatrolAtTheClosestWaypointAndHandsOnTheNext()
    {
        EnemyScene.FreshRun();
        EnemyScene.Player(new Vector3(0f, 0f, -40f));
        WaypointExtension route = EnemyScene.Route("WR_1", false, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 10f), new Vector3(10f, 0f, 10f));
        EnemyDataScript eds = EnemyScene.Enemy<WarriorController>("Warrior_1", new Vector3(0.3f, 0f, 0.2f), new BTActionNode(new SetPatrolWaypoint()));
        eds.we = route;     // as EnemyInstantiator hands the route to the enemy it spawns
        PlayerLoopDriver.Frame();
        PlayerLoopDriver.Frame();

        Assert.True(eds.AI.WorkingMemory.GetItem<bool>("patroling"));
        Assert.Equal(1, eds.currentPatrolWaypoint);
        Assert.Equal(new Vector3(0f, 0f, 10f), eds.AI.WorkingMemory.GetItem<Vector3>("nextWP"));
    }

    [Fact]
    public void PatrolRoutesPingPongAtTheirEndsAndLoopsWrapToTheFirstWaypoint()
    {
        EnemyScene.FreshRun();
        EnemyScene.Player(new Vector3(0f, 0f, -40f));
        Vector3[] points = { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 5f), new Vector3(0f, 0f, 10f), new Vector3(0f, 0f, 15f) };
        EnemyDataScript eds = EnemyScene.Enemy<WarriorController>("Warrior_1", Vector3.zero, null);
        PlayerLoopDriver.Frame();
        SetPatrolWaypoint action = new SetPatrolWaypoint();
        action.Start(eds.AI);

        foreach (bool pingPong in new[] { true, false })
        {
            eds.we = EnemyScene.Route("WR_" + pingPong, pingPong, points);
            PlayerLoopDriver.Frame();
            eds.AI.WorkingMemory.SetItem<bool>("patroling", false);
            eds.currentPatrolWaypoint = -1;
            List<int> order = new List<int>();
            for (int i = 0; i < 7; i++)
            {
                eds.transform.position = points[eds.currentPatrolWaypoint < 0 ? 0 : eds.currentPatrolWaypoint];
                action.Execute(eds.AI);
                order.Add(eds.currentPatrolWaypoint);
            }
            Assert.Equal(pingPong ? new[] { 1, 2, 3, 2, 1, 0, 1 } : new[] { 1, 2, 3, 0, 1, 2, 3 }, order.ToArray());
        }
    }
}

/// <summary>Job 8: enemy animator states and attacks hurting the player.</summary>
public class EnemyAttackTests
{
    [Fact]
    public void TheWarriorsSwordHitboxKillsThePlayerItTouches()
    {
        EnemyScene.FreshRun();
        PlayerController player = EnemyScene.Player(new Vector3(0f, 0f, 1f));
        EnemyDataScript eds = EnemyScene.Enemy<WarriorController>("Warrior_1", Vector3.zero, null);
        WarriorController w = (WarriorController)eds.enemyController;
        HurtPlayerSword hurt = w.swordHitBox.AddComponent<HurtPlayerSword>();
        PlayerLoopDriver.Frame();
        Assert.False(w.swordHitBox.activeSelf);

        w.EnableSwordHitbox();                  // the close attack's animation event
        Assert.True(w.swordHitBox.activeSelf);
        PlayerLoopDriver.Frame();
        typeof(HurtPlayerSword).GetMethod("OnTriggerEnter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .Invoke(hurt, new object[] { player.GetComponent<CharacterController>() });

        Assert.True(player.isDead());
        Assert.Contains(Fabric.EventManager.Instance.PostedEvents, e => e.eventName == "Enemies/Warrior/Attacks/CloseAttack/Hit");
        Assert.Same(eds.transform, MonoSingleton<aiBlackboard>.instance.playerKiller);
        for (int i = 0; i < 70; i++) PlayerLoopDriver.Frame();
        Assert.False(w.swordHitBox.activeSelf);
    }

    [Fact]
    public void IntruderDeadStateGivesTheKillerTheFirstVictoryAnimation()
    {
        EnemyScene.FreshRun();
        EnemyScene.Player(new Vector3(0f, 0f, 1f));
        EnemyDataScript killer = EnemyScene.Enemy<WarriorController>("Warrior_1", Vector3.zero, null);
        EnemyDataScript other = EnemyScene.Enemy<WarriorController>("Warrior_2", new Vector3(3f, 0f, 0f), null);
        PlayerLoopDriver.Frame();
        MonoSingleton<aiBlackboard>.instance.PlayerWasKilled(new Vector3(0f, 0f, 1f), killer.transform);

        foreach (EnemyDataScript e in new[] { killer, other })
        {
            IntruderDeadBehaviour smb = ScriptableObject.CreateInstance<IntruderDeadBehaviour>();
            smb.numOfVictoryAnims = 3;
            e.animator.AddBehaviour(smb);
            smb.OnStateMachineEnter(e.animator, 0);
        }
        Assert.Equal(0, killer.animator.GetInteger("Selector"));
        Assert.InRange(other.animator.GetInteger("Selector"), 1, 3);
    }
}
