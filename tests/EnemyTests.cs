/*
 * Drives enemy perception, AI actions, animator states and archer attacks through a simulated
 * player loop, with each test rebuilding a level from nothing. EnemyScene is the shared builder:
 * FreshRun resets the process and stores the GameManager in a static field that Player and Enemy
 * then write to, so FreshRun must run first in every test. Enemy assembles a guard under an
 * inactive GameObject and activates it last, so its components wake with all bones and references
 * in place. Tests then advance frames with PlayerLoopDriver or GameProcess, or call RAIN actions
 * and StateMachineBehaviour callbacks by hand. They assert on working memory, EnemyDataScript
 * fields, animator parameters and posted audio events.
 */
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
    /// <summary>
    /// Set by FreshRun and read by Player and by tests; it holds the GameManager of the current run
    /// only, so it is stale until FreshRun runs again.
    /// </summary>
    public static GameManager gm;

    /// <summary>A fresh run: the first scene is built and its first frame runs (it quits at the Steam check).</summary>
    public static void FreshRun()
    {
        // Resets the simulated process first, so singletons and objects left by an earlier test
        // are gone before the new scene is built.
        GameProcess.New();
        // A new GUID-named folder per run keeps data written by one test from being read by the
        // next. The same folder serves as both data folders.
        string dir = Path.Combine(Path.GetTempPath(), "enemy-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        PlayerLoopDriver.SetDataFolders(dir, dir);
        // BuildFirstScene creates the GameManager and the level singletons that the asserts below
        // check. The frame after the asserts is the scene's first frame.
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
        // Init must follow the frame above, because the camera and the reflex option it may read
        // are set just before it.
        MonoSingleton<LevelState>.instance.Init(true, true);
        // An AstarPath object is created for the enemies' Seeker and CustomNavigator to find. It
        // is added only after LevelState starts, as a level scene would hold it.
        new GameObject("AstarPath").AddComponent<AstarPath>();
        GameObject messages = new GameObject("UIEventMessage");
        // Parenting under the game canvas places the message box where the UI expects it. Tests
        // later read scoreReasonText from it, for example the text "Alert Triggered".
        messages.transform.SetParent(gm.GetCanvasGame().transform);
        Message = messages.AddComponent<UIEventMessage>();
        Message.scoreText = new GameObject("Score").AddComponent<TMPro.TextMeshProUGUI>();
        Message.scoreReasonText = new GameObject("ScoreReason").AddComponent<TMPro.TextMeshProUGUI>();
    }

    /// <summary>
    /// The event-message component made by the latest FreshRun. It is replaced each run, like gm.
    /// </summary>
    public static UIEventMessage Message;

    /// <summary>
    /// Builds the player at pos and registers it as player 0. Enemy senses and the blackboard's
    /// death handling find the player through that slot and the "Player" tag.
    /// </summary>
    public static PlayerController Player(Vector3 pos)
    {
        GameObject p = new GameObject("Aragami");
        p.SetActive(false);
        p.tag = "Player";
        // LayerMask.NameToLayer returns -1 for an unknown name, so this relies on the project
        // defining the "_col_player" layer.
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
        // Overwrites slot 0 without checking it, so a second Player call in one run replaces the
        // first player.
        gm.players[0] = p;
        return pc;
    }

    /// <summary>
    /// Creates an empty child named name at the given local offset. The enemy rigs and the archer's
    /// bow are built from these nested transforms.
    /// </summary>
    internal static Transform Bone(Transform parent, string name, Vector3 local)
    {
        Transform t = new GameObject(name).transform;
        t.SetParent(parent);
        t.localPosition = local;
        return t;
    }

    /// <summary>
    /// Makes a UI prefab with a RectTransform. With marks set, the root Image becomes the notice
    /// mark and two child Images become the suspect and alert marks. Tests read the marks' alpha
    /// through Alpha.
    /// </summary>
    internal static GameObject UIPrefab(string name, bool marks)
    {
        GameObject prefab = PlayerLoopDriver.CreatePrefab(name, typeof(RectTransform));
        if (marks)
        {
            // Only the perception prefab carries EnemyUIElements; the vision prefab passes marks
            // false and stays a bare RectTransform.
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
    /// runs on the next frame; as a prefab it gets no messages until it is instantiated.
    /// </summary>
    public static EnemyDataScript Enemy<TController>(string name, Vector3 pos, BTNode tree, int playground = 1, Action<TController> setup = null,
        bool prefab = false) where TController : EnemyController
    {
        // As a prefab, the object gets no messages. EnemyInstantiator copies it later, and each
        // copy wakes with its own components.
        GameObject e = prefab ? PlayerLoopDriver.CreatePrefab(name) : new GameObject(name);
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
        // TController picks the enemy type: WarriorController gets sword parts below,
        // ArcherController gets its bow in Archer's setup, and HikaruController gets HikaruParts.
        TController c = e.AddComponent<TController>();
        c.model = Bone(e.transform, "model", Vector3.zero);
        // The bone chain puts the hip 1 m above the feet. Chest is 0.4 m above that, neck 0.2 m
        // more and head 0.1 m more, so the head stands 1.7 m up and the eyes, 0.15 m above the
        // neck, at 1.75 m.
        Transform hip = Bone(e.transform, "hip", Vector3.up);
        c.boneHip = hip;
        c.boneChest = Bone(hip, "chest", Vector3.up * 0.4f);
        c.boneNeck = Bone(c.boneChest, "neck", Vector3.up * 0.2f);
        c.boneHead = Bone(c.boneNeck, "head", Vector3.up * 0.1f);
        // The vision code takes the head bone's up axis as the look direction.
        c.boneHead.localRotation = Quaternion.Euler(90f, 0f, 0f);
        c.boneEyes = Bone(c.boneNeck, "eyes", Vector3.up * 0.15f);
        // Only warriors get the sword set: light-shield trigger, sword hitbox on the hip, and
        // sword, sheath, light and particles under a weapon bone 0.5 m right of the chest.
        if (c is WarriorController w)
        {
            GameObject shield = new GameObject("LightShieldTrigger");
            shield.transform.SetParent(e.transform);
            w.lightShieldTrigger = shield;
            // The hitbox's BoxCollider is what HurtPlayerSword is attached to in the attack tests.
            // Those tests expect the object to be inactive after the first frame.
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
        // The rig starts disabled. The sensor and tree are attached before the object activates,
        // as the summary says Start runs on the next frame.
        rig.enabled = false;
        // The "mainVision" sensor sees 20 m within a 90 degree cone both ways, 45 degrees to each
        // side of forward. A player at (0,0,4) in front of a guard at the origin is well inside
        // it.
        rig.AI.Senses.AddSensor(new VisualSensor { SensorName = "mainVision", Range = 20f, HorizontalAngle = 90f, VerticalAngle = 90f });
        ((BasicMind)rig.AI.Mind).BehaviorTree = tree;
        EnemyDataScript eds = e.AddComponent<EnemyDataScript>();
        // Defaults to playground 1. LevelState alert checks and the player-death broadcast are per
        // playground, which is how the 60 m guard in playground 2 stays out of the first guard's
        // events.
        eds.playgroundId = playground;
        eds.perceptionInterfacePrefab = UIPrefab("EnemyUI", true);
        eds.visionInterfacePrefab = UIPrefab("EnemyVision", false);
        // setup runs while the object is still inactive, so fields it assigns, such as the
        // archer's bow, exist before any component wakes.
        if (setup != null)
        {
            setup(c);
        }
        e.SetActive(true);
        return eds;
    }

    /// <summary>What Hikaru's prefab adds: its effects, the light-shield trigger and the light bubble.</summary>
    public static void HikaruParts(HikaruController h)
    {
        // The bubble is built inactive and activated only after its shield and material are set,
        // so LightBubbleController wakes with its shield assigned.
        h.gameObject.AddComponent<HikaruFXController>();
        h.lightShieldTrigger = new GameObject("LightShieldTrigger");
        h.lightShieldTrigger.transform.SetParent(h.transform);
        GameObject bubble = new GameObject("LightBubble");
        bubble.SetActive(false);
        bubble.transform.SetParent(h.transform);
        h.lightBubbleC = bubble.AddComponent<LightBubbleController>();
        h.lightBubbleC.shield = new GameObject("Shield", typeof(MeshRenderer));
        // Shader.Find returns null if no shader named "LightShield" is loaded, and the Material
        // constructor then gets null.
        h.lightBubbleC.shield.GetComponent<MeshRenderer>().material = new Material(Shader.Find("LightShield"));
        bubble.SetActive(true);
    }

    /// <summary>
    /// An archer: its bow (with "AimT" and the sniper laser under it), "AttackPivot" and
    /// "targetPointerRoot" in its chest, and the light arrow and light signal prefabs.
    /// </summary>
    public static EnemyDataScript Archer(string name, Vector3 pos, BTNode tree)
    {
        // The laser's own Start runs before the archer's Init, as the scene's objects start.
        GameObject laser = new GameObject("SniperLaser");
        // The beam child is added after SniperLaser_Mesh. It is still in place before the frame in
        // which the laser's Start runs.
        SniperLaser_Mesh slm = laser.AddComponent<SniperLaser_Mesh>();
        new GameObject("Beam").transform.SetParent(laser.transform);
        // The arrow prefab carries the physics, light, particle, flight and hurt parts. The archer
        // copies it each time it nocks an arrow, for example through CreateLightArrow.
        GameObject arrow = PlayerLoopDriver.CreatePrefab("LightArrow", typeof(Rigidbody), typeof(BoxCollider), typeof(Light),
            typeof(ParticlePlayground.PlaygroundParticlesC), typeof(LightArrowController), typeof(HurtPlayerLightArrow));
        LightArrowController lac = arrow.GetComponent<LightArrowController>();
        lac.particlesArrow = arrow.GetComponent<ParticlePlayground.PlaygroundParticlesC>();
        // The shoot test checks that the fired arrow's velocity has a magnitude of 30, matching
        // this speed. preImpactTTL and postImpactTTL bound how long a fired or spent arrow lasts.
        lac.speed = 30f;
        lac.preImpactTTL = 3f;
        lac.postImpactTTL = 1f;
        // The archer is built as a playground 1 enemy whose setup adds the bow. The laser created
        // above is moved under the bow's AimT, so it follows the aim.
        return Enemy<ArcherController>(name, pos, tree, 1, a =>
        {
            a.bow = new GameObject("Bow", typeof(Animator), typeof(Rigidbody), typeof(BoxCollider));
            Transform aimT = Bone(a.bow.transform, "AimT", Vector3.zero);
            laser.transform.SetParent(aimT);
            a.boneWeapon = Bone(a.boneChest, "weapon", Vector3.right * 0.5f);
            a.attackPivot = Bone(a.boneChest, "AttackPivot", Vector3.zero);
            // The "targetPointerRoot" bone is created without being assigned, so the archer can
            // only reach it by that name under the chest.
            Bone(a.boneChest, "targetPointerRoot", Vector3.zero);
            a.sniperLaser_Mesh = slm;
            a.LightArrowPrefab = arrow;
            a.LightSignalPrefab = PlayerLoopDriver.CreatePrefab("LightSignal");
        });
    }

    /// <summary>A patrol route (a WaypointRig with its WaypointExtension) through the given points.</summary>
    public static WaypointExtension Route(string name, bool pingPong, params Vector3[] points)
    {
        // Each point becomes a waypoint, in the order given. WaypointExtension holds the ping-pong
        // flag and the per-waypoint extras that tests append.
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

    /// <summary>
    /// Reads a mark's alpha. Tests expect 1 when the suspect or alert mark is fully shown.
    /// </summary>
    public static float Alpha(Image mark)
    {
        return mark.color.a;
    }
}

/// <summary>Enemy senses and detection (UpdateSenses, H_UpdateSenses, EnemyDataScript, aiBlackboard events).</summary>
public class EnemySensesTests
{
    [Fact]
    public void UpdateSensesAlertsTheGuardAndItsPlaygroundWhenThePlayerIsSeenClose()
    {
        EnemyScene.FreshRun();
        PlayerController player = EnemyScene.Player(new Vector3(0f, 0f, 4f));
        // A tree of one UpdateSenses action makes the guard re-sense on every tick, so each frame
        // after Start runs one sensing pass.
        EnemyDataScript eds = EnemyScene.Enemy<WarriorController>("Warrior_1", Vector3.zero, new BTActionNode(new UpdateSenses()));

        PlayerLoopDriver.Frame();   // Start
        // The player stands 4 m ahead, inside the vision cone. One tick goes straight to ALERT and
        // shows the alert mark at full alpha.
        PlayerLoopDriver.Frame();   // the tree's first tick: the player stands in the alert zone
        Assert.Equal(EnemyDataScript.AttentionDegrees.ALERT, eds.attentionDegree);
        Assert.Equal(1f, EnemyScene.Alpha(eds.perceptionInterface.alertMark));
        // Only on the frame after the alert do working memory and targetChasePlayer hold the
        // player's position.
        PlayerLoopDriver.Frame();   // alerted, the guard chases what it sees

        Assert.True(eds.AI.WorkingMemory.GetItem<bool>("playerSeen"));
        Assert.Equal(player.transform.position, eds.AI.WorkingMemory.GetItem<Vector3>("lastPointSensed"));
        Assert.Equal(player.transform.position, eds.targetChasePlayer);
        LevelState ls = MonoSingleton<LevelState>.instance;
        Assert.True(ls.CheckAlertState(1, LevelState.PlaygroundInfo.ALERT_STATE.ALERT));
        Assert.Equal(1, ls.currentLevelStats.timesDetected);
        Assert.Equal("Alert Triggered", EnemyScene.Message.scoreReasonText.text);
        // One more frame must leave timesDetected at 1, so an ongoing alert is counted once, not
        // once per frame.
        PlayerLoopDriver.Frame();
        Assert.Equal(1, ls.currentLevelStats.timesDetected);
    }

    [Fact]
    public void TwoGuardsSpawnedFromOnePrefabEachHaveTheirOwnAIAndOnlyTheOneThatSeesThePlayerIsAlerted()
    {
        EnemyScene.FreshRun();
        EnemyScene.Player(new Vector3(0f, 0f, 4f));
        // The prefab is built once with no tree. Each EnemyInstantiator below spawns its own copy
        // from it.
        GameObject prefab = EnemyScene.Enemy<WarriorController>("Warrior", Vector3.zero, null, 1, null, true).gameObject;
        EnemyInstantiator[] routes = new EnemyInstantiator[2];
        for (int i = 0; i < 2; i++)
        {
            // Route 0 lies at the origin and route 1 at x = 20, each with one waypoint. One
            // Waypoint_Extras entry per waypoint is added alongside it.
            WaypointExtension we = EnemyScene.Route("WR_" + i, false, new Vector3(20f * i, 0f, 0f));
            we.extras.Add(new WaypointExtension.Waypoint_Extras());
            routes[i] = we.gameObject.AddComponent<EnemyInstantiator>();
            routes[i].enemyPrefab = prefab;
            // Each route's area is a new object named "1" or "2".
            routes[i].area = new GameObject((i + 1).ToString()).transform;
        }
        PlayerLoopDriver.Frame();   // the routes spawn their guards, which start

        EnemyDataScript[] guards = new EnemyDataScript[2];
        for (int i = 0; i < 2; i++)
        {
            guards[i] = routes[i].instantiatedEnemy.GetComponent<EnemyDataScript>();
            // Each spawned guard's working memory holds the guard's own EnemyDataScript under
            // "eds". Two copies of one prefab must not share it.
            Assert.Same(guards[i], guards[i].AI.WorkingMemory.GetItem<EnemyDataScript>("eds"));
            // Each guard's mind runs its own instance of the prefab's tree asset.
            ((BasicMind)guards[i].AI.Mind).BehaviorTree = new BTActionNode(new UpdateSenses());
        }
        // Guard 1 at (20,0,0) is about 20.4 m from the player at (0,0,4), past the 20 m sensor
        // range. The player is also about 79 degrees off its forward, outside the 45 degree
        // half-cone, so only guard 0 changes state.
        GameProcess.Frames(2);      // the trees' first ticks: the first guard notices the player, then is alerted
        Assert.Equal(EnemyDataScript.AttentionDegrees.ALERT, guards[0].attentionDegree);
        Assert.Equal(EnemyDataScript.AttentionDegrees.NORMAL, guards[1].attentionDegree);
    }

    [Fact]
    public void NoisesHeardRaiseCautionOnceEachCooldownAndTheThirdInputAlerts()
    {
        EnemyScene.FreshRun();
        // The player stands 40 m behind the guard, out of sight, so only the noises and the
        // contact below can raise its attention.
        EnemyScene.Player(new Vector3(0f, 0f, -40f));
        EnemyDataScript eds = EnemyScene.Enemy<WarriorController>("Warrior_1", Vector3.zero, new BTActionNode(new UpdateSenses()));
        PlayerLoopDriver.Frame();
        aiBlackboard bb = MonoSingleton<aiBlackboard>.instance;

        // A noise 20 m away with a radius of 10 does not reach the guard. The one 5 m away does,
        // and sets event_noise at once, before any frame runs.
        bb.Noise(new Vector3(20f, 0f, 0f), 10f);          // too far to hear
        Assert.False(eds.event_noise);
        bb.Noise(new Vector3(5f, 0f, 0f), 10f);
        Assert.True(eds.event_noise);
        PlayerLoopDriver.Frame();
        Assert.Equal(EnemyDataScript.AttentionDegrees.CAUTION, eds.attentionDegree);
        Assert.True(eds.AI.WorkingMemory.GetItem<bool>("investigate"));
        Assert.Equal(new Vector3(5f, 0f, 0f), eds.AI.WorkingMemory.GetItem<Vector3>("lastPointSensed"));
        // The suspect timer starts full: working memory's "suspectTimer" equals the guard's
        // suspectTime.
        Assert.Equal(eds.suspectTime, eds.AI.WorkingMemory.GetItem<float>("suspectTimer"));
        Assert.Equal(1, MonoSingleton<LevelState>.instance.currentLevelStats.suspicionsRaised);
        Assert.Equal(1f, EnemyScene.Alpha(eds.perceptionInterface.suspectMark));

        // A second noise inside the cooldown must leave cautionceptionCount at 1.
        bb.Noise(new Vector3(0f, 0f, 6f), 10f);           // within the 2 s cooldown: only a glance
        PlayerLoopDriver.Frame();
        Assert.Equal(1, eds.cautionceptionCount);

        // 150 frames pass before the next noise, so it falls after the cooldown and the count
        // rises to 2.
        for (int i = 0; i < 150; i++) PlayerLoopDriver.Frame();
        bb.Noise(new Vector3(0f, 0f, 6f), 10f);
        PlayerLoopDriver.Frame();
        Assert.Equal(2, eds.cautionceptionCount);
        for (int i = 0; i < 150; i++) PlayerLoopDriver.Frame();
        // A contact after another cooldown is the third input. The test expects it to go straight
        // to ALERT and to reset cautionceptionCount to 0.
        eds.SuspectSoundOrContact(new Vector3(1f, 0f, 0f), EnemyDataScript.CautionSources.CONTACT);
        Assert.Equal(EnemyDataScript.AttentionDegrees.ALERT, eds.attentionDegree);
        Assert.Equal(0, eds.cautionceptionCount);
    }

    [Fact]
    public void AGuardHearsThePlayerSprintingBehindItButNotWalkingThere()
    {
        EnemyScene.FreshRun();
        // The player stands 4 m directly behind the guard, outside the forward cone, so only sound
        // can reach it.
        PlayerController player = EnemyScene.Player(new Vector3(0f, 0f, -4f));
        EnemyDataScript eds = EnemyScene.Enemy<WarriorController>("Warrior_1", Vector3.zero, new BTActionNode(new UpdateSenses()));
        PlayerLoopDriver.Frame();

        // Holding W walks the player for three frames. The test expects walking to stay unheard
        // and the guard to remain NORMAL.
        Input.SetKey(KeyCode.W, true);
        GameProcess.Frames(3);
        Assert.True(player.IsWalking());
        Assert.Equal(EnemyDataScript.AttentionDegrees.NORMAL, eds.attentionDegree);

        // Adding LeftShift makes the player sprint. That is heard and turns the guard to CAUTION
        // at the player's position. The keys are released after the check so no input carries
        // over.
        Input.SetKey(KeyCode.LeftShift, true);
        GameProcess.Frames(3);
        Input.SetKey(KeyCode.W, false);
        Input.SetKey(KeyCode.LeftShift, false);
        Assert.Equal(EnemyDataScript.AttentionDegrees.CAUTION, eds.attentionDegree);
        Assert.Equal(player.transform.position, eds.AI.WorkingMemory.GetItem<Vector3>("lastPointSensed"));
    }

    [Fact]
    public void ThePlayersDeathEndsTheAlertOfTheGuardsNearby()
    {
        EnemyScene.FreshRun();
        PlayerController player = EnemyScene.Player(new Vector3(0f, 0f, 4f));
        EnemyDataScript eds = EnemyScene.Enemy<WarriorController>("Warrior_1", Vector3.zero, new BTActionNode(new UpdateSenses()));
        // The far guard is 60 m away in playground 2, so the death broadcast below must not reach
        // it.
        EnemyDataScript far = EnemyScene.Enemy<WarriorController>("Warrior_2", new Vector3(60f, 0f, 0f), new BTActionNode(new UpdateSenses()), 2);
        PlayerLoopDriver.Frame();
        PlayerLoopDriver.Frame();
        Assert.Equal(EnemyDataScript.AttentionDegrees.ALERT, eds.attentionDegree);

        // ReceiveDamage with a warrior's controller kills the player at once. The blackboard
        // records that guard as the killer and flags event_playerKilled only on guards nearby.
        player.ReceiveDamage(true, eds.enemyController);
        Assert.Same(eds.transform, MonoSingleton<aiBlackboard>.instance.playerKiller);
        Assert.True(eds.event_playerKilled);
        Assert.False(far.event_playerKilled);
        // The flag is consumed within one frame: the guard drops from ALERT to NORMAL, keeps a
        // permanent caution and marks "intruderDead" in memory.
        PlayerLoopDriver.Frame();

        Assert.False(eds.event_playerKilled);
        Assert.Equal(EnemyDataScript.AttentionDegrees.NORMAL, eds.attentionDegree);
        Assert.True(eds.permanentCaution);
        Assert.True(eds.AI.WorkingMemory.GetItem<bool>("intruderDead"));
    }
    [Fact]
    public void HikaruHearsThePlayerCloseBehindButNotLeapingSeesItInFrontAndSensesNothingBlinded()
    {
        EnemyScene.FreshRun();
        // The player stands about 0.85 m away, behind Hikaru's shoulder at (0.6,0,-0.6), outside
        // the forward cone.
        PlayerController player = EnemyScene.Player(new Vector3(0.6f, 0f, -0.6f));
        // No tree is given. H_UpdateSenses is started and executed by hand after two frames, so
        // Start and the first update have run.
        EnemyDataScript eds = EnemyScene.Enemy<HikaruController>("Hikaru", Vector3.zero, null, 1, EnemyScene.HikaruParts);
        HikaruController hc = (HikaruController)eds.enemyController;
        PlayerLoopDriver.Frame();
        PlayerLoopDriver.Frame();
        H_UpdateSenses senses = new H_UpdateSenses();
        senses.Start(eds.AI);

        // Close behind its shoulder: heard, not seen.
        Assert.Equal(RAINAction.ActionResult.SUCCESS, senses.Execute(eds.AI));
        Assert.Equal(player.transform.position, eds.targetChasePlayer);
        Assert.Equal(player.transform.position, eds.AI.WorkingMemory.GetItem<Vector3>("lastPlayerPos"));
        Assert.False(eds.AI.WorkingMemory.GetItem<bool>("playerSeen"));
        // Hearing the player must leave chaseSenseTimer stopped. Only sight, below, starts it.
        Assert.True(hc.chaseSenseTimer.Stopped());

        // Leaping past it makes no noise.
        player.leaping = true;
        // While leaping, the player moves by 0.1 m. The test expects "lastPlayerPos" to keep the
        // old (0.6,0,-0.6), so a leap makes no sound.
        player.transform.position = new Vector3(0.5f, 0f, -0.6f);
        senses.Execute(eds.AI);
        Assert.Equal(new Vector3(0.6f, 0f, -0.6f), eds.AI.WorkingMemory.GetItem<Vector3>("lastPlayerPos"));

        // In front of it: seen and chased.
        player.leaping = false;
        player.transform.position = new Vector3(0f, 0f, 3f);
        // sixthSenseTimer is lowered to 0.5 so the test can see sight restore it to the full
        // sixthSenseTime.
        hc.sixthSenseTimer = 0.5f;
        PlayerLoopDriver.Frame();
        senses.Execute(eds.AI);
        Assert.True(eds.AI.WorkingMemory.GetItem<bool>("playerSeen"));
        Assert.Equal(player.transform.position, eds.AI.WorkingMemory.GetItem<Vector3>("lastPointSensed"));
        Assert.False(hc.chaseSenseTimer.Stopped());
        Assert.Equal(hc.sixthSenseTime, hc.sixthSenseTimer);
        // Seeing the player also raises the animator's "DetectingPlayer" float above 0.
        Assert.True(eds.animator.GetFloat("DetectingPlayer") > 0f);

        // Blinded, it drops the chase and senses nothing.
        eds.AI.WorkingMemory.SetItem<bool>("blinded", true);
        senses.Execute(eds.AI);
        Assert.Null(eds.GetClosestPlayerBeingChased());
        Assert.Equal(0f, eds.chaseSensorCounter);
        Assert.Null(eds.closestPlayerSeen);
    }
    [Fact]
    public void AGuardSeesACorpseOnceAndGoesToInvestigateIt()
    {
        EnemyScene.FreshRun();
        EnemyScene.Player(new Vector3(0f, 0f, -40f));
        EnemyDataScript eds = EnemyScene.Enemy<WarriorController>("Warrior_1", Vector3.zero, new BTActionNode(new UpdateSenses()));
        EnemyDataScript victim = EnemyScene.Enemy<WarriorController>("Warrior_2", new Vector3(0f, 0f, 6f), null, 1,
            w => w.gameObject.AddComponent<AudioEnemyManager>());
        new GameObject("Subtitles", typeof(CanvasGroup), typeof(CanvasGroupTools), typeof(SubtitleScript));
        PlayerLoopDriver.Frame();
        victim.SimpleDie(Constants.KillTypes.Other, true, true);
        // 40 frames span at least one corpse scan, as the comment says. The dead guard must by
        // then be listed in LevelState's deadEnemiesTemp.
        for (int i = 0; i < 40; i++) PlayerLoopDriver.Frame();     // the corpse scan runs every half second
        Assert.Contains(victim, MonoSingleton<LevelState>.instance.deadEnemiesTemp);

        Assert.Equal(EnemyDataScript.AttentionDegrees.CAUTION, eds.attentionDegree);
        Assert.Same(victim, eds.lastCorpseSeen);
        Assert.True(eds.AI.WorkingMemory.GetItem<bool>("investigateCorpse"));
        Assert.True(eds.AI.WorkingMemory.GetItem<bool>("investigate"));
        Assert.Equal(victim.transform.position, eds.AI.WorkingMemory.GetItem<Vector3>("lastPointSensed"));
        Assert.Equal(1, eds.cautionceptionCount);
        // 60 more frames include further scans of the same body. cautionceptionCount must stay at
        // 1, so each corpse raises caution once.
        for (int i = 0; i < 60; i++) PlayerLoopDriver.Frame();
        Assert.Equal(1, eds.cautionceptionCount);                  // the same body is reported once
    }
}

/// <summary>Enemy behaviour-tree actions (patrol, search, chase, investigate, look around) reading and writing working memory.</summary>
public class EnemyActionTests
{
    [Fact]
    public void SetPatrolWaypointStartsThePatrolAtTheClosestWaypointAndHandsOnTheNext()
    {
        EnemyScene.FreshRun();
        EnemyScene.Player(new Vector3(0f, 0f, -40f));
        WaypointExtension route = EnemyScene.Route("WR_1", false, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 10f), new Vector3(10f, 0f, 10f));
        // The guard starts at (0.3,0,0.2). The closest waypoint is index 0 at the origin, about
        // 0.36 m away, so the patrol starts there and hands on index 1, (0,0,10).
        EnemyDataScript eds = EnemyScene.Enemy<WarriorController>("Warrior_1", new Vector3(0.3f, 0f, 0.2f), new BTActionNode(new SetPatrolWaypoint()));
        // eds.we is assigned before the frame on which the guard's Start runs.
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
        // No tree is given, so only the SetPatrolWaypoint calls below move the patrol index.
        EnemyDataScript eds = EnemyScene.Enemy<WarriorController>("Warrior_1", Vector3.zero, null);
        PlayerLoopDriver.Frame();
        SetPatrolWaypoint action = new SetPatrolWaypoint();
        action.Start(eds.AI);

        foreach (bool pingPong in new[] { true, false })
        {
            eds.we = EnemyScene.Route("WR_" + pingPong, pingPong, points);
            PlayerLoopDriver.Frame();
            // Clearing "patroling" and setting the index to -1 make each route start fresh, as if
            // no waypoint were chosen yet.
            eds.AI.WorkingMemory.SetItem<bool>("patroling", false);
            eds.currentPatrolWaypoint = -1;
            List<int> order = new List<int>();
            for (int i = 0; i < 7; i++)
            {
                // The guard is moved onto its current waypoint before each Execute, or onto point
                // 0 while the index is -1, so each call advances by one waypoint.
                eds.transform.position = points[eds.currentPatrolWaypoint < 0 ? 0 : eds.currentPatrolWaypoint];
                action.Execute(eds.AI);
                order.Add(eds.currentPatrolWaypoint);
            }
            // With four waypoints, ping-pong turns back at index 3 and at 0: 1,2,3,2,1,0,1. A loop
            // wraps from 3 to 0: 1,2,3,0,1,2,3.
            Assert.Equal(pingPong ? new[] { 1, 2, 3, 2, 1, 0, 1 } : new[] { 1, 2, 3, 0, 1, 2, 3 }, order.ToArray());
        }
    }
    /// <summary>
    /// Starts an action and runs one Execute, returning that first result. A RUNNING action is left
    /// mid-way for the caller.
    /// </summary>
    static RAINAction.ActionResult Run(RAINAction action, EnemyDataScript eds)
    {
        action.Start(eds.AI);
        return action.Execute(eds.AI);
    }

    [Fact]
    public void SearchStartsAheadOfTheLastSensedPointOrAtHomeWhenFarAndWatchPointsAreLookedAtInTurn()
    {
        EnemyScene.FreshRun();
        EnemyScene.Player(new Vector3(0f, 0f, -40f));
        EnemyDataScript eds = EnemyScene.Enemy<WarriorController>("Warrior_1", Vector3.zero, null);
        PlayerLoopDriver.Frame();
        // Three search points are placed on the blackboard. The one at (40,0,0) lies far from
        // where the player was sensed.
        MonoSingleton<aiBlackboard>.instance.searchPoints.AddRange(new[] { new Vector3(5f, 0f, 9f), new Vector3(5f, 0f, 6f), new Vector3(40f, 0f, 0f) });

        eds.lastPointSensed = new Vector3(4f, 0f, 4f);
        eds.lastPlayerDir = Vector3.right;          // where the player was running
        // From (4,0,4) with the player heading +X, the list is expected to start 1 m ahead at
        // (5,0,4). Then come (5,0,6), 2 m away, and (5,0,9), 5 m away. The far point is left out.
        Assert.Equal(RAINAction.ActionResult.SUCCESS, Run(new SetSearchPoints(), eds));
        Assert.Equal(new[] { new Vector3(5f, 0f, 4f), new Vector3(5f, 0f, 6f), new Vector3(5f, 0f, 9f) }, eds.searchPoints.ToArray());
        eds.lastPointSensed = new Vector3(30f, 0f, 30f);
        eds.CurrentSearchPointId = 2;
        // With the player sensed at (30,0,30), the list is expected to start at the guard's home,
        // the origin, followed by (5,0,6) only. CurrentSearchPointId resets from 2 to 0.
        Run(new SetSearchPoints(), eds);
        Assert.Equal(new[] { Vector3.zero, new Vector3(5f, 0f, 6f) }, eds.searchPoints.ToArray());
        Assert.Equal(0, eds.CurrentSearchPointId);

        Vector3 a = new Vector3(1f, 1.5f, 0f), b = new Vector3(-1f, 1.5f, 0f);
        // Watch points are keyed by search point. The origin gets a and b, and the next point gets
        // none, which drives the FAILURE case below.
        eds.watchPoints.Add(Vector3.zero, new List<Vector3> { a, b });
        eds.AI.WorkingMemory.SetItem<bool>("firstWatchPoint", true);
        eds.AI.WorkingMemory.SetItem<bool>("looked", false);
        SetWatchPoint watch = new SetWatchPoint();
        Assert.Equal(RAINAction.ActionResult.SUCCESS, Run(watch, eds));
        Assert.Equal(a, eds.AI.WorkingMemory.GetItem<Vector3>("watchPoint"));
        // The first watch point keeps CurrentSearchPointId at 0. Once the last watch point b is
        // given, the id moves on to 1.
        Assert.Equal(0, eds.CurrentSearchPointId);
        Assert.Equal(RAINAction.ActionResult.SUCCESS, watch.Execute(eds.AI));
        Assert.Equal(b, eds.AI.WorkingMemory.GetItem<Vector3>("watchPoint"));
        // Each look lasts between 5 and 7 seconds, as "lookPointTime" shows.
        Assert.InRange(eds.AI.WorkingMemory.GetItem<float>("lookPointTime"), 5f, 7f);
        Assert.Equal(1, eds.CurrentSearchPointId);
        // Point 1 has no watch points, so the action fails and CurrentSearchPointId wraps from 1
        // back to 0.
        Assert.Equal(RAINAction.ActionResult.FAILURE, watch.Execute(eds.AI));   // no watch points there: skipped, wraps
        Assert.Equal(0, eds.CurrentSearchPointId);
    }

    [Fact]
    public void AReachableSearchPointIsSnappedToItsFloorAndTheWatchPointsBelowItAreLookedAtBeforeTheNext()
    {
        EnemyScene.FreshRun();
        EnemyScene.Player(new Vector3(0f, 0f, -40f));
        EnemyDataScript eds = EnemyScene.Enemy<WarriorController>("Warrior_1", Vector3.zero, null);
        // A 2 m roof sits at the origin and a 40 m yard floor 2.5 m below it. The first search
        // point, at y = 0.5, hovers over the roof.
        PowersScene.Floor(Vector3.zero, 2f);                    // a roof, with the yard 2.5 m below
        PowersScene.Floor(new Vector3(0f, -2.5f, 0f), 40f);
        PlayerLoopDriver.Frame();
        eds.searchPoints.AddRange(new[] { new Vector3(0f, 0.5f, 0f), new Vector3(0f, -2.5f, 12f) });
        eds.CurrentSearchPointId = 0;
        var mem = eds.AI.WorkingMemory;

        SetSearchPoint pick = new SetSearchPoint();
        pick.Start(eds.AI);
        RAINAction.ActionResult result = RAINAction.ActionResult.RUNNING;
        // SetSearchPoint may return RUNNING for several frames. The loop stops at its first other
        // result or after 10 tries.
        for (int i = 0; i < 10 && result == RAINAction.ActionResult.RUNNING; i++)
        {
            PlayerLoopDriver.Frame();
            result = pick.Execute(eds.AI);
        }
        Assert.Equal(RAINAction.ActionResult.SUCCESS, result);
        // The point (0,0.5,0) is expected to be snapped down onto the roof at the origin. The
        // watch points found for it are filed under that snapped key, two of them.
        Assert.Equal(Vector3.zero, mem.GetItem<Vector3>("moveTarget"));
        List<Vector3> below = eds.watchPoints[Vector3.zero];
        Assert.Equal(2, below.Count);

        mem.SetItem<bool>("firstWatchPoint", true);
        mem.SetItem<bool>("looked", false);
        SetWatchPoint watch = new SetWatchPoint();
        Assert.Equal(RAINAction.ActionResult.SUCCESS, Run(watch, eds));
        Assert.Equal(below[0], mem.GetItem<Vector3>("watchPoint"));
        Assert.Equal(0, eds.CurrentSearchPointId);
        Assert.Equal(RAINAction.ActionResult.SUCCESS, watch.Execute(eds.AI));
        Assert.Equal(below[1], mem.GetItem<Vector3>("watchPoint"));
        Assert.Equal(1, eds.CurrentSearchPointId);
    }

    [Fact]
    public void ChaseRunsUntilArrivedAndTheSuspectPhaseHandsOverToAnInvestigationThatStopClears()
    {
        EnemyScene.FreshRun();
        EnemyScene.Player(new Vector3(0f, 0f, -40f));
        EnemyDataScript eds = EnemyScene.Enemy<WarriorController>("Warrior_1", Vector3.zero, null);
        PlayerLoopDriver.Frame();
        var mem = eds.AI.WorkingMemory;

        // CheckChasePlayer fails while targetChasePlayer is still the zero vector, and succeeds
        // once a target is set.
        Assert.Equal(RAINAction.ActionResult.FAILURE, Run(new CheckChasePlayer(), eds));
        eds.targetChasePlayer = new Vector3(0f, 0f, 8f);
        Assert.Equal(RAINAction.ActionResult.SUCCESS, Run(new CheckChasePlayer(), eds));
        ChaseSub chase = new ChaseSub();
        // The chase's wait range comes from RAIN expressions entered as 3 and 6.
        chase.waitTimeFrom = new RAIN.Representation.Expression { ExpressionAsEntered = "3" };
        chase.waitTimeTo = new RAIN.Representation.Expression { ExpressionAsEntered = "6" };
        mem.SetItem<Vector3>("moveTarget", new Vector3(0f, 0f, 8f));
        mem.SetItem<Vector3>("moveTargetOK", new Vector3(0f, 0f, 8f));
        mem.SetItem<Vector3>("moveLookTarget", new Vector3(0f, 0f, 9f));
        Assert.Equal(RAINAction.ActionResult.RUNNING, Run(chase, eds));
        Assert.Equal(eds.enemyController.runSpeed, mem.GetItem<float>("desiredSpeed"));
        eds.enemyController.rotationRequested = true;
        chase.Execute(eds.AI);
        // With a rotation requested, the desired speed drops from runSpeed to 0, so the guard
        // turns before running.
        Assert.Equal(0f, mem.GetItem<float>("desiredSpeed"));      // turns on the spot first
        eds.transform.position = new Vector3(0f, 0f, 7.8f);
        // At (0,0,7.8) the guard is 0.2 m from the target (0,0,8) and looking toward (0,0,9): the
        // chase succeeds.
        Assert.Equal(RAINAction.ActionResult.SUCCESS, chase.Execute(eds.AI));
        mem.SetItem<Vector3>("moveLookTarget", new Vector3(0f, 0f, 12f));  // looking beyond the target: not there yet
        // A look target beyond the move target, at (0,0,12), keeps the chase RUNNING even at the
        // same spot.
        Assert.Equal(RAINAction.ActionResult.RUNNING, chase.Execute(eds.AI));
        // StopChasingPlayer returns FAILURE, yet still zeroes targetChasePlayer.
        Assert.Equal(RAINAction.ActionResult.FAILURE, Run(new StopChasingPlayer(), eds));
        Assert.Equal(Vector3.zero, eds.targetChasePlayer);

        // Before the suspect phase ends, CheckInvestigate fails and writes false to
        // "hasToInvestigate".
        Assert.Equal(RAINAction.ActionResult.FAILURE, Run(new CheckInvestigate(), eds));
        Assert.False(mem.GetItem<bool>("hasToInvestigate"));
        eds.suspectTimer = 3f;
        eds.isSoundHeard = true;
        // FinishSuspect empties the 3 s suspectTimer, sets "investigate" and clears isSoundHeard.
        // A guard with its sword sheathed gets the animator's "Unsheathe" flag.
        Assert.Equal(RAINAction.ActionResult.SUCCESS, Run(new FinishSuspect(), eds));
        Assert.Equal(0f, eds.suspectTimer);
        Assert.True(mem.GetItem<bool>("investigate"));
        Assert.False(eds.isSoundHeard);
        Assert.True(eds.animator.GetBool("Unsheathe"));      // a sheathed warrior draws its sword
        Run(new CheckInvestigate(), eds);
        Assert.True(mem.GetItem<bool>("hasToInvestigate"));
        Assert.Equal(RAINAction.ActionResult.SUCCESS, Run(new LookAroundSub(), eds));
        mem.SetItem<bool>("done", true);
        // With "done" set, StopInvestigate clears hasToInvestigate, "investigate" and "done",
        // leaving memory ready for a new investigation.
        Assert.Equal(RAINAction.ActionResult.SUCCESS, Run(new StopInvestigate(), eds));
        Assert.False(eds.hasToInvestigate);
        Assert.False(mem.GetItem<bool>("investigate"));
        Assert.False(mem.GetItem<bool>("done"));
    }
}

/// <summary>Enemy animator states, attacks hurting the player, and hit reactions.</summary>
public class EnemyAttackTests
{
    [Fact]
    public void TheWarriorsSwordHitboxKillsThePlayerItTouches()
    {
        EnemyScene.FreshRun();
        PlayerController player = EnemyScene.Player(new Vector3(0f, 0f, 1f));
        EnemyDataScript eds = EnemyScene.Enemy<WarriorController>("Warrior_1", Vector3.zero, null);
        WarriorController w = (WarriorController)eds.enemyController;
        // HurtPlayerSword goes on the hitbox object that the warrior switches on and off. The
        // first frame must leave that object inactive.
        HurtPlayerSword hurt = w.swordHitBox.AddComponent<HurtPlayerSword>();
        PlayerLoopDriver.Frame();
        Assert.False(w.swordHitBox.activeSelf);

        w.EnableSwordHitbox();                  // the close attack's animation event
        Assert.True(w.swordHitBox.activeSelf);
        PlayerLoopDriver.Frame();
        // Raise calls the component's OnTriggerEnter with the player's CharacterController,
        // standing in for a physics trigger event.
        GameProcess.Raise(hurt, "OnTriggerEnter", player.GetComponent<CharacterController>());

        Assert.True(player.isDead());
        Assert.Contains(Fabric.EventManager.Instance.PostedEvents, e => e.eventName == "Enemies/Warrior/Attacks/CloseAttack/Hit");
        Assert.Same(eds.transform, MonoSingleton<aiBlackboard>.instance.playerKiller);
        // After 70 frames the hitbox is expected to be inactive again, without a call to disable
        // it.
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
        // The blackboard is told that Warrior_1 killed the player at (0,0,1). Each guard's
        // IntruderDeadBehaviour reads this when the state machine is entered.
        MonoSingleton<aiBlackboard>.instance.PlayerWasKilled(new Vector3(0f, 0f, 1f), killer.transform);

        foreach (EnemyDataScript e in new[] { killer, other })
        {
            IntruderDeadBehaviour smb = ScriptableObject.CreateInstance<IntruderDeadBehaviour>();
            smb.numOfVictoryAnims = 3;
            e.animator.AddBehaviour(smb);
            // The behaviour is entered by hand on each animator. With three victory animations,
            // the killer gets Selector 0 and any other guard gets 1 to 3.
            smb.OnStateMachineEnter(e.animator, 0);
        }
        Assert.Equal(0, killer.animator.GetInteger("Selector"));
        Assert.InRange(other.animator.GetInteger("Selector"), 1, 3);
    }

    [Fact]
    public void TheCloseAttackTurnsToItsTargetOnceAndBlindingAndHurtStatesPickTheirReactions()
    {
        EnemyScene.FreshRun();
        PlayerController player = EnemyScene.Player(new Vector3(0f, 0f, 3f));
        EnemyDataScript eds = EnemyScene.Enemy<WarriorController>("Warrior_1", Vector3.zero, null);
        WarriorController w = (WarriorController)eds.enemyController;
        PlayerLoopDriver.Frame();
        PlayerLoopDriver.Frame();
        // After two frames, playerPerception[0] holds the guard's perception of the player, which
        // becomes the slash target.
        w.closeSlashTarget = eds.playerPerception[0];

        CloseAttackBehaviour attack = ScriptableObject.CreateInstance<CloseAttackBehaviour>();
        eds.animator.AddBehaviour(attack);
        eds.animator.Play("CloseAttack");
        // Each frame is followed by a hand-driven OnStateUpdate, as the animator would call it.
        for (int i = 0; i < 24; i++)            // to 0.4 of the clip: turning, and past the jump start
        {
            PlayerLoopDriver.Frame();
            attack.OnStateUpdate(eds.animator, eds.animator.GetCurrentAnimatorStateInfo(0), 0);
        }
        // With the player straight ahead at (0,0,3), the guard is expected to end 20 degrees off
        // +Z, within 1 degree. It must also have jumped and switched on its sword hitbox.
        Assert.Equal(20f, Vector3.Angle(eds.transform.forward, Vector3.forward), 1);   // the slash's angle offset
        Assert.True(w.closeSlashJumped);
        Assert.True(w.swordHitBox.activeSelf);

        BlindedReceivedBehaviour blinded = ScriptableObject.CreateInstance<BlindedReceivedBehaviour>();
        eds.animator.AddBehaviour(blinded);
        eds.attentionDegree = EnemyDataScript.AttentionDegrees.ALERT;
        blinded.OnStateMachineEnter(eds.animator, 0);
        // When ALERT, blinding picks Selector 1 and ends with BlindedEnd 3 and the sword drawn.
        // NORMAL and CAUTION, below, both pick 0 and end with 1 and 2.
        Assert.Equal(1, eds.animator.GetInteger("Selector"));
        blinded.OnStateMachineExit(eds.animator, 0);
        Assert.Equal(3, eds.animator.GetInteger("BlindedEnd"));
        Assert.True(eds.animator.GetBool("Unsheathe"));
        foreach (var c in new[] { (EnemyDataScript.AttentionDegrees.NORMAL, 0, 1), (EnemyDataScript.AttentionDegrees.CAUTION, 0, 2) })
        {
            eds.attentionDegree = c.Item1;
            blinded.OnStateMachineEnter(eds.animator, 0);
            Assert.Equal(c.Item2, eds.animator.GetInteger("Selector"));
            // Entering resets BlindedEnd to 0, and only OnStateMachineExit sets it.
            Assert.Equal(0, eds.animator.GetInteger("BlindedEnd"));
            blinded.OnStateMachineExit(eds.animator, 0);
            Assert.Equal(c.Item3, eds.animator.GetInteger("BlindedEnd"));
        }

        // The player's hurt state stuns it, pushes it back, and gives control back on exit.
        HurtBehaviour hurt = ScriptableObject.CreateInstance<HurtBehaviour>();
        Animator pa = player.GetComponent<Animator>();
        pa.AddBehaviour(hurt);
        // StunBackwardsAdjust is set to 3 so the push back is strong enough to show in one frame.
        pa.SetFloat("StunBackwardsAdjust", 3f);
        Assert.True(player.CanInteract());
        hurt.OnStateEnter(pa, pa.GetCurrentAnimatorStateInfo(0), 0);
        Assert.True(player.stunned);
        Assert.False(player.CanInteract());
        PlayerLoopDriver.Frame();
        hurt.OnStateUpdate(pa, pa.GetCurrentAnimatorStateInfo(0), 0);
        // One update with the player stunned must move it back from z = 3 toward the guard at the
        // origin.
        Assert.True(player.transform.position.z < 3f);
        hurt.OnStateExit(pa, pa.GetCurrentAnimatorStateInfo(0), 0);
        Assert.False(player.stunned);
        Assert.True(player.CanInteract());
    }
}

/// <summary>Jobs 7 and 8: the archer's aim and shoot actions, its bow states and its light arrow hurting the player.</summary>
public class ArcherTests
{
    /// <summary>
    /// Starts the action and returns its first Execute result, as in EnemyActionTests.
    /// </summary>
    static RAINAction.ActionResult Run(RAINAction action, EnemyDataScript eds)
    {
        action.Start(eds.AI);
        return action.Execute(eds.AI);
    }

    [Fact]
    public void TheArcherTurnsToItsTargetShootsTheNockedArrowWhenSettledAndFailsAboveItsScope()
    {
        EnemyScene.FreshRun();
        EnemyScene.Player(new Vector3(0f, 0f, -40f));
        EnemyDataScript eds = EnemyScene.Archer("Archer_1", Vector3.zero, null);
        ArcherController ac = (ArcherController)eds.enemyController;
        PlayerLoopDriver.Frame();
        AimBehaviour aim = ScriptableObject.CreateInstance<AimBehaviour>();
        eds.animator.AddBehaviour(aim);

        // StartAim sets the animator's Aim integer to 1. The draw animation's event, called here
        // by hand, then nocks an arrow as a child of the bow, the parent of AimT.
        Assert.Equal(RAINAction.ActionResult.SUCCESS, Run(new StartAim(), eds));
        Assert.Equal(1, eds.animator.GetInteger("Aim"));
        ac.CreateLightArrow();                  // the draw animation's event nocks the arrow
        LightArrowController arrow = ac.currentLightArrow;
        Assert.Same(ac.aimT.parent, arrow.transform.parent);
        aim.OnStateEnter(eds.animator, eds.animator.GetCurrentAnimatorStateInfo(0), 0);

        // From the archer at the origin, the target (10,0,10) lies at atan2(10,10) = 45 degrees of
        // yaw, hence the 44 to 46 range checked after the shot.
        Vector3 target = new Vector3(10f, 0f, 10f);
        eds.AI.WorkingMemory.SetItem<Vector3>("ArcherTarget", target);
        LightArrowAim shoot = new LightArrowAim();
        shoot.Start(eds.AI);
        RAINAction.ActionResult result = RAINAction.ActionResult.RUNNING;
        int frames = 0;
        // AimBehaviour's update and the shoot action run once per frame. The loop stops on the
        // first result other than RUNNING, with 300 frames as its limit.
        for (; frames < 300 && result == RAINAction.ActionResult.RUNNING; frames++)
        {
            PlayerLoopDriver.Frame();
            aim.OnStateUpdate(eds.animator, eds.animator.GetCurrentAnimatorStateInfo(0), 0);
            result = shoot.Execute(eds.AI);
        }

        Assert.Equal(RAINAction.ActionResult.SUCCESS, result);
        // At least 30 frames must pass before the shot, the half second spent settled in scope.
        Assert.InRange(frames, 30, 299);        // it settles in scope for half a second first
        Assert.Equal(0, eds.AI.WorkingMemory.GetItem<int>("archerAttack"));
        Assert.InRange(eds.transform.eulerAngles.y, 44f, 46f);
        Assert.True(arrow.wasShot);
        Assert.Null(ac.currentLightArrow);
        // A fired arrow leaves the archer: currentLightArrow is cleared, and the arrow moves to
        // LevelState's temporary folder at a speed of 30.
        Assert.Same(MonoSingleton<LevelState>.instance.GetTemporaryFolder().transform, arrow.transform.parent);
        Assert.Equal(30f, arrow.mainRigidbody.velocity.magnitude, 2);
        Assert.Contains(Fabric.EventManager.Instance.PostedEvents, e => e.eventName == "Enemies/Archer/Attacks/NormalArrow/Attack");

        // A target straight above cannot be aimed at: the action fails and the body is not turned.
        float yaw = eds.transform.eulerAngles.y;
        // A target 20 m straight above cannot be aimed at. The action fails and the yaw stays
        // exactly as it was.
        eds.AI.WorkingMemory.SetItem<Vector3>("ArcherTarget", eds.transform.position + Vector3.up * 20f);
        Assert.Equal(RAINAction.ActionResult.FAILURE, shoot.Execute(eds.AI));
        Assert.Equal(yaw, eds.transform.eulerAngles.y);

        Assert.Equal(RAINAction.ActionResult.SUCCESS, Run(new StopAim(), eds));
        Assert.Equal(0, eds.animator.GetInteger("Aim"));
        Assert.False(ac.isAiming);
    }

    [Fact]
    public void AtAWaypointWithAWaitTheArcherAimsAtItsLookPointAndSucceedsOnceSettled()
    {
        EnemyScene.FreshRun();
        EnemyScene.Player(new Vector3(0f, 0f, -40f));
        EnemyDataScript eds = EnemyScene.Archer("Archer_1", Vector3.zero, null);
        ArcherController ac = (ArcherController)eds.enemyController;
        eds.we = EnemyScene.Route("WR_Archer", false, Vector3.zero, new Vector3(0f, 0f, 10f));
        // The first waypoint waits 2 s and looks along a 45 degree yaw. The second has default
        // extras, giving one extras entry per waypoint.
        eds.we.extras.Add(new WaypointExtension.Waypoint_Extras { waitTime = 2f, customLookAt = true, lookAtRotation = Quaternion.Euler(0f, 45f, 0f) });
        eds.we.extras.Add(new WaypointExtension.Waypoint_Extras());
        PlayerLoopDriver.Frame();
        // The route name is set after the frame, so the guard's Start has already run when the
        // look action reads it.
        eds.waypointRoute = "WR_Archer";
        ac.isAiming = true;                     // the Aim state holds the bow drawn

        LookToWPLookAtArcher look = new LookToWPLookAtArcher();
        look.Start(eds.AI);
        RAINAction.ActionResult result = RAINAction.ActionResult.RUNNING;
        int frames = 0;
        for (; frames < 300 && result == RAINAction.ActionResult.RUNNING; frames++)
        {
            PlayerLoopDriver.Frame();
            result = look.Execute(eds.AI);
        }

        Assert.Equal(RAINAction.ActionResult.SUCCESS, result);
        // The action turns the archer to yaw 45 and succeeds after at least 30 frames. It also
        // copies the 2 s wait into "customTimer".
        Assert.InRange(frames, 30, 299);
        Assert.InRange(eds.transform.eulerAngles.y, 44f, 46f);
        Assert.Equal(2f, eds.AI.WorkingMemory.GetItem<float>("customTimer"));
    }

    /// <summary>
    /// Raises OnCollisionEnter on the arrow's HurtPlayerLightArrow with a Collision built around
    /// the given collider, standing in for a physics contact.
    /// </summary>
    static void Collide(LightArrowController arrow, Collider other)
    {
        GameProcess.Raise(arrow.GetComponent<HurtPlayerLightArrow>(), "OnCollisionEnter", new Collision(other, null, Vector3.zero));
    }

    [Fact]
    public void TheShootStateNocksOneArrowWhoseFlightKillsThePlayerButSparesTheArcherAndALeapingPlayer()
    {
        EnemyScene.FreshRun();
        PlayerController player = EnemyScene.Player(new Vector3(0f, 0f, 6f));
        EnemyDataScript eds = EnemyScene.Archer("Archer_1", Vector3.zero, null);
        ArcherController ac = (ArcherController)eds.enemyController;
        PlayerLoopDriver.Frame();
        ShootBehaviour state = ScriptableObject.CreateInstance<ShootBehaviour>();
        eds.animator.AddBehaviour(state);

        // The Shoot state is played by path, and its enter and update callbacks are called by
        // hand. The first update, at the clip's start, must nock nothing.
        eds.animator.Play("Base Layer.Aim.Shoot");
        state.OnStateEnter(eds.animator, eds.animator.GetCurrentAnimatorStateInfo(0), 0);
        state.OnStateUpdate(eds.animator, eds.animator.GetCurrentAnimatorStateInfo(0), 0);
        Assert.Null(ac.currentLightArrow);      // not before a third of the clip
        // After 25 frames the clip is past its first third, so the next update nocks one arrow. A
        // second update must not add another: only one LightArrowController exists.
        for (int i = 0; i < 25; i++) PlayerLoopDriver.Frame();
        state.OnStateUpdate(eds.animator, eds.animator.GetCurrentAnimatorStateInfo(0), 0);
        LightArrowController arrow = ac.currentLightArrow;
        Assert.NotNull(arrow);
        state.OnStateUpdate(eds.animator, eds.animator.GetCurrentAnimatorStateInfo(0), 0);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<LightArrowController>());
        PlayerLoopDriver.Frame();

        // Three contacts follow, each with a different guard. An unshot arrow is harmless. A shot
        // arrow ignores its own archer and leaves hit false. A leaping player is not killed,
        // though the arrow still counts as hit.
        Collide(arrow, player.GetComponent<CharacterController>());     // still in the bow: harmless
        Assert.False(player.isDead());
        ac.ShootLightArrow();
        Collide(arrow, eds.GetComponent<CharacterController>());        // its own archer
        Assert.False(arrow.hit);
        player.leaping = true;
        Collide(arrow, player.GetComponent<CharacterController>());
        Assert.False(player.isDead());
        Assert.True(arrow.hit);

        // A light attack blocker stops an arrow.
        ac.CreateLightArrow();
        LightArrowController blocked = ac.currentLightArrow;
        PlayerLoopDriver.Frame();
        ac.ShootLightArrow();
        GameObject blocker = new GameObject("Blocker", typeof(BoxCollider));
        // The blocker needs both layer 16 and the "LightAttackBlocker" tag for the arrow to
        // register a hit on it.
        blocker.layer = 16;
        blocker.tag = "LightAttackBlocker";
        Collide(blocked, blocker.GetComponent<BoxCollider>());
        Assert.True(blocked.hit);

        ac.CreateLightArrow();
        LightArrowController second = ac.currentLightArrow;
        PlayerLoopDriver.Frame();
        ac.ShootLightArrow();
        // The player stops leaping before the third arrow's contact, so this arrow kills it, names
        // the archer as killer and posts the player-hit event.
        player.leaping = false;
        Collide(second, player.GetComponent<CharacterController>());
        Assert.True(player.isDead());
        Assert.Same(eds.transform, MonoSingleton<aiBlackboard>.instance.playerKiller);
        Assert.Contains(Fabric.EventManager.Instance.PostedEvents, e => e.eventName == "Enemies/Archer/Attacks/NormalArrow/Hit/Player");
        for (int i = 0; i < 200; i++) PlayerLoopDriver.Frame();
        // Unity's overloaded == makes a destroyed object compare equal to null, although the C#
        // reference is still set. Assert.Null would not see that.
        Assert.True(second == null);            // faded at once and gone after 3 s
    }

    [Fact]
    public void SearchAimTurnsToEachSearchPointInTurnAndSearchShootFiresOncePerPointThenBothSetDone()
    {
        EnemyScene.FreshRun();
        EnemyScene.Player(new Vector3(0f, 0f, -40f));
        EnemyDataScript eds = EnemyScene.Archer("Archer_1", Vector3.zero, null);
        ArcherController ac = (ArcherController)eds.enemyController;
        PlayerLoopDriver.Frame();
        var mem = eds.AI.WorkingMemory;

        eds.searchPoints.Clear();
        // With no search points, SearchShoot succeeds at once, sets "done" and never sets the
        // animator's "Shoot" flag.
        Assert.Equal(RAINAction.ActionResult.SUCCESS, Run(new SearchShoot(), eds));     // nothing to search: done, no shot
        Assert.True(mem.GetItem<bool>("done"));
        Assert.False(eds.animator.GetBool("Shoot"));

        mem.SetItem<bool>("done", false);
        // The points lie 45 degrees to either side of +Z. Facing (-10,0,10) is a yaw of 315, the
        // point at index 0.
        eds.searchPoints.AddRange(new[] { new Vector3(-10f, 0f, 10f), new Vector3(10f, 0f, 10f) });
        SearchAim aim = new SearchAim();
        aim.Start(eds.AI);
        ac.isAiming = true;                     // the Aim state holds the bow drawn
        RAINAction.ActionResult result = RAINAction.ActionResult.RUNNING;
        for (int i = 0; i < 300 && result == RAINAction.ActionResult.RUNNING; i++)
        {
            PlayerLoopDriver.Frame();
            result = aim.Execute(eds.AI);
        }
        // Aiming succeeds facing point 0 at yaw 314 to 316. CurrentSearchPointId has moved on to
        // 1, and "done" stays false while a point remains.
        Assert.Equal(RAINAction.ActionResult.SUCCESS, result);
        Assert.InRange(eds.transform.eulerAngles.y, 314f, 316f);
        Assert.Equal(1, eds.CurrentSearchPointId);
        Assert.False(mem.GetItem<bool>("done"));

        ac.CreateLightArrow();
        LightArrowController arrow = ac.currentLightArrow;
        PlayerLoopDriver.Frame();
        // With an arrow nocked, SearchShoot fires it and sets "Shoot". After the last point,
        // CurrentSearchPointId returns to 0 and "done" is set.
        Assert.Equal(RAINAction.ActionResult.SUCCESS, Run(new SearchShoot(), eds));
        Assert.True(arrow.wasShot);
        Assert.True(eds.animator.GetBool("Shoot"));
        Assert.Equal(0, eds.CurrentSearchPointId);
        Assert.True(mem.GetItem<bool>("done"));
    }
}

