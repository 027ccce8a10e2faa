/*
 * Drives the game's story systems through whole scene loads. StoryScene boots a fresh process and
 * hands PlayerLoopDriver a builder that lays out each loaded scene. It then loads the level behind
 * the first scene's GameManager, which spawns the player from the prefab set here. The test
 * classes raise trigger messages by name, run frames, press keys and call the camera's animation
 * events, then check the resulting objective, dialogue, subtitle, cinematic, movie and credits
 * state. The static build delegate, the global I2 language source and the singletons outlive a
 * test, so each test calls FreshRun and then LoadLevel before touching the level.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Builds a game level's scene the way its scene file holds it (camera, canvases with the objective,
/// message, subtitle, skip and dialogue UI, the objective manager) and loads it behind the first
/// scene's GameManager, which spawns the player there.
/// </summary>
static class StoryScene
{
    /// <summary>
    /// This scene name is registered as a build scene and matched by the builder. Only a scene with
    /// this name gets BuildLevel and the test's extra objects.
    /// </summary>
    public const string Level = "Level_1-1";
    /// <summary>
    /// TriggerEndLevel and the last cinematic step are expected to take the game here. The builder
    /// gives it only the common camera, canvases and event system.
    /// </summary>
    public const string ScoreScreen = "ScoreScreen";

    /// <summary>
    /// The per-run scene builder. The handler reads it when a scene is built, not when it is
    /// hooked, so LoadLevel can swap it for each test and FreshRun can clear it.
    /// </summary>
    static Action<Scene> build;

    /// <summary>
    /// Hooks the driver's scene-build event once, when the class is first used. The lambda looks up
    /// build on every call, so while build is null a loaded scene keeps only what
    /// Program.BuildFirstScene and the game make.
    /// </summary>
    static StoryScene()
    {
        PlayerLoopDriver.BuildScene += s => { if (build != null) build(s); };
    }


    /// <summary>
    /// A fresh run: the first scene is built and its first frame runs.
    /// </summary>
    public static GameManager FreshRun(string dir)
    {
        GameProcess.New();
        // Clears the previous test's level builder so that no scene built during this boot gets
        // that test's objects.
        build = null;
        // Data and save folders both point at dir. Calling FreshRun twice with the same dir lets
        // the second boot read what the first one saved, as the language test does.
        PlayerLoopDriver.SetDataFolders(dir, dir);
        // Resets the global language, which an earlier test may have changed, before the boot
        // reads it.
        LocalizationManager.CurrentLanguage = "English";
        Program.BuildFirstScene();
        // The first frame runs GameManager's boot, so the singleton returned below is set up by
        // then.
        PlayerLoopDriver.Frame();
        return MonoSingleton<GameManager>.instance;
    }

    /// <summary>
    /// Loads the level as a chapter does; extra builds the level's own objects (triggers, cinematics).
    /// </summary>
    public static GameObject LoadLevel(Action extra = null)
    {
        // Must follow FreshRun, because the GameManager and scene manager singletons read here
        // come from the first scene's frame.
        GameManager gm = MonoSingleton<GameManager>.instance;
        // Registers the scene names that the load below and later triggers go through: the first
        // scene, the loading screen, the level and the score screen.
        PlayerLoopDriver.SetBuildScenes(Program.FirstScene, "LoadingScreen", Level, ScoreScreen);
        // Adds database entries for the two scenes the tests load. Only the level is flagged as a
        // game scene; the tests later compare currentSceneData.sceneName against these names.
        SceneDatabase db = MonoSingleton<GARRINOSceneManager>.instance.sceneDatabase;
        db.scenes.Add(new MySceneData { id = 2, sceneName = Level, isGameScene = true, name = "1-1" });
        db.scenes.Add(new MySceneData { id = 3, sceneName = ScoreScreen, isGameScene = false, name = "Score" });

        // The player prefab, with the components the player code uses. The object that LoadLevel
        // returns is whatever gm.GetPlayer() gives after the load, not this prefab.
        GameObject aragami = PlayerLoopDriver.CreatePrefab("Aragami", typeof(Animator), typeof(CharacterController),
            typeof(CapsuleCollider), typeof(ShadowSystemsController), typeof(AssassinationSystemsController), typeof(PlayerController),
            typeof(IKControllerEdu));
        aragami.tag = "Player";
        new GameObject("Eyes").transform.SetParent(aragami.transform, false);
        new GameObject("Effects").transform.SetParent(aragami.transform, false);
        GameObject shadows = new GameObject("Shadows", typeof(ParticleSystem));
        shadows.transform.SetParent(aragami.transform, false);
        // Points the shadow controller's particle field at the child system rather than one on the
        // root.
        aragami.GetComponent<ShadowSystemsController>().particlesShadows = shadows.GetComponent<ParticleSystem>();
        gm.prefabAragami = aragami;

        // Runs for every scene built from now on. The loading screen and score screen get only the
        // common objects. The level also gets BuildLevel and then extra, so extra can find Yamiko,
        // Raven and CanvasGame by name.
        build = s =>
        {
            BuildCommon();
            if (s.name != Level)
            {
                return;
            }
            BuildLevel();
            if (extra != null)
            {
                extra();
            }
        };
        // The load is requested through the game's scene manager. Two frames pass before GetPlayer
        // is read, by which time the level is built and the player spawned.
        MonoSingleton<GARRINOSceneManager>.instance.LoadScene(Level, false, false, 0f);
        PlayerLoopDriver.Frame();
        PlayerLoopDriver.Frame();
        return gm.GetPlayer();
    }


    /// <summary>
    /// Makes a named child of parent that carries a TextMeshProUGUI and returns that component.
    /// </summary>
    static TextMeshProUGUI Text(GameObject parent, string name)
    {
        return GameProcess.Child(parent, name, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
    }

    /// <summary>What every scene holds: the camera, the canvases and the event system.</summary>
    static void BuildCommon()
    {
        // The main camera carries the image effects, camera settings and controller, plus the
        // CinematicEventManager that the cinematic tests call for steps, segment ends and
        // comments. Its MainCamera tag is what Camera.main finds.
        GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(UnityStandardAssets.ImageEffects.BlurOptimized),
            typeof(UnityStandardAssets.CinematicEffects.LensAberrations), typeof(UnityStandardAssets.CinematicEffects.DepthOfField),
            typeof(CameraSettings), typeof(CameraController), typeof(CinematicEventManager));
        camera.GetComponent<CameraSettings>().helperTransform = GameProcess.Child(camera, "Helper").transform;
        camera.tag = "MainCamera";

        // CanvasGlobal holds the fade image, the black bars and the movie player that the movie
        // tests reach through GameManager.
        GameObject canvasGlobal = new GameObject("CanvasGlobal", typeof(Canvas));
        GameProcess.Child(canvasGlobal, "Fade", typeof(Image));
        GameProcess.Child(canvasGlobal, "BlackBars", typeof(CanvasGroup), typeof(CanvasGroupTools));
        GameProcess.Child(canvasGlobal, "MovieManager", typeof(CanvasGroup), typeof(AudioSource), typeof(MovieManager));
        // BuildLevel finds CanvasGame by this name and hangs the level's UI under it.
        GameObject canvasGame = new GameObject("CanvasGame", typeof(Canvas), typeof(CanvasGroup), typeof(CanvasGroupTools));
        foreach (string canvas in new[] { "Canvas3D", "CanvasCamera", "CanvasInteractive" })
        {
            new GameObject(canvas, typeof(Canvas), typeof(CanvasGroup), typeof(CanvasGroupTools));
        }
        new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem), typeof(InControl.InControlInputModule));
    }

    static void BuildLevel()
    {
        // Relies on BuildCommon having already run for this scene, since it looks CanvasGame up by
        // name.
        GameObject canvasGame = GameObject.Find("CanvasGame");
        // Empty Yamiko and Raven objects. Companion and the cinematic helper find them by name and
        // fill them in.
        new GameObject("Yamiko");
        new GameObject("Raven");
        GameProcess.Child(canvasGame, "UI_Objectives", typeof(RectTransform));
        new GameObject("NetworkManager", typeof(PhotonView), typeof(NetworkManager)).tag = "NetworkManager";

        // The message object stays inactive while its UIEventMessage is added and filled, so the
        // component wakes only after its four corner texts and score fields are set.
        // messageTexts[0], the TL corner, is where the objective tests read the objective text.
        GameObject messages = GameProcess.Child(canvasGame, "UI_EventMessage");
        messages.SetActive(false);
        UIEventMessage em = messages.AddComponent<UIEventMessage>();
        em.messageTexts = new[] { Text(messages, "TL"), Text(messages, "TR"), Text(messages, "BL"), Text(messages, "BR") };
        em.scoreText = Text(messages, "Score");
        em.scoreReasonText = Text(messages, "Reason");
        messages.SetActive(true);

        GameObject subs = GameProcess.Child(canvasGame, "Subtitles", typeof(CanvasGroup), typeof(CanvasGroupTools));
        subs.AddComponent<SubtitleScript>().subtitleText = Text(subs, "Text");

        // The Hold image is the bar whose fillAmount the skip test checks.
        GameObject skip = GameProcess.Child(canvasGame, "UI_Skip", typeof(CanvasGroup), typeof(CanvasGroupTools));
        skip.AddComponent<UI_Skip>().imgHold = GameProcess.Child(skip, "Hold", typeof(Image)).GetComponent<Image>();

        GameObject dialog = GameProcess.Child(canvasGame, "CinematicDialog", typeof(CanvasGroup), typeof(CanvasGroupTools));
        CinematicDialogUI dui = dialog.AddComponent<CinematicDialogUI>();
        dui.subtitleText = Text(dialog, "Text");
        dui.prompt = GameProcess.Child(dialog, "Prompt", typeof(Image)).GetComponent<Image>();

        // The objective marker prefab that ObjectiveManager places per target. Each marker shows
        // its distance in the legacy Text child.
        GameObject marker = PlayerLoopDriver.CreatePrefab("UI_Objective", typeof(RectTransform), typeof(CanvasGroup), typeof(CanvasGroupTools), typeof(ObjectiveUI));
        GameObject distance = new GameObject("Distance", typeof(Text));
        distance.transform.SetParent(marker.transform, false);
        marker.GetComponent<ObjectiveUI>().distanceText = distance.GetComponent<Text>();

        // Holds two entries: DEFAULT, the id the manager is expected to report once an objective
        // is cleared, and DEFEAT_YAMI. The tests register the term OBJECTIVES/DEFEAT_YAMI as
        // "Defeat Yami" and expect that text on screen, not the entry's own "Defeat her".
        ObjectiveDatabase od = ScriptableObject.CreateInstance<ObjectiveDatabase>();
        od.Data.Add(new ObjectiveDatabase.ObjectiveData { id = ObjectiveDatabase.ObjectiveID.DEFAULT, textID = "OBJECTIVES/DEFAULT" });
        od.Data.Add(new ObjectiveDatabase.ObjectiveData { id = ObjectiveDatabase.ObjectiveID.DEFEAT_YAMI, textID = "OBJECTIVES/DEFEAT_YAMI", text = "Defeat her" });
        // Created inactive so the manager wakes with its database and marker prefab already set.
        GameObject objectives = new GameObject("ObjectiveManager");
        objectives.SetActive(false);
        ObjectiveManager om = objectives.AddComponent<ObjectiveManager>();
        om.objectiveDatabase = od;
        om.uiobjectivePrefab = marker;
        objectives.SetActive(true);
    }

    /// <summary>
    /// Adds (or replaces) a term of the global language source, one text per language in the
    /// source's order.
    /// </summary>
    public static void Term(string term, params string[] texts)
    {
        // Writes into the first global source, which lives on between tests, so terms and added
        // languages carry over to later tests.
        LanguageSourceData source = LocalizationManager.Sources[0];
        TermData data = source.AddTerm(term);
        // The loop is bounded by both lengths. Extra texts are dropped, and languages past the
        // given texts keep their current value. With English then Spanish, Term(t, "Follow me.",
        // "Sígueme.") fills slots 0 and 1; with one text only slot 0 changes.
        for (int i = 0; i < texts.Length && i < data.Languages.Length; i++)
        {
            data.Languages[i] = texts[i];
        }
    }

    /// <summary>Gives the level's "Yamiko" object the companion its prefab holds (body, spirit, light, collider).</summary>
    public static Yamiko Companion()
    {
        // Needs LoadLevel's builder to have made Yamiko, so call it from extra, which runs after
        // BuildLevel.
        GameObject go = GameObject.Find("Yamiko");
        // Kept inactive while components and references are set, so Yamiko and its face script
        // wake with them filled in.
        go.SetActive(false);
        go.AddComponent<CharacterController>();
        go.AddComponent<Animator>();
        Yamiko yamiko = go.AddComponent<Yamiko>();
        YamikoBlendShapesScript face = go.AddComponent<YamikoBlendShapesScript>();
        face.headRenderer = GameProcess.Child(go, "Head", typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
        face.headRenderer.sharedMesh = new Mesh();
        yamiko.body = GameProcess.Child(go, "Body", typeof(Animator), typeof(IKControllerEdu));
        yamiko.yamikoAnimator = yamiko.body.GetComponent<Animator>();
        GameProcess.Child(yamiko.body, "Eyes");
        SkinnedMeshRenderer skin = GameProcess.Child(yamiko.body, "Skin", typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
        skin.sharedMaterial = new Material(Shader.Find("Standard"));
        yamiko.model = skin.transform;
        yamiko.skeleton = GameProcess.Child(yamiko.body, "Skeleton").transform;
        yamiko.spirit = GameProcess.Child(go, "Spirit", typeof(ParticleSystem));
        GameProcess.Child(yamiko.spirit, "Trail", typeof(ParticleSystem));
        yamiko.particlesBody = GameProcess.Child(go, "BodyParticles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        yamiko.yamikoLight = GameProcess.Child(go, "Light", typeof(Light));
        yamiko.particlesSmoke = PlayerLoopDriver.CreatePrefab("Smoke");
        yamiko.yamikoCollider = go.AddComponent<SphereCollider>();
        yamiko.clothCamera = GameProcess.Child(go, "ClothCamera", typeof(Camera)).GetComponent<Camera>();
        // Starts the companion invisible; the bells test checks it is invisible before the
        // cinematic and again after it.
        yamiko.state = Yamiko.YAMIKO_STATE.INVISIBLE;
        go.SetActive(true);
        return yamiko;
    }


}

/// <summary>
/// Objectives and level triggers (ObjectiveManager, ObjectiveUI, the SafeTrigger family,
/// TriggerEndLevel to the score screen).
/// </summary>
public class StoryObjectiveTests
{
    /// <summary>
    /// Walks the spawned player through an objective trigger and an end-level trigger by raising
    /// their collider messages directly.
    /// </summary>
    [Fact]
    public void WalkingThroughObjectiveTriggerShowsMarkerAndEndTriggerLoadsScoreScreen()
    {
        GameManager gm = StoryScene.FreshRun(GameProcess.NewFolder());
        StoryScene.Term("OBJECTIVES/DEFEAT_YAMI", "Defeat Yami");
        // These locals are filled by the extra builder, which runs inside LoadLevel when the level
        // scene is built.
        Transform gate = null;
        TriggerSetObjective setObjective = null;
        TriggerEndLevel endLevel = null;
        GameObject player = StoryScene.LoadLevel(() =>
        {
            gate = new GameObject("Gate").transform;
            gate.position = new Vector3(0f, 0f, 20f);
            // The objective's name comes from the trigger's parent: currentObjective is expected
            // to equal this zone name.
            GameObject zone = new GameObject("Obj_FindTheGate");
            GameObject trigger = new GameObject("TriggerSetObjective", typeof(BoxCollider));
            trigger.transform.SetParent(zone.transform);
            setObjective = trigger.AddComponent<TriggerSetObjective>();
            setObjective.objectiveID = ObjectiveDatabase.ObjectiveID.DEFEAT_YAMI;
            // The gate stands 20 units along z; the marker is expected to target it and read "20
            // m".
            setObjective.targets.Add(gate);
            setObjective.isShownOnTrigger = true;
            endLevel = new GameObject("TriggerEndLevel", typeof(BoxCollider)).AddComponent<TriggerEndLevel>();
        });
        Assert.NotNull(player);
        Collider body = player.GetComponent<Collider>();

        // Enter and then stay are both raised, in the order a collider would send them.
        GameProcess.Raise(setObjective, "OnTriggerEnter", body);
        GameProcess.Raise(setObjective, "OnTriggerStay", body);
        GameProcess.Frames(5);

        ObjectiveManager om = MonoSingleton<ObjectiveManager>.instance;
        Assert.Equal("Obj_FindTheGate", om.currentObjective);
        Assert.Equal(ObjectiveDatabase.ObjectiveID.DEFEAT_YAMI, om.objectiveData.id);
        GameObject marker = Assert.Single(om.objectiveUIs);
        ObjectiveUI ui = marker.GetComponent<ObjectiveUI>();
        Assert.Same(gate, ui.target);
        // The top-left corner shows the term's translation, "Defeat Yami", not the database's
        // fallback text.
        Assert.Equal("Defeat Yami", gm.GetEventMessageUI().messageTexts[0].text);
        Assert.True(ui.visible);
        Assert.Equal("20 m", ui.distanceText.text);

        GameProcess.Raise(endLevel, "OnTriggerEnter", body);
        GameProcess.Frames(40);

        // Unity's == reports a destroyed object as null, so this checks that the trigger went away
        // with the level once the score screen became active.
        Assert.True(endLevel == null);
        Assert.Equal(StoryScene.ScoreScreen, SceneManager.GetActiveScene().name);
        Assert.Equal(StoryScene.ScoreScreen, gm.levelState.currentSceneData.sceneName);
    }

    /// <summary>
    /// Sets an objective in code with no trigger; its marker stays hidden until Raven is summoned
    /// with C, and scroll markers also need a skill.
    /// </summary>
    [Fact]
    public void SummonRavenShowsTheObjectiveAndTheScrollMarkersOnlyOnceTheirSkillIsUnlocked()
    {
        GameManager gm = StoryScene.FreshRun(GameProcess.NewFolder());
        StoryScene.Term("OBJECTIVES/DEFEAT_YAMI", "Defeat Yami");
        Transform gate = null;
        StoryScene.LoadLevel(() =>
        {
            gate = new GameObject("Gate").transform;
            gate.position = new Vector3(0f, 0f, 20f);
        });
        ObjectiveManager om = MonoSingleton<ObjectiveManager>.instance;
        // The scroll marker prefab is set after the level loads and before AddScrollUI uses it.
        om.uiscrollPrefab = PlayerLoopDriver.CreatePrefab("UI_Scroll", typeof(RectTransform), typeof(CanvasGroup), typeof(CanvasGroupTools), typeof(ObjectiveUI));
        om.SetObjective(ObjectiveDatabase.ObjectiveID.DEFEAT_YAMI, gate);
        om.AddScrollUI(new GameObject("SkillScroll").transform);
        GameProcess.Frames(2);
        ObjectiveUI marker = om.objectiveUIs[0].GetComponent<ObjectiveUI>();
        ObjectiveUI scroll = om.scrollUIs[0].GetComponent<ObjectiveUI>();
        // Right after SetObjective, before any summon, the marker is hidden and the corner text is
        // empty.
        Assert.False(marker.visible);
        Assert.Equal(string.Empty, gm.GetEventMessageUI().messageTexts[0].text);

        // The C press is expected to show the objective text and marker. The scroll marker stays
        // hidden while CROW_UNLOCKABLES is locked.
        ShadowPowersTests.Press(KeyCode.C);
        Assert.Equal("Defeat Yami", gm.GetEventMessageUI().messageTexts[0].text);
        Assert.True(marker.visible);
        Assert.False(scroll.visible);

        // Once the skill is unlocked, the next C press also shows the scroll marker.
        Assert.True(gm.data.gameSkillTree.UnlockSkill(SkillData.SkillID.CROW_UNLOCKABLES));
        ShadowPowersTests.Press(KeyCode.C);
        Assert.True(scroll.visible);
    }

    /// <summary>
    /// Creates an object at pos with a LightGenerator; the barriers below list these.
    /// </summary>
    static LightGenerator Generator(string name, Vector3 pos)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = pos;
        return go.AddComponent<LightGenerator>();
    }

    [Fact]
    public void MarkersGoToAnActiveBarriersGeneratorsAndBreakingTheLastClearsTheObjective()
    {
        GameManager gm = StoryScene.FreshRun(GameProcess.NewFolder());
        StoryScene.Term("OBJECTIVES/DEFEAT_YAMI", "Defeat Yami");
        LightHazard barrier = null;
        LightHazard dark = null;
        Transform gate = null;
        LightGenerator near = null;
        LightGenerator far = null;
        StoryScene.LoadLevel(() =>
        {
            near = Generator("NearGenerator", new Vector3(0f, 0f, 10f));
            far = Generator("FarGenerator", new Vector3(0f, 0f, 30f));
            // Only Barrier is set active. DarkBarrier keeps its default and shares the near
            // generator.
            barrier = new GameObject("Barrier", typeof(BoxCollider)).AddComponent<LightHazard>();
            barrier.isActive = true;
            barrier.generators.AddRange(new[] { near, far });
            dark = new GameObject("DarkBarrier", typeof(BoxCollider)).AddComponent<LightHazard>();
            dark.generators.Add(near);
            gate = new GameObject("Gate").transform;
            gate.position = new Vector3(0f, 0f, 50f);
        });
        ObjectiveManager om = MonoSingleton<ObjectiveManager>.instance;

        om.SetObjective(ObjectiveDatabase.ObjectiveID.DEFEAT_YAMI, new List<Transform> { barrier.transform, dark.transform, gate }, true, false, false);
        GameProcess.Frames(3);

        // Expected markers, in order: near, far, gate. The active barrier's entry is replaced by
        // its two generators, the DarkBarrier entry gets no marker, and the gate keeps its own.
        Assert.Equal(new Transform[] { near.transform, far.transform, gate }, om.objectiveUIs.ConvertAll(m => m.GetComponent<ObjectiveUI>().target));
        // The distances along z are 10, 30 and 50, so near is closest. It is drawn at full alpha
        // and the second marker at 0.5.
        ObjectiveUI closest = om.GetClosestObjective();
        Assert.Same(near.transform, closest.target);
        Assert.Equal(1f, closest.GetComponent<CanvasGroupTools>().desiredAlpha);
        Assert.Equal(0.5f, om.objectiveUIs[1].GetComponent<CanvasGroupTools>().desiredAlpha);
        Assert.Equal("Defeat Yami", gm.GetEventMessageUI().messageTexts[0].text);

        // Hidden during a cinematic.
        gm.gameCinematic = true;
        GameProcess.Frames(1);
        Assert.All(om.objectiveUIs, m => Assert.False(m.GetComponent<ObjectiveUI>().visible));
        gm.gameCinematic = false;

        // Breaking one generator drops its marker; breaking the last one ends the objective.
        barrier.DisconnectGenerator(near);
        Assert.Equal(2, om.objectiveUIs.Count);
        Assert.Equal(ObjectiveDatabase.ObjectiveID.DEFEAT_YAMI, om.objectiveData.id);
        // Cutting far, the barrier's last generator, is expected to clear the whole objective, the
        // gate's marker included, and fall back to DEFAULT.
        barrier.DisconnectGenerator(far);
        GameProcess.Frames(1);
        Assert.Empty(om.objectiveUIs);
        Assert.Equal(ObjectiveDatabase.ObjectiveID.DEFAULT, om.objectiveData.id);
        Assert.Equal(string.Empty, gm.GetEventMessageUI().messageTexts[0].text);
        // The marker objects themselves are destroyed, not only dropped from the list.
        Assert.Empty(GameObject.FindObjectsOfType<ObjectiveUI>());
    }

    /// <summary>
    /// Checks that a trigger flagged to wait for no active objective does nothing while one is set
    /// and fires once it is cleared.
    /// </summary>
    [Fact]
    public void ATriggerThatWaitsForNoObjectiveFiresOnlyOnceTheCurrentOneIsCleared()
    {
        StoryScene.FreshRun(GameProcess.NewFolder());
        TriggerSetObjective first = null;
        TriggerSetObjective waiting = null;
        TriggerClearObjective clear = null;
        GameObject player = StoryScene.LoadLevel(() =>
        {
            first = Objective("Obj_Yami");
            waiting = Objective("Obj_Explore");
            waiting.onlyTriggerIfNoObjectiveActive = true;
            clear = new GameObject("TriggerClearObjective", typeof(BoxCollider)).AddComponent<TriggerClearObjective>();
        });
        Collider body = player.GetComponent<Collider>();
        ObjectiveManager om = MonoSingleton<ObjectiveManager>.instance;

        GameProcess.Raise(first, "OnTriggerEnter", body);
        GameProcess.Raise(first, "OnTriggerStay", body);
        GameProcess.Frames(2);
        Assert.Equal("Obj_Yami", om.currentObjective);

        // While Obj_Yami is active, the waiting trigger neither fires nor sets hasTriggered, so it
        // can still fire later.
        GameProcess.Raise(waiting, "OnTriggerEnter", body);
        GameProcess.Raise(waiting, "OnTriggerStay", body);
        GameProcess.Frames(2);
        Assert.False(waiting.hasTriggered);
        Assert.Equal("Obj_Yami", om.currentObjective);

        GameProcess.Raise(clear, "OnTriggerEnter", body);
        GameProcess.Frames(1);
        Assert.Equal(string.Empty, om.currentObjective);
        // Only a stay message is raised now. The player never left the trigger, and the stay check
        // fires it once no objective is active.
        GameProcess.Raise(waiting, "OnTriggerStay", body);
        GameProcess.Frames(2);

        Assert.True(waiting.hasTriggered);
        Assert.Equal("Obj_Explore", om.currentObjective);
        Assert.Same(waiting, om.lastObjectiveTrigger);
    }

    /// <summary>
    /// Makes a DEFEAT_YAMI objective trigger under a new parent named zone; that parent's name
    /// becomes the objective's name.
    /// </summary>
    static TriggerSetObjective Objective(string zone)
    {
        GameObject trigger = new GameObject("TriggerSetObjective", typeof(BoxCollider));
        trigger.transform.SetParent(new GameObject(zone).transform);
        TriggerSetObjective t = trigger.AddComponent<TriggerSetObjective>();
        t.objectiveID = ObjectiveDatabase.ObjectiveID.DEFEAT_YAMI;
        return t;
    }
}

/// <summary>
/// Dialogue, subtitles and language (SubtitleScript, ConversationsDatabase, ConversationSet
/// export/import, CinematicDialogUI and its segment, I2 translations, the language setting).
/// </summary>
public class StoryDialogueTests
{
    /// <summary>
    /// Builds one Level11 set named "11" that holds conversation "03". The triggers address it as
    /// "11/03", set name then conversation name. The first line, by Yamiko, has a voice event and
    /// 2-second durations; the second, by Aragami, keeps the defaults.
    /// </summary>
    internal static ConversationsDatabase Database()
    {
        ConversationsDatabase db = ScriptableObject.CreateInstance<ConversationsDatabase>();
        ConversationSet set = db.AddNewItem(ConversationSet.Conversation_Category.Level11);
        set.name = "11";
        ConversationData conv = set.AddNewItem();
        conv.name = "03";
        conv.lines.Add(new ConversationData.D_Line
        {
            lineId = "DIALOG/11_03_01", audioAuthor = AudioVODatabase.DIALOG_AUDIO_AUTHOR.YAMIKO,
            audioSpecific = "VO/Dialog/YAMIKO/FollowMe", duration = 2f, textDuration = 2f,
        });
        conv.lines.Add(new ConversationData.D_Line { lineId = "DIALOG/11_03_02", audioAuthor = AudioVODatabase.DIALOG_AUDIO_AUTHOR.ARAGAMI });
        return db;
    }

    [Fact]
    public void SubtitleTriggerShowsTheLinesInTheSavedLanguage()
    {
        // Adds Spanish to the shared source, making it the second language slot that Term fills
        // below. It stays added for later tests.
        LocalizationManager.Sources[0].AddLanguage("Spanish", "es");
        StoryScene.Term("DIALOG/11_03_01", "Follow me.", "Sígueme.");
        StoryScene.Term("DIALOG/11_03_02", "Who are you?", "¿Quién eres?");
        string dir = GameProcess.NewFolder();
        // The first boot saves Spanish in the local settings under dir. The second boot from the
        // same dir is expected to load them and switch the current language.
        GameManager first = StoryScene.FreshRun(dir);
        first.data.local.game_language = "Spanish";
        first.data.SaveLocalSettings();

        GameManager gm = StoryScene.FreshRun(dir);
        // The finally restores English for the tests that follow, whether or not the asserts pass.
        try
        {
            Assert.Equal("Spanish", LocalizationManager.CurrentLanguage);
            gm.conversationsDatabase = Database();
            TriggerSubtitles trigger = null;
            GameObject player = StoryScene.LoadLevel(() =>
            {
                trigger = new GameObject("TriggerSubtitles", typeof(BoxCollider)).AddComponent<TriggerSubtitles>();
                trigger.subtitleID = "11/03";
            });

            GameProcess.Raise(trigger, "OnTriggerEnter", player.GetComponent<Collider>());
            GameProcess.Frames(4);

            SubtitleScript subs = gm.GetSubtitleScript();
            // Expects the Spanish text of the first line, in Yamiko's author colour, with its
            // voice event posted to Fabric.
            Assert.Equal("Sígueme.", subs.subtitleText.text);
            Assert.Equal(ConversationData.D_Line.GetAuthorColor(AudioVODatabase.DIALOG_AUDIO_AUTHOR.YAMIKO), subs.subtitleText.color);
            Assert.Contains(Fabric.EventManager.Instance.PostedEvents, e => e.eventName == "VO/Dialog/YAMIKO/FollowMe");

            // After 130 more frames the first line is expected to be over and the second to show,
            // with the conversation still active.
            GameProcess.Frames(130);
            Assert.Equal("¿Quién eres?", subs.subtitleText.text);
            Assert.True(subs.IsConversationActive());
        }
        finally
        {
            LocalizationManager.CurrentLanguage = "English";
        }
    }

    [Fact]
    public void ConversationSetExportIsReadBackByImportIntoTheSetOfItsCategory()
    {
        string dir = GameProcess.NewFolder();
        StoryScene.FreshRun(dir);
        // Export writes into Saves under the data folder. The file name carries the category, here
        // Conversations_Level11.json.
        Directory.CreateDirectory(Path.Combine(dir, "Saves"));
        ConversationsDatabase db = Database();
        ConversationSet set = db.Data[0];
        // Sets a non-default pose, speaker and audio length so the round trip is checked on fields
        // that would otherwise stay at their defaults.
        set.conversations[0].lines[0].yamikoPose = (Yamiko.YAMIKO_POSE)1;
        set.conversations[0].lines[1].speaker = 1;
        set.conversations[0].lines[1].audioLength = AudioVODatabase.DIALOG_AUDIO_LENGTH.BOTH;

        set.Export();
        SimpleJSON.JSONNode json = SimpleJSON.JSON.Parse(File.ReadAllText(Path.Combine(dir, "Saves", "Conversations_Level11.json")));
        Assert.Equal("03", json["data"][0]["name"].Value);
        Assert.Equal(2, json["data"][0]["lines"].Count);
        // Exporting another set keeps the first one's file.
        ConversationSet other = db.AddNewItem(ConversationSet.Conversation_Category.Enemies);
        other.AddNewItem().name = "07";
        other.Export();

        // A new set with only its category given; Import is expected to pick the file by that
        // category.
        ConversationSet read = new ConversationSet { level = ConversationSet.Conversation_Category.Level11 };
        read.Import();
        ConversationData conv = Assert.Single(read.conversations);
        Assert.Equal("03", conv.name);
        Assert.Equal(2, conv.lines.Count);
        Assert.Equal(AudioVODatabase.DIALOG_AUDIO_AUTHOR.YAMIKO, conv.lines[0].audioAuthor);
        Assert.Equal("VO/Dialog/YAMIKO/FollowMe", conv.lines[0].audioSpecific);
        Assert.Equal((Yamiko.YAMIKO_POSE)1, conv.lines[0].yamikoPose);
        Assert.Equal(1, conv.lines[1].speaker);
        Assert.Equal(AudioVODatabase.DIALOG_AUDIO_LENGTH.BOTH, conv.lines[1].audioLength);
    }

    [Fact]
    public void CinematicDialogSegmentTypesEachLineAndAPressCompletesThenAdvances()
    {
        const string first = "Follow me, the shadows will hide us from the guards.";
        // A long first line, so that typing is still running after the 60 frames waited below.
        StoryScene.Term("DIALOG/11_03_01", first);
        StoryScene.Term("DIALOG/11_03_02", "Who are you?");
        GameManager gm = StoryScene.FreshRun(GameProcess.NewFolder());
        gm.conversationsDatabase = Database();
        GameObject player;
        // With no scripts the cinematic starts with no segments, so the dialog segment added below
        // becomes its only one.
        GARRINO_Cinematic2 cine = StoryCinematicTests.LoadLevelWithCinematic(out player);
        GameObject dialog = new GameObject("Dialog");
        dialog.transform.SetParent(cine.transform);
        CinematicDialogSegment segment = dialog.AddComponent<CinematicDialogSegment>();
        segment.dialogID = "11/03";
        GameObject yamiko = GameObject.Find("Yamiko");
        yamiko.AddComponent<Animator>();
        Transform frame0 = new GameObject("Frame0").transform;
        frame0.position = new Vector3(1f, 2f, 3f);
        Transform frame1 = new GameObject("Frame1").transform;
        frame1.position = new Vector3(-1f, 2f, 3f);
        segment.actorProperties = new[]
        {
            new CinematicDialogSegment.Actor_Properties { gameObject = yamiko, cameraFrame = frame0 },
            new CinematicDialogSegment.Actor_Properties { isAragami = true, cameraFrame = frame1 },
        };
        cine.segments = new CinematicSegment[] { segment };
        gm.conversationsDatabase.Data[0].conversations[0].lines[1].speaker = 1;
        // One frame lets the segment's Start run before the trigger is raised.
        GameProcess.Frames(1);

        GameProcess.Raise(cine, "OnTriggerStay", player.GetComponent<Collider>());
        GameProcess.Frames(4);
        CinematicDialogUI ui = gm.GetCinematicDialogUI();
        Assert.True(gm.gameDialog);
        Assert.True(Vector3.Distance(frame0.position, Camera.main.transform.position) < 0.5f);
        Assert.True(ui.lineAnimation);
        Assert.StartsWith("F", ui.subtitleText.text);

        // After the first second a press completes the line being typed, and the next one moves on.
        GameProcess.Frames(60);
        Assert.True(ui.lineAnimation);
        Assert.NotEqual(first, ui.subtitleText.text);
        // F held for one frame and then released makes one press. The first press ends the typing
        // and shows the full line. The second moves to the next line, and the third, after the
        // last line, closes the dialog and stops the cinematic.
        Input.SetKey(KeyCode.F, true);
        GameProcess.Frames(1);
        Input.SetKey(KeyCode.F, false);
        GameProcess.Frames(2);
        Assert.Equal(first, ui.subtitleText.text);
        Assert.False(ui.lineAnimation);

        Input.SetKey(KeyCode.F, true);
        GameProcess.Frames(1);
        Input.SetKey(KeyCode.F, false);
        GameProcess.Frames(40);
        Assert.Equal("Who are you?", ui.subtitleText.text);
        Assert.True(Vector3.Distance(frame1.position, Camera.main.transform.position) < 0.5f);

        Input.SetKey(KeyCode.F, true);
        GameProcess.Frames(1);
        Input.SetKey(KeyCode.F, false);
        GameProcess.Frames(2);
        Assert.False(gm.gameDialog);
        Assert.False(cine.isPlaying);
        Assert.Contains(Fabric.EventManager.Instance.PostedEvents, e => e.eventName == "UI/CinematicDialog/Forward");
    }

    [Fact]
    public void CameraEventShowsACinematicCommentDuringTheCinematic()
    {
        StoryScene.Term("DIALOG/11_03_01", "Follow me.");
        GameManager gm = StoryScene.FreshRun(GameProcess.NewFolder());
        gm.conversationsDatabase = Database();
        GameObject player;
        GARRINO_Cinematic2 cine = StoryCinematicTests.LoadLevelWithCinematic(out player, typeof(CinematicScript_Empty));
        GameProcess.Raise(cine, "OnTriggerStay", player.GetComponent<Collider>());
        GameProcess.Frames(2);
        Assert.True(gm.gameCinematic);

        // A comment launched from the camera's event manager while the cinematic plays shows the
        // first line of "11/03" in the subtitle UI.
        Camera.main.GetComponent<CinematicEventManager>().LaunchCinematicComment("11/03");
        GameProcess.Frames(2);

        Assert.Equal("Follow me.", gm.GetSubtitleScript().subtitleText.text);
    }
}

/// <summary>
/// Cinematics (GARRINO_Cinematic2, CinematicSegment and the CinematicScript_* steps,
/// CinematicEventManager, CinematicManager, skipping, the next level, movies, credits).
/// </summary>
public class StoryCinematicTests
{
    /// <summary>A level holding a cinematic trigger with one segment object per script.</summary>
    internal static GARRINO_Cinematic2 LoadLevelWithCinematic(out GameObject player, params Type[] scripts)
    {
        return LoadLevelWithCinematic(out player, null, scripts);
    }

    /// <summary>As above; extra builds more of the level first (what the scripts' Start looks up).</summary>
    internal static GARRINO_Cinematic2 LoadLevelWithCinematic(out GameObject player, Action extra, params Type[] scripts)
    {
        GARRINO_Cinematic2 cine = null;
        player = StoryScene.LoadLevel(() =>
        {
            if (extra != null)
            {
                extra();
            }
            // The root is named for cinematic 122; the CinematicManager test expects this one to
            // be turned back on.
            GameObject root = new GameObject("TriggerCinematic122", typeof(BoxCollider));
            cine = root.AddComponent<GARRINO_Cinematic2>();
            List<CinematicSegment> segments = new List<CinematicSegment>();
            foreach (Type script in scripts)
            {
                // Each script gets its own child object with a CinematicSegment, in the order
                // given, so segments[i] holds scripts[i].
                GameObject s = new GameObject("Segment" + segments.Count);
                s.transform.SetParent(root.transform);
                CinematicScript cs = (CinematicScript)s.AddComponent(script);
                // The 122 step is given the level's Raven, and the 421c step a new emblem object.
                if (cs is CinematicScript_122)
                {
                    ((CinematicScript_122)cs).raven = GameObject.Find("Raven");
                }
                if (cs is CinematicScript_421c)
                {
                    ((CinematicScript_421c)cs).emblem = new GameObject("Emblem");
                }
                segments.Add(s.AddComponent<CinematicSegment>());
            }
            cine.segments = segments.ToArray();
        });
        // One frame lets the segments' Start run before a test raises the trigger.
        GameProcess.Frames(1);
        return cine;
    }

    [Fact]
    public void CinematicTriggerPlaysItsSegmentsAndTheLastStepLoadsScoreScreen()
    {
        GameManager gm = StoryScene.FreshRun(GameProcess.NewFolder());
        GameObject player;
        GARRINO_Cinematic2 cine = LoadLevelWithCinematic(out player, typeof(CinematicScript_122), typeof(CinematicScript_421c));
        // Segment 0 stops the music and segment 1 names its own event. After the hand-off, segment
        // 1's event is expected to be the one playing.
        cine.segments[0]._stopMusic = true;
        cine.segments[1].musicFabricEventName = "Music/Cinematic/Theme";

        GameProcess.Raise(cine, "OnTriggerStay", player.GetComponent<Collider>());
        GameProcess.Frames(2);

        Assert.True(gm.gameCinematic);
        Assert.Same(cine.segments[0], cine.currentSegment);
        Assert.True(player.GetComponent<PlayerController>().cinematic);
        // These are the positions where the 122 step puts the player and Raven; the skip test
        // expects the same player position.
        Assert.Equal(new Vector3(4.877f, -5.430f, 143.564f), player.transform.position);
        Assert.Equal(new Vector3(2.6747f, -4.4419f, 143.6057f), GameObject.Find("Raven").transform.position);
        Assert.Equal(CameraSettings.CAMERA_TYPE.STATIC, Camera.main.GetComponent<CameraSettings>().cameraType);
        Assert.Contains("Cinematic", Fabric.EventManager.Instance.ActivePresets);

        // Each segment's animation ends with an event on the camera.
        CinematicEventManager events = Camera.main.GetComponent<CinematicEventManager>();
        // Stands in for the animation event that ends a segment; each call moves currentSegment on
        // by one.
        events.EndSegment();
        Assert.Same(cine.segments[1], cine.currentSegment);
        // The first segment stops the music, the second starts its own: the hand-off keeps it.
        GameProcess.Frames(1);
        Assert.Equal("Music/Cinematic/Theme", MonoSingleton<MusicManager>.instance.m_currentPlayingEventName);
        events.EndSegment();
        // Once the last segment ends and 40 frames pass, the cinematic is over and control is
        // back, but the level is still active. The score screen is expected within the next 40
        // frames.
        GameProcess.Frames(40);

        Assert.True(cine.triggered);
        Assert.False(cine.isPlaying);
        Assert.False(gm.gameCinematic);
        Assert.False(player.GetComponent<PlayerController>().cinematic);
        Assert.Equal(CameraSettings.CAMERA_TYPE.GAME, Camera.main.GetComponent<CameraSettings>().cameraType);
        Assert.DoesNotContain("Cinematic", Fabric.EventManager.Instance.ActivePresets);
        Assert.Equal(StoryScene.Level, SceneManager.GetActiveScene().name);

        GameProcess.Frames(40);
        Assert.Equal(StoryScene.ScoreScreen, SceneManager.GetActiveScene().name);
        // The level ended on the cinematic: its final stats are kept for the score screen and the save.
        Assert.True(gm.levelState.lastGameSceneData.levelStats.completed);
    }

    [Fact]
    public void OnlyAHeldCancelSkipsTheCinematicAndItsRemainingSteps()
    {
        GameManager gm = StoryScene.FreshRun(GameProcess.NewFolder());
        GameObject player;
        GARRINO_Cinematic2 cine = LoadLevelWithCinematic(out player, typeof(CinematicScript_Empty), typeof(CinematicScript_122));
        GameProcess.Raise(cine, "OnTriggerStay", player.GetComponent<Collider>());
        GameProcess.Frames(2);
        UI_Skip skipUI = gm.GetSkipUI();

        // A tap shows the prompt but does not skip.
        Input.SetKey(KeyCode.Space, true);
        GameProcess.Frames(5);
        Input.SetKey(KeyCode.Space, false);
        GameProcess.Frames(2);
        Assert.True(cine.isPlaying);
        Assert.True(skipUI.timeToLive > 0f);
        Assert.Equal(0f, skipUI.imgHold.fillAmount);

        // A 45-frame hold is expected to skip. The later 122 step is marked finished, and the
        // player ends where that step places it, even though its segment never started.
        Input.SetKey(KeyCode.Space, true);
        GameProcess.Frames(45);
        Input.SetKey(KeyCode.Space, false);
        GameProcess.Frames(2);

        Assert.False(cine.isPlaying);
        Assert.False(gm.gameCinematic);
        Assert.False(player.GetComponent<PlayerController>().cinematic);
        Assert.Equal(0f, skipUI.timeToLive);
        Assert.True(cine.segments[1].cinematicScript.finished);
        Assert.Equal(new Vector3(4.877f, -5.430f, 143.564f), player.transform.position);
        // The triggered achievements sit in a private field read by reflection; the SKIP entry is
        // expected to be set.
        bool[] achievements = (bool[])typeof(GameManager).GetField("achievementsTriggered", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(gm);
        Assert.True(achievements[(int)GameManager.ACHIEVEMENTS.SKIP]);
    }

    [Fact]
    public void TheBellsCinematicRunsItsStepsAcrossSegmentsAndSavesTheBells()
    {
        GameManager gm = StoryScene.FreshRun(GameProcess.NewFolder());
        GameObject player;
        Yamiko yamiko = null;
        GARRINO_Cinematic2 next = null;
        // The extra builder adds the companion and a disabled second cinematic, which the last
        // bells step is expected to enable.
        GARRINO_Cinematic2 cine = LoadLevelWithCinematic(out player, () =>
        {
            yamiko = StoryScene.Companion();
            next = new GameObject("Cinematic132", typeof(BoxCollider)).AddComponent<GARRINO_Cinematic2>();
            next.segments = new CinematicSegment[0];
            next.enabled = false;
        }, typeof(CinematicScript_131a), typeof(CinematicScript_131b), typeof(CinematicScript_131c));
        PlayerController pc = player.GetComponent<PlayerController>();
        // Adds a weapon bone and bells to the player. The first step is expected to parent the
        // scene bells to the weapon bone, and the player's own bells are hidden until the end.
        pc.boneWeapon = new GameObject("Weapon").transform;
        pc.boneWeapon.SetParent(player.transform, false);
        pc.bells = new GameObject("Bells");
        pc.bells.transform.SetParent(player.transform, false);
        GameObject bells = new GameObject("SceneBells");
        ((CinematicScript_131a)cine.segments[0].cinematicScript).bells = bells;
        CinematicScript_131c last = (CinematicScript_131c)cine.segments[2].cinematicScript;
        last.bells = bells;
        last.cinematic132 = next;
        Assert.Equal(Yamiko.YAMIKO_STATE.INVISIBLE, yamiko.GetState());

        GameProcess.Raise(cine, "OnTriggerStay", player.GetComponent<Collider>());
        GameProcess.Frames(2);
        Assert.Equal(new Vector3(86.24f, -12.61f, -76.82f), player.transform.position);
        Assert.False(player.GetComponent<CharacterController>().enabled);
        Assert.False(pc.bells.activeSelf);

        // The camera's animation raises a step, then the segment's end; the next segment only queues its steps.
        CinematicEventManager events = Camera.main.GetComponent<CinematicEventManager>();
        // Step stands in for the animation's step event; in the first segment it moves the bells
        // to the weapon bone.
        events.Step();
        Assert.Same(pc.boneWeapon, bells.transform.parent);
        // Starting the second segment only queues its steps, so Yamiko stays invisible until the
        // Step call that follows.
        events.EndSegment();
        Assert.Same(cine.segments[1], cine.currentSegment);
        Assert.Equal(Yamiko.YAMIKO_STATE.INVISIBLE, yamiko.GetState());
        events.Step();
        Assert.Equal(Yamiko.YAMIKO_STATE.BODY, yamiko.GetState());
        Assert.Equal(new Vector3(88.48f, -12.56f, -77.194f), yamiko.transform.position);

        // Ending a segment runs the steps its animation did not reach.
        events.EndSegment();
        Assert.Equal(new Vector3(87f, -12.61f, -77.194f), player.transform.position);
        Assert.False(gm.data.save.bellsObtained);
        // The last end and two frames finish the cinematic. The scene bells are expected
        // destroyed, bellsObtained saved, the player's bells shown, its controller enabled, the
        // next cinematic enabled and Yamiko invisible again.
        events.EndSegment();
        GameProcess.Frames(2);

        Assert.True(bells == null);
        Assert.True(gm.data.save.bellsObtained);
        Assert.True(pc.bells.activeSelf);
        Assert.True(player.GetComponent<CharacterController>().enabled);
        Assert.True(next.enabled);
        Assert.Equal(Yamiko.YAMIKO_STATE.INVISIBLE, yamiko.GetState());
        Assert.False(cine.isPlaying);
        Assert.False(gm.gameCinematic);
    }

    [Fact]
    public void CinematicManagerIndexesTheCinematicsAndTurnsAllButTwoBackOn()
    {
        StoryScene.FreshRun(GameProcess.NewFolder());
        GameObject player;
        LoadLevelWithCinematic(out player, () =>
        {
            foreach (string name in new[] { "TriggerCinematic334", "TriggerCinematic335" })
            {
                GameObject root = new GameObject(name, typeof(BoxCollider));
                GameObject s = new GameObject("Segment");
                s.transform.SetParent(root.transform);
                s.AddComponent<CinematicScript_Empty>();
                root.AddComponent<GARRINO_Cinematic2>().segments = new[] { s.AddComponent<CinematicSegment>() };
            }
        }, typeof(CinematicScript_Empty));
        // Added after the level's three cinematics (122, 334, 335) exist, so Init is expected to
        // index all three.
        CinematicManager cm = new GameObject("CinematicManager").AddComponent<CinematicManager>();

        cm.Init();

        Assert.True(cm.Initialized());
        Assert.Equal(3, cm.cinematics.Length);
        for (int i = 0; i < 3; i++)
        {
            // Indexes run 0 to 2, in the order Init lists the cinematics.
            Assert.Equal(i, cm.GetCinematic(i).GetIndex());
        }
        Assert.Same(cm.cinematics[2].segments[0], cm.GetSegment(2, 0));
        // Index 3 is past the end: null is expected, along with a logged message that is captured
        // here.
        string log = GameProcess.Capture(() => Assert.Null(cm.GetCinematic(3)));
        Assert.Contains("No Cinematic with index: 3", log);

        // Off turns all three off; on turns 122 back on and leaves 334 and 335 off.
        cm.TurnCinematics(false);
        Assert.All(cm.cinematics, c => Assert.False(c.enabled));
        cm.TurnCinematics(true);
        Assert.All(cm.cinematics, c => Assert.Equal(c.name == "TriggerCinematic122", c.enabled));
    }

    [Fact]
    public void AMovieSegmentPlaysItsMovieFadesBeforeItsEndAndHandsOnToTheNextSegment()
    {
        GameManager gm = StoryScene.FreshRun(GameProcess.NewFolder());
        MovieTexture movie = new MovieTexture();
        GameObject player;
        GARRINO_Cinematic2 cine = LoadLevelWithCinematic(out player, typeof(CinematicScript_Empty));
        GameObject seg = new GameObject("MovieSegment");
        seg.transform.SetParent(cine.transform);
        MovieSegment movieSegment = seg.AddComponent<MovieSegment>();
        movieSegment.movie = movie;
        // The movie runs 3 seconds with fadeOnEnd, so the fade is expected to start one second
        // before its end.
        movieSegment.movieDuration = 3f;
        movieSegment.fadeOnEnd = true;
        // The movie segment goes first, so the empty segment after it must be current once the
        // movie ends.
        cine.segments = new CinematicSegment[] { movieSegment, cine.segments[0] };
        // The image and audio source must be set before the trigger starts the movie.
        MovieManager mm = Player(gm);
        GameProcess.Frames(1);

        GameProcess.Raise(cine, "OnTriggerStay", player.GetComponent<Collider>());
        GameProcess.Frames(2);
        Assert.True(mm.isPlaying);
        Assert.Same(movie, mm.movieImage.texture);
        GameProcess.Frames(60);
        Assert.True(movie.isPlaying);
        Assert.False(DG.Tweening.DOTween.IsTweening("FadeToBlack"));

        // One second before its end the screen starts to fade to black.
        GameProcess.Frames(80);
        Assert.True(DG.Tweening.DOTween.IsTweening("FadeToBlack"));
        Assert.Same(movieSegment, cine.currentSegment);
        GameProcess.Frames(45);

        Assert.False(mm.isPlaying);
        Assert.False(movie.isPlaying);
        Assert.Same(cine.segments[1], cine.currentSegment);
        Assert.True(cine.isPlaying);
    }

    /// <summary>The level's movie player under CanvasGlobal, with the image and sound its scene sets.</summary>
    static MovieManager Player(GameManager gm)
    {
        // GameManager hands back the MovieManager that BuildCommon made under CanvasGlobal. The
        // image is added under it, and the audio source is the component already on it.
        MovieManager mm = gm.GetMovieManager();
        GameObject image = new GameObject("Image", typeof(RawImage));
        image.transform.SetParent(mm.transform, false);
        mm.movieImage = image.GetComponent<RawImage>();
        mm.audioSource = mm.GetComponent<AudioSource>();
        return mm;
    }

    [Fact]
    public void AMovieTriggerPlaysOnceFromBlackAndGivesTheGameBackWhenItEnds()
    {
        GameManager gm = StoryScene.FreshRun(GameProcess.NewFolder());
        TriggerMovie trigger = null;
        GameObject player = StoryScene.LoadLevel(() =>
        {
            trigger = new GameObject("TriggerMovie", typeof(BoxCollider)).AddComponent<TriggerMovie>();
            trigger.movie = new MovieTexture();
            // 44100 × 10 samples at 44100 Hz mono make a 10-second clip, longer than the 3-second
            // movie.
            trigger.movieAudioClip = AudioClip.Create("Flashback", 44100 * 10, 1, 44100, false);
            trigger.movieDuration = 3f;
            trigger.delay = 0.5f;
            trigger.fromBlack = true;
        });
        MovieManager mm = Player(gm);
        CanvasGroup screen = mm.GetComponent<CanvasGroup>();
        Collider body = player.GetComponent<Collider>();
        GameProcess.Frames(120);

        // Not while the game runs slowed.
        Time.timeScale = 0.5f;
        GameProcess.Raise(trigger, "OnTriggerStay", body);
        // While the time scale is below 1 the trigger does not fire. Normal speed is restored
        // before the real raise.
        Assert.False(trigger.triggered);
        Time.timeScale = 1f;

        GameProcess.Raise(trigger, "OnTriggerStay", body);
        // Twenty frames in, the movie player is on and the fade is fully black, but the audio has
        // not started.
        GameProcess.Frames(20);
        Assert.True(mm.isPlaying);
        Assert.Equal(1f, gm.GetFadeUI().color.a);
        Assert.False(mm.audioSource.isPlaying);

        // Sixty frames later the screen is fully shown, and the movie and its clip are playing.
        GameProcess.Frames(60);
        Assert.Equal(1f, screen.alpha);
        Assert.True(((MovieTexture)trigger.movie).isPlaying);
        Assert.True(mm.audioSource.isPlaying);
        Assert.Same(trigger.movieAudioClip, mm.audioSource.clip);

        // After 140 more frames the movie is over: playback and audio stop, and both the screen
        // and the fade are back to 0 alpha.
        GameProcess.Frames(140);
        Assert.False(mm.isPlaying);
        Assert.False(trigger.isPlaying);
        Assert.False(((MovieTexture)trigger.movie).isPlaying);
        Assert.False(mm.audioSource.isPlaying);
        Assert.Equal(0f, screen.alpha);
        Assert.Equal(0f, gm.GetFadeUI().color.a);

        // It does not play a second time.
        GameProcess.Raise(trigger, "OnTriggerStay", body);
        Assert.False(mm.isPlaying);
    }

    [Fact]
    public void TheCreditsTriggerShowsEachNameInTurnNeverTwiceInTheSameCorner()
    {
        GameManager gm = StoryScene.FreshRun(GameProcess.NewFolder());
        TriggerCredits credits = null;
        GameObject player = StoryScene.LoadLevel(() =>
        {
            credits = new GameObject("TriggerCredits", typeof(BoxCollider)).AddComponent<TriggerCredits>();
            credits.credits = new List<string> { "Director", "Artist", "Composer" };
        });
        // The four corners, in the order BuildLevel set them: TL, TR, BL, BR.
        TMP_Text[] corners = gm.GetEventMessageUI().messageTexts;

        GameProcess.Raise(credits, "OnTriggerEnter", player.GetComponent<Collider>());
        // 140 steps of 1/60 s come to about 2.33 seconds. The trigger has fired, but no name is
        // shown yet.
        GameProcess.Frames(140, 1f / 60f);
        Assert.True(credits.hasTriggered);
        Assert.DoesNotContain(corners, t => t.text == "Director");

        GameProcess.Frames(20);
        int first = Array.FindIndex(corners, t => t.text == "Director");
        Assert.True(first >= 0);
        // 80 steps of 0.1 s make 8 seconds and the next 75 make 7.5 seconds. Each name is expected
        // in a corner other than the one used before it.
        GameProcess.Frames(80, 0.1f);
        int second = Array.FindIndex(corners, t => t.text == "Artist");
        Assert.True(second >= 0);
        Assert.NotEqual(first, second);
        GameProcess.Frames(75, 0.1f);
        int third = Array.FindIndex(corners, t => t.text == "Composer");
        Assert.True(third >= 0);
        Assert.NotEqual(second, third);
    }

    [Fact]
    public void TheCreditsTriggerWithOneCornerShowsEachNameThere()
    {
        GameManager gm = StoryScene.FreshRun(GameProcess.NewFolder());
        TriggerCredits credits = null;
        GameObject player = StoryScene.LoadLevel(() =>
        {
            credits = new GameObject("TriggerCredits", typeof(BoxCollider)).AddComponent<TriggerCredits>();
            credits.credits = new List<string> { "Director", "Artist" };
            // Only position 2 is allowed, so every name must use that corner.
            credits.posiblePositions.Add(2);
        });

        GameProcess.Raise(credits, "OnTriggerEnter", player.GetComponent<Collider>());
        // The frames run on another thread, so a credit loop that never ends fails the test
        // instead of hanging it.
        Assert.True(System.Threading.Tasks.Task.Run(() => GameProcess.Frames(120, 0.1f)).Wait(TimeSpan.FromSeconds(30)));
        Assert.Contains(gm.GetEventMessageUI().messageTexts, t => t.text == "Artist");
    }

    [Fact]
    public void TheCreditsScreenThanksFirstThenFadesTheCreditsInAndScrollsThem()
    {
        StoryScene.FreshRun(GameProcess.NewFolder());
        GameObject screen = new GameObject("UI_Credits", typeof(RectTransform));
        screen.SetActive(false);
        UI_Credits ui = screen.AddComponent<UI_Credits>();
        ui.credits = new GameObject("Credits", typeof(RectTransform), typeof(CanvasGroup)).GetComponent<RectTransform>();
        ui.credits.SetParent(screen.transform, false);
        ui.canvasGroupCredits = ui.credits.GetComponent<CanvasGroup>();
        ui.canvasGroupThankyou = new GameObject("ThankYou", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        // At speed 50, ten steps of 0.1 s make one second, so the credits should rise by 50 units,
        // checked to two decimals.
        ui.speed = 50f;
        screen.SetActive(true);

        // After 3 seconds (30 × 0.1 s) only the thank-you shows. Nine seconds later the credits
        // are shown and moving.
        GameProcess.Frames(30, 0.1f);
        Assert.Equal(1f, ui.canvasGroupThankyou.alpha);
        Assert.Equal(0f, ui.canvasGroupCredits.alpha);
        Assert.False(ui.moving);
        Assert.Equal(0f, ui.credits.position.y);

        GameProcess.Frames(90, 0.1f);
        Assert.Equal(0f, ui.canvasGroupThankyou.alpha);
        Assert.Equal(1f, ui.canvasGroupCredits.alpha);
        Assert.True(ui.moving);
        float y = ui.credits.position.y;
        GameProcess.Frames(10, 0.1f);
        Assert.Equal(y + 50f, ui.credits.position.y, 2);
    }
}
