/*
 * Drives the game frame by frame through PlayerLoopDriver and GameProcess to check four things:
 * checkpoints write the save file, options reach the settings file, the main menu, chapter picker
 * and event popup act on saved data, and the score screen records level stats. Each test makes its
 * own data folder, boots with MenuSaveStart.Boot, registers scene builders in MenuSaveStart.Scenes
 * and then steps frames. A second Boot on the same folder shows what a later start reads back from
 * disk. Boot clears every builder, so levels and the score scene must be registered again after
 * each Boot.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Shared setup for the menu, options, save and score tests: a fresh start in a data folder.
/// </summary>
static class MenuSaveStart
{
    /// <summary>
    /// The objects of the scenes a test loads, by scene name (the scene files are not here).
    /// </summary>
    public static readonly System.Collections.Generic.Dictionary<string, Action> Scenes = new System.Collections.Generic.Dictionary<string, Action>();

    /// <summary>
    /// The GameManager of the start these tests made; other tests' starts get no scene objects from here.
    /// </summary>
    static GameManager booted;

    /// <summary>
    /// A static constructor runs once, on first use of MenuSaveStart. So the BuildScene handler is
    /// subscribed a single time, however many tests boot.
    /// </summary>
    static MenuSaveStart()
    {
        // Called for each scene the driver builds. The handler looks up a builder under the
        // scene's name, and a name with no entry gets only what the driver itself makes.
        PlayerLoopDriver.BuildScene += scene =>
        {
            Action build;
            // The reference check ties builders to the start that registered them. If the scene's
            // GameManager is not the one the latest Boot stored, nothing is added, even when a
            // builder exists under that name.
            if (ReferenceEquals(UnityEngine.Object.FindObjectOfType<GameManager>(), booted) && Scenes.TryGetValue(scene.name, out build))
            {
                // The builder runs while the scene is being built, so every object it creates
                // belongs to that scene.
                build();
            }
        };
    }


    /// <summary>
    /// A fresh start on the folder: the host's first scene, whose GameManager wakes its singletons (GameData
    /// reads the settings and save files), with the chapters in the scene database.
    /// </summary>
    public static GameManager Boot(string folder)
    {
        // The order matters. Builders are cleared and the data folders set before BuildFirstScene,
        // because the GameManager's singletons read the settings and save files as they wake
        // there.
        GameProcess.New();
        // Removes builders left by an earlier start. AddLevel and any other registration must come
        // after this call.
        Scenes.Clear();
        PlayerLoopDriver.SetDataFolders(folder, folder);
        Program.BuildFirstScene();
        GameManager gm = MonoSingleton<GameManager>.instance;
        // Stored so that only scenes built under this GameManager get objects from Scenes.
        booted = gm;
        AddChapters(gm);
        // The loading screen needs only the shared basics. Chapters and the score screen get their
        // builders from AddLevel or from the tests.
        Scenes["LoadingScreen"] = BuildSceneBasics;
        // The build list is MainMenu, LoadingScreen and ScoreScreen, then the names
        // GARRINO.SceneIndexToString gives for 1 through 13: sixteen scenes in all.
        PlayerLoopDriver.SetBuildScenes(new[] { "MainMenu", "LoadingScreen", "ScoreScreen" }.Concat(Enumerable.Range(1, 13).Select(GARRINO.SceneIndexToString)).ToArray());
        return gm;
    }

    /// <summary>
    /// A chapter scene: the scene basics, the player's prefab and a Checkpoints list of checkpoints
    /// whose respawn points stand 10 m apart on x.
    /// </summary>
    public static void AddLevel(GameManager gm, string sceneName, int checkpointCount)
    {
        // A new player prefab is made on every call and replaces gm.prefabAragami. The "Player"
        // tag is set on the prefab, so spawned copies carry it.
        GameObject aragami = PlayerLoopDriver.CreatePrefab("Aragami", typeof(CapsuleCollider), typeof(Animator), typeof(PlayerController), typeof(ShadowSystemsController));
        aragami.tag = "Player";
        gm.prefabAragami = aragami;
        // The lambda captures checkpointCount and runs again each time the scene is built, for
        // example on a restart or a continue.
        Scenes[sceneName] = () =>
        {
            BuildSceneBasics();
            // The objective manager as the level's scene holds it, with its database.
            GameObject objectives = new GameObject("ObjectiveManager");
            // The component is added while the object is inactive, so Unity holds back its Awake
            // until SetActive(true). It therefore wakes with objectiveDatabase already assigned.
            objectives.SetActive(false);
            objectives.AddComponent<ObjectiveManager>().objectiveDatabase = ScriptableObject.CreateInstance<ObjectiveDatabase>();
            objectives.SetActive(true);
            Checkpoints list = new GameObject("Checkpoints").AddComponent<Checkpoints>();
            list.checkpoints = new System.Collections.Generic.List<Checkpoint>();
            for (int i = 0; i < checkpointCount; i++)
            {
                // Each checkpoint is a "Trigger" object with a BoxCollider under a parent named
                // "CP" plus its index. The Respawn transform is left unparented.
                GameObject cp = new GameObject("CP" + i);
                Checkpoint checkpoint = new GameObject("Trigger", typeof(BoxCollider)).AddComponent<Checkpoint>();
                checkpoint.transform.SetParent(cp.transform);
                checkpoint.respawnP1 = new GameObject("Respawn").transform;
                // Respawn points are spaced by index: CP0 at the origin, CP1 at (10, 0, 0), CP2 at
                // (20, 0, 0). The tests check the player's position against these values.
                checkpoint.respawnP1.position = new Vector3(10f * i, 0f, 0f);
                list.checkpoints.Add(checkpoint);
            }
        };
    }

    /// <summary>
    /// Plays the chapter from its start to the checkpoint (the player walks into its trigger) and lets the
    /// save be written; the save file then holds the chapter to continue.
    /// </summary>
    public static GameManager SaveAtCheckpoint(string folder, string sceneName, int checkpoint)
    {
        GameManager gm = Boot(folder);
        // Two more checkpoints than the index reached. Asking for checkpoint 1 builds indices 0 to
        // 2, so a later checkpoint still exists beyond the one triggered.
        AddLevel(gm, sceneName, checkpoint + 2);
        PlayerLoopDriver.Frame();
        gm.sceneManager.LoadScene(sceneName);
        FramesUntilLoaded(sceneName);
        // The trigger message is sent straight to the checkpoint with the player's collider,
        // instead of moving the player into it. Indices follow the order AddLevel built them.
        gm.levelState.checkpoints[checkpoint].SendMessage("OnTriggerEnter", gm.GetPlayer().GetComponent<Collider>());
        // Thirty frames cover the delay before the save is written, so the file exists when this
        // method returns.
        GameProcess.Frames(30);
        return gm;
    }


    /// <summary>
    /// Runs frames until the scene is the active one (the fade before a load takes half a second).
    /// </summary>
    public static void FramesUntilLoaded(string sceneName)
    {
        // Gives up after 120 frames and stops early once the active scene has the expected name.
        for (int i = 0; i < 120 && SceneManager.GetActiveScene().name != sceneName; i++)
        {
            PlayerLoopDriver.Frame();
        }
        // One more frame after the switch, so the new scene's components run their first update
        // before the caller checks them. The assertion fails the test if 120 frames were not
        // enough.
        PlayerLoopDriver.Frame();
        Assert.Equal(sceneName, SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// What every scene holds besides its own objects: the main camera, the canvases and the event system.
    /// </summary>
    public static void BuildSceneBasics()
    {
        // The tag lets Camera.main find this camera. OptionsTests.Start adds its effects through
        // Camera.main.
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        GameObject canvasGlobal = new GameObject("CanvasGlobal", typeof(Canvas));
        new GameObject("Fade", typeof(UnityEngine.UI.Image)).transform.SetParent(canvasGlobal.transform);
        new GameObject("BlackBars", typeof(CanvasGroup), typeof(CanvasGroupTools)).transform.SetParent(canvasGlobal.transform);
        new GameObject("MovieManager", typeof(MovieManager)).transform.SetParent(canvasGlobal.transform);
        foreach (string canvas in new[] { "CanvasGame", "Canvas3D", "CanvasCamera", "CanvasInteractive" })
        {
            new GameObject(canvas, typeof(Canvas), typeof(CanvasGroup), typeof(CanvasGroupTools));
        }
        // GameObject.Find depends on the loop above having already made CanvasGame.
        new GameObject("UI_Objectives").transform.SetParent(GameObject.Find("CanvasGame").transform);
        new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem), typeof(InControl.InControlInputModule));
    }

    /// <summary>
    /// Adds the score screen and the 13 chapters (game scenes) to the scene database.
    /// </summary>
    public static void AddChapters(GameManager gm)
    {
        SceneDatabase db = gm.sceneManager.sceneDatabase;
        // The score screen gets id 2 and is not marked as a game scene.
        db.scenes.Add(new MySceneData { id = 2, sceneName = "ScoreScreen", isGameScene = false });
        for (int i = 1; i <= 13; i++)
        {
            // Chapter ids run from 11 to 23. For example, i = 1 gives id 11 and i = 13 gives id
            // 23. Each id is also added to gameScenes.
            MySceneData scene = new MySceneData { id = 10 + i, sceneName = GARRINO.SceneIndexToString(i), isGameScene = true };
            db.scenes.Add(scene);
            db.gameScenes.Add(scene.id);
        }
    }
}

/// <summary>
/// Save, continue and checkpoints.
/// </summary>
public class SaveCheckpointTests
{
    [Fact]
    public void CheckpointWritesTheSaveAndAFreshStartContinuesFromIt()
    {
        // A new folder per test keeps each test's settings and save files apart.
        string folder = GameProcess.NewFolder();
        // The player walks into the second checkpoint's trigger; the save is written 0.3 s later.
        GameManager gm = MenuSaveStart.SaveAtCheckpoint(folder, "Level_1-2", 1);
        Assert.True(File.Exists(Path.Combine(folder, GameData.SAVE_FILE)));

        // A fresh start reads the save and continues the level from that checkpoint.
        gm = MenuSaveStart.Boot(folder);
        LevelState.SaveLevelData saved = gm.data.save.gameStats.continueLevel;
        Assert.NotNull(saved);
        Assert.Equal("Level_1-2", saved.levelName);
        Assert.Equal(1, saved.lastCheckpoint);
        // Registered again because Boot cleared the builders. Three checkpoints, so index 2 exists
        // and can be checked as untriggered.
        MenuSaveStart.AddLevel(gm, "Level_1-2", 3);
        PlayerLoopDriver.Frame();
        // LoadAndContinue is used here instead of LoadScene, and the checks below show it restores
        // the saved checkpoint.
        gm.sceneManager.LoadAndContinue("Level_1-2");
        MenuSaveStart.FramesUntilLoaded("Level_1-2");
        Assert.Same(gm.levelState.checkpoints[1], gm.levelState.lastReached);
        Assert.True(gm.levelState.checkpoints[1].hasTriggered);
        Assert.False(gm.levelState.checkpoints[2].hasTriggered);
        // Checkpoint 1's respawn point was placed at 10 × 1 on x, so the player was put at that
        // checkpoint.
        Assert.Equal(new Vector3(10f, 0f, 0f), gm.GetPlayer().transform.position);
    }

    [Fact]
    public void ScoreEarnedBeforeACheckpointIsKeptWhenTheLevelRestartsFromIt()
    {
        // 200 points before the third checkpoint, 50 after it; the restart keeps only the 200.
        GameManager gm = MenuSaveStart.SaveAtCheckpoint(GameProcess.NewFolder(), "Level_1-2", 1);
        gm.levelState.AddScore(200);
        // Index 2 is the third checkpoint. SaveAtCheckpoint built three because it was asked for
        // checkpoint 1.
        gm.levelState.checkpoints[2].SendMessage("OnTriggerEnter", gm.GetPlayer().GetComponent<Collider>());
        GameProcess.Frames(30);
        // These 50 points come after the last checkpoint reached. After the restart, levelScore is
        // 200 and tempScore is 0.
        gm.levelState.AddScore(50);
        // What the level's scene holds for a restart: Yamiko, the subtitles and the event messages.
        new GameObject("Yamiko");
        StoryScene.Companion();
        new GameObject("Subtitles", typeof(CanvasGroup), typeof(CanvasGroupTools)).AddComponent<SubtitleScript>().subtitleText = new GameObject("Text").AddComponent<TMPro.TextMeshProUGUI>();
        UIEventMessage messages = new GameObject("UIEventMessage").AddComponent<UIEventMessage>();
        messages.scoreText = new GameObject("Score").AddComponent<TMPro.TextMeshProUGUI>();
        messages.scoreReasonText = new GameObject("ScoreReason").AddComponent<TMPro.TextMeshProUGUI>();
        // One frame lets the objects made above wake before the restart uses them.
        PlayerLoopDriver.Frame();

        gm.levelState.RestartFromLastCheckpoint(false);
        Assert.Equal(200, gm.levelState.currentLevelStats.levelScore);
        Assert.Equal(0, gm.levelState.currentLevelStats.tempScore);
    }
}

/// <summary>
/// Options (UIOptions, AudioMixerManager, CameraSettings) saved to the settings file and loaded
/// by the next start.
/// </summary>
public class OptionsTests
{
    /// <summary>
    /// The options menu prefab GameManager.LaunchOptionsMenu instantiates: four tabs and panels (rows under
    /// panel/child 0/child 0), the row prefab with its toggle, slider and selector, and the items.
    /// </summary>
    static GameObject OptionsPrefab(params UIOptions.OptionItem[] items)
    {
        // The row prefab carries the animator and UIOption. Its Label child has a TextMeshProUGUI
        // and a Localize component.
        GameObject row = PlayerLoopDriver.CreatePrefab("OptionRow", typeof(RectTransform), typeof(Animator), typeof(UIOption));
        GameObject label = new GameObject("Label", typeof(RectTransform), typeof(TMPro.TextMeshProUGUI), typeof(I2.Loc.Localize));
        label.transform.SetParent(row.transform);
        UIOption option = row.GetComponent<UIOption>();
        // The selector, toggle and slider are wired as children of the row, so each instantiated
        // row brings its own copies.
        option.gSelection = Child(row, "Selection");
        option.buttonSelectionLeft = Child(option.gSelection, "Left").AddComponent<UnityEngine.UI.Button>();
        option.buttonSelectionRight = Child(option.gSelection, "Right").AddComponent<UnityEngine.UI.Button>();
        option.textSelection = Child(option.gSelection, "Text").AddComponent<TMPro.TextMeshProUGUI>();
        option.gToggle = Child(row, "Toggle");
        option.toggleToggle = option.gToggle.AddComponent<UnityEngine.UI.Toggle>();
        option.gSlider = Child(row, "Slider");
        option.sliderSlider = option.gSlider.AddComponent<UnityEngine.UI.Slider>();
        option.textSlider = Child(option.gSlider, "Text").AddComponent<TMPro.TextMeshProUGUI>();

        GameObject menu = PlayerLoopDriver.CreatePrefab("OptionsMenu", typeof(RectTransform), typeof(CanvasGroup), typeof(CanvasGroupTools), typeof(UIOptions));
        UIOptions options = menu.GetComponent<UIOptions>();
        options.btnTabs = new GameObject[4];
        options.panels = new GameObject[4];
        // Four tabs and four panels. The tests later pass an OPTIONS_TAB value cast to int to
        // SelectTab.
        for (int i = 0; i < 4; i++)
        {
            options.btnTabs[i] = Child(menu, "Tab" + i);
            options.btnTabs[i].AddComponent<Animator>();
            options.panels[i] = Child(menu, "Panel" + i);
            options.panels[i].AddComponent<CanvasGroup>();
            options.panels[i].AddComponent<CanvasGroupTools>();
            Child(Child(options.panels[i], "Viewport"), "Rows");
        }
        options.buttonCancel = Child(menu, "Cancel").AddComponent<UnityEngine.UI.Button>();
        // The Default button is the buttonExtra2 field. The tests call OptionsDefault directly
        // rather than clicking it.
        options.buttonExtra2 = Child(menu, "Default").AddComponent<UnityEngine.UI.Button>();
        options.optionRowPrefab = row;
        options.items.AddRange(items);
        return menu;
    }

    static GameObject Child(GameObject parent, string name)
    {
        // Children get a RectTransform so that the UI parts sit in a UI hierarchy. The parent is
        // set after creation.
        GameObject child = new GameObject(name, typeof(RectTransform));
        child.transform.SetParent(parent.transform);
        return child;
    }

    static UIOptions.OptionItem Item(UIOptions.ITEM_ID id, UIOptions.OPTIONS_TAB tab, UIOptions.OptionItem.ITEM_TYPE type, float min = 0f, float max = 2f)
    {
        // The item name is the enum name. The slider range defaults to 0–2 unless the caller
        // passes one, as the music volume row does with -80 to 0.
        return new UIOptions.OptionItem { itemId = id, itemTab = tab, itemType = type, itemName = id.ToString(), valueSliderMin = min, valueSliderMax = max };
    }

    static UIOptions OpenOptions(GameManager gm)
    {
        // The prefab must be on the GameManager before LaunchOptionsMenu, because that call
        // instantiates gm.prefabUIOptionsMenu.
        gm.prefabUIOptionsMenu = OptionsPrefab(
            Item(UIOptions.ITEM_ID.GENERAL_BLOOD, UIOptions.OPTIONS_TAB.GENERAL, UIOptions.OptionItem.ITEM_TYPE.TOGGLE),
            Item(UIOptions.ITEM_ID.CONTROLS_INVERT_CAMERA_Y, UIOptions.OPTIONS_TAB.CONTROLS, UIOptions.OptionItem.ITEM_TYPE.TOGGLE),
            Item(UIOptions.ITEM_ID.VIDEO_BLOOM, UIOptions.OPTIONS_TAB.VIDEO, UIOptions.OptionItem.ITEM_TYPE.TOGGLE),
            Item(UIOptions.ITEM_ID.AUDIO_MUSIC_VOLUME, UIOptions.OPTIONS_TAB.AUDIO, UIOptions.OptionItem.ITEM_TYPE.SLIDER, -80f, 0f),
            Item(UIOptions.ITEM_ID.AUDIO_ALERTMUSIC_ENABLE, UIOptions.OPTIONS_TAB.AUDIO, UIOptions.OptionItem.ITEM_TYPE.TOGGLE));
        // The result is cast to UIOptions. The frame after it lets the new menu start before rows
        // are read.
        UIOptions options = (UIOptions)gm.LaunchOptionsMenu(null);
        PlayerLoopDriver.Frame();
        return options;
    }

    static UIOption Row(UIOptions options, UIOptions.ITEM_ID id)
    {
        // Reads the UIOption the open menu linked to the first item with that id.
        return options.items.Find(x => x.itemId == id).uiOption;
    }

    static float MixerValue(GameManager gm, string parameter)
    {
        float value;
        // A false return fails the test with the parameter's name. The alert music test relies on
        // false meaning the parameter is no longer set on the mixer.
        Assert.True(gm.audioMixerManager.m_mixer.GetFloat(parameter, out value), parameter + " is not set");
        return value;
    }

    /// <summary>
    /// A fresh start with the camera's CameraSettings and its bloom effect, run to its first frame.
    /// </summary>
    static GameManager Start(string folder)
    {
        GameManager gm = MenuSaveStart.Boot(folder);
        // Bloom is added before CameraSettings, so the effect already exists when CameraSettings
        // wakes on the same camera.
        Camera.main.gameObject.AddComponent<UnityStandardAssets.CinematicEffects.Bloom>();
        Camera.main.gameObject.AddComponent<CameraSettings>();
        // One frame so CameraSettings applies the loaded settings before the test reads bloom.
        PlayerLoopDriver.Frame();
        return gm;
    }

    static bool BloomOn()
    {
        return Camera.main.GetComponent<UnityStandardAssets.CinematicEffects.Bloom>().enabled;
    }

    [Fact]
    public void ChangedOptionsAreSavedToTheSettingsFileAndTheNextStartAppliesThem()
    {
        string folder = GameProcess.NewFolder();
        GameManager gm = Start(folder);
        // With no settings file, bloom starts on. The next check shows blood also starts on.
        Assert.True(BloomOn());
        UIOptions options = OpenOptions(gm);
        Assert.True(Row(options, UIOptions.ITEM_ID.GENERAL_BLOOD).toggleToggle.isOn);

        // The player turns blood and bloom off, inverts the camera and lowers the music.
        Row(options, UIOptions.ITEM_ID.GENERAL_BLOOD).toggleToggle.isOn = false;
        Row(options, UIOptions.ITEM_ID.CONTROLS_INVERT_CAMERA_Y).toggleToggle.isOn = true;
        Row(options, UIOptions.ITEM_ID.VIDEO_BLOOM).toggleToggle.isOn = false;
        Row(options, UIOptions.ITEM_ID.AUDIO_MUSIC_VOLUME).sliderSlider.value = -20f;
        // Changes take effect at once on data.local, the mixer and the camera, before any accept.
        Assert.False(gm.data.local.game_blood);
        Assert.Equal(-20f, MixerValue(gm, "musicPlayerVol"));
        Assert.False(BloomOn());
        // Nothing is written while the menu is open. Only OptionsAccept creates the settings file.
        Assert.False(File.Exists(Path.Combine(folder, GameData.SETTINGS_FILE)));

        options.OptionsAccept();
        Assert.True(File.Exists(Path.Combine(folder, GameData.SETTINGS_FILE)));

        // The next start reads the file and applies it.
        gm = Start(folder);
        Assert.False(gm.data.local.game_blood);
        Assert.True(gm.data.local.controls_invertCamY);
        Assert.False(gm.data.local.display_bloom);
        Assert.Equal(-20f, gm.data.local.audio_musicVolume);
        // The loaded volume is also pushed to the mixer's musicPlayerVol at start, not only kept
        // in data.local.
        Assert.Equal(-20f, MixerValue(gm, "musicPlayerVol"));
        Assert.False(BloomOn());
        options = OpenOptions(gm);
        Assert.False(Row(options, UIOptions.ITEM_ID.GENERAL_BLOOD).toggleToggle.isOn);
        Assert.Equal(-20f, Row(options, UIOptions.ITEM_ID.AUDIO_MUSIC_VOLUME).sliderSlider.value);
    }

    [Fact]
    public void DefaultRestoresOnlyTheCurrentTabAndTheNextStartLoadsTheDefaults()
    {
        string folder = GameProcess.NewFolder();
        GameManager gm = Start(folder);
        UIOptions options = OpenOptions(gm);
        Row(options, UIOptions.ITEM_ID.GENERAL_BLOOD).toggleToggle.isOn = false;
        Row(options, UIOptions.ITEM_ID.AUDIO_MUSIC_VOLUME).sliderSlider.value = -30f;
        options.OptionsAccept();

        gm = Start(folder);
        options = OpenOptions(gm);
        // The tab is chosen by its enum value, so Default acts on the audio tab only.
        options.SelectTab((int)UIOptions.OPTIONS_TAB.AUDIO);
        options.OptionsDefault();
        // The music slider returns to 0, the default, while blood on the general tab keeps the
        // saved false.
        Assert.Equal(0f, Row(options, UIOptions.ITEM_ID.AUDIO_MUSIC_VOLUME).sliderSlider.value);
        Assert.Equal(0f, MixerValue(gm, "musicPlayerVol"));
        Assert.False(Row(options, UIOptions.ITEM_ID.GENERAL_BLOOD).toggleToggle.isOn);
        // Accepting writes the mixed state: audio back to default, general still changed.
        options.OptionsAccept();

        gm = Start(folder);
        Assert.Equal(0f, gm.data.local.audio_musicVolume);
        Assert.False(gm.data.local.game_blood);
    }

    [Fact]
    public void AlertMusicSwitchMutesAndRestoresTheAlertVolume()
    {
        string folder = GameProcess.NewFolder();
        GameManager gm = Start(folder);
        UIOptions options = OpenOptions(gm);
        UIOption alert = Row(options, UIOptions.ITEM_ID.AUDIO_ALERTMUSIC_ENABLE);
        float volume;

        // Turning alert music off pins combatMusicPlayerVol at -80 and sets the music manager's
        // flag.
        alert.toggleToggle.isOn = false;
        Assert.Equal(-80f, MixerValue(gm, "combatMusicPlayerVol"));
        Assert.True(gm.musicManager.m_alertMusicOff);

        // Back on, the alert volume is handed back to the mixer's snapshot.
        alert.toggleToggle.isOn = true;
        Assert.False(gm.musicManager.m_alertMusicOff);
        // GetFloat returning false shows the parameter is no longer overridden. The message
        // reports the value if it still is.
        Assert.False(gm.audioMixerManager.m_mixer.GetFloat("combatMusicPlayerVol", out volume), "still pinned at " + volume);
    }

    [Fact]
    public void TheDeleteSettingsCommandRemovesTheFileAndRestoresTheDefaults()
    {
        string folder = GameProcess.NewFolder();
        GameManager gm = Start(folder);
        // Changed and saved first, so there is a settings file for the command to remove.
        gm.data.local.game_reflex = false;
        gm.data.SaveLocalSettings();

        ConsoleScene.AddConsole();
        // The console is given two entries in turn and must answer "Done.".
        Assert.Equal("Done.", ConsoleScene.Type("CONTROLTHESHADOWS", "DELETELOCALSETTINGS"));
        Assert.False(File.Exists(Path.Combine(folder, GameData.SETTINGS_FILE)));
        // The in-memory setting is back to its default of true at once, without a new start.
        Assert.True(gm.data.local.game_reflex);
    }
}

/// <summary>
/// Main menu, chapter select and event popup.
/// </summary>
public class MainMenuTests
{
    /// <summary>
    /// The main menu scene's menus: UIMainMenu (active, as the scene starts it) with its continue button,
    /// the chapter picker with its panel, the invite menu and the event popup.
    /// </summary>
    static UIMainMenu BuildMainMenu(GameManager gm)
    {
        GameObject menuObject = new GameObject("MainMenu", typeof(RectTransform), typeof(CanvasGroup), typeof(CanvasGroupTools));
        UIMainMenu menu = menuObject.AddComponent<UIMainMenu>();
        // Set active as the main menu scene starts it, so the menu handles input without being
        // opened.
        menu.isActive = true;
        menu.matchMaker = new GameObject("MatchMaker").AddComponent<MatchMaker>();
        menu.buttonContinueContainer = new GameObject("ContinueContainer");
        menu.buttonContinue = new GameObject("Continue", typeof(UnityEngine.UI.Button));
        menu.buttonHistory = new GameObject("History", typeof(UnityEngine.UI.Button));
        menu.backButtonMultiRoom = new GameObject("BackMultiRoom", typeof(UnityEngine.UI.Button));
        menu.textContinueDesc = new GameObject("ContinueText").AddComponent<TMPro.TextMeshProUGUI>();
        // The Localize component on the continue text is what fills it from a localization term.
        menu.ContinueDesc = menu.textContinueDesc.gameObject.AddComponent<I2.Loc.Localize>();

        GameObject chaptersObject = new GameObject("Chapters", typeof(RectTransform), typeof(CanvasGroup), typeof(CanvasGroupTools));
        UI_Chapters chapters = chaptersObject.AddComponent<UI_Chapters>();
        foreach (string name in new[] { "Right", "Left", "Accept", "Back" })
        {
            // The buttons are made by name and then found by name. The Find calls below depend on
            // these exact names.
            new GameObject(name, typeof(UnityEngine.UI.Button)).transform.SetParent(chaptersObject.transform);
        }
        chapters.buttonRight = chaptersObject.transform.Find("Right").GetComponent<UnityEngine.UI.Button>();
        chapters.buttonLeft = chaptersObject.transform.Find("Left").GetComponent<UnityEngine.UI.Button>();
        chapters.buttonAccept = chaptersObject.transform.Find("Accept").GetComponent<UnityEngine.UI.Button>();
        chapters.buttonBack = chaptersObject.transform.Find("Back").GetComponent<UnityEngine.UI.Button>();
        GameObject panelObject = new GameObject("PanelChapter");
        panelObject.transform.SetParent(chaptersObject.transform);
        ChapterPanel panel = panelObject.AddComponent<ChapterPanel>();
        panel.levelTitle = new GameObject("Title").AddComponent<TMPro.TextMeshProUGUI>();
        panel.rank = new GameObject("Rank").AddComponent<TMPro.TextMeshProUGUI>();
        panel.scrolls = new GameObject("Scrolls").AddComponent<TMPro.TextMeshProUGUI>();
        panel.yurei = new GameObject("Yurei").AddComponent<UnityEngine.UI.Image>();
        panel.kami = new GameObject("Kami").AddComponent<UnityEngine.UI.Image>();
        panel.oni = new GameObject("Oni").AddComponent<UnityEngine.UI.Image>();
        panel.chapterImage = new GameObject("Screenshot").AddComponent<UnityEngine.UI.Image>();
        panel.summary = new GameObject("Summary");
        // The summary starts hidden. The chapter test expects it shown for a completed chapter.
        panel.summary.SetActive(false);

        // The invite menu gets an empty player button array.
        new GameObject("InviteMenu", typeof(CanvasGroup), typeof(CanvasGroupTools)).AddComponent<UI_InviteMenu>().playerButtons = new GameObject[0];
        GameObject popupObject = new GameObject("EventPopup", typeof(CanvasGroup), typeof(CanvasGroupTools));
        // The Message and Button children exist before UIEventPopup is added, so they are in place
        // when it wakes.
        new GameObject("Message", typeof(UnityEngine.UI.Text)).transform.SetParent(popupObject.transform);
        new GameObject("Button", typeof(UnityEngine.UI.Text)).transform.SetParent(popupObject.transform);
        UIEventPopup popup = popupObject.AddComponent<UIEventPopup>();
        popup.OK = new GameObject("OK").AddComponent<UnityEngine.UI.Button>();
        popup.YES = new GameObject("YES").AddComponent<UnityEngine.UI.Button>();
        popup.NO = new GameObject("NO").AddComponent<UnityEngine.UI.Button>();
        return menu;
    }

    [Fact]
    public void ContinueLoadsTheSavedLevelAtItsCheckpoint()
    {
        string folder = GameProcess.NewFolder();
        // Writes a save at checkpoint 1 of Level_1-3 in this folder.
        MenuSaveStart.SaveAtCheckpoint(folder, "Level_1-3", 1);

        // The next start: the main menu offers to continue the saved chapter.
        GameManager gm = MenuSaveStart.Boot(folder);
        // The term's key is built from the saved level's name. Its first language is given a
        // title, so the continue text can be checked.
        I2.Loc.LocalizationManager.Sources[0].AddTerm("SCENES/IngameTitle_Level_1-3").Languages[0] = "Chapter 3";
        UIMainMenu menu = BuildMainMenu(gm);
        // Only two checkpoints this time, but index 1, the saved one, still exists.
        MenuSaveStart.AddLevel(gm, "Level_1-3", 2);
        PlayerLoopDriver.Frame();
        Assert.True(menu.buttonContinueContainer.activeSelf);
        Assert.Equal("Chapter 3", menu.textContinueDesc.text);

        // Capture returns the log written while ButtonContinue runs. It must report loading the
        // saved level.
        string log = GameProcess.Capture(menu.ButtonContinue);
        Assert.Contains("Loading Level: Level_1-3", log);
        MenuSaveStart.FramesUntilLoaded("Level_1-3");
        Assert.Same(gm.levelState.checkpoints[1], gm.levelState.lastReached);
        // The player stands at checkpoint 1's respawn point, 10 m along x.
        Assert.Equal(new Vector3(10f, 0f, 0f), gm.GetPlayer().transform.position);
    }

    [Fact]
    public void WithoutASaveContinueIsHiddenAndStartsTheFirstChapter()
    {
        GameManager gm = MenuSaveStart.Boot(GameProcess.NewFolder());
        UIMainMenu menu = BuildMainMenu(gm);
        MenuSaveStart.AddLevel(gm, "Level_1-1", 1);
        PlayerLoopDriver.Frame();
        // With no save, the continue container is hidden and the history button carries the
        // DefaultButton tag.
        Assert.False(menu.buttonContinueContainer.activeSelf);
        Assert.Equal("DefaultButton", menu.buttonHistory.tag);

        // Continue still works without a save and loads the first chapter.
        menu.ButtonContinue();
        MenuSaveStart.FramesUntilLoaded("Level_1-1");
        // With no checkpoint reached, the player starts at the origin.
        Assert.Null(gm.levelState.lastReached);
        Assert.Equal(Vector3.zero, gm.GetPlayer().transform.position);
    }

    [Fact]
    public void ChapterSelectShowsTheSavedStatsAndLoadsTheChapter()
    {
        string folder = GameProcess.NewFolder();
        GameManager gm = MenuSaveStart.Boot(folder);
        // Level_1-1 is completed with rank 3, two of three scrolls and only the yurei seal.
        // Level_1-2 is completed with rank 1.
        gm.data.save.gameStats.SetLevelStats(new GameData.LevelStats("Level_1-1") { completed = true, bestRank = 3, scrollsFound = 2, totalScrolls = 3, seal_yurei = true });
        gm.data.save.gameStats.SetLevelStats(new GameData.LevelStats("Level_1-2") { completed = true, bestRank = 1 });
        gm.data.SaveGameData();

        // Rebooted so the picker reads the stats back from the save file, not from memory.
        gm = MenuSaveStart.Boot(folder);
        UIMainMenu menu = BuildMainMenu(gm);
        PlayerLoopDriver.Frame();
        UI_Chapters chapters = gm.GetChaptersMenu();

        // The picker opens on the first chapter not completed, which has no stats yet.
        menu.ButtonChapters(true);
        ChapterPanel panel = chapters.c_panel;
        Assert.True(chapters.isActive);
        // Chapters 1 and 2 are completed, so the picker opens on 3. Right is disabled there
        // although later chapters exist in the database.
        Assert.Equal(3, chapters.chapterIndex);
        Assert.Equal("?", panel.rank.text);
        Assert.False(chapters.buttonRight.interactable);

        chapters.Prev();
        chapters.Prev();
        Assert.Equal(1, chapters.chapterIndex);
        // Rank 3 is shown as "S". The score screen test below shows the same mapping.
        Assert.Equal("S", panel.rank.text);
        Assert.Equal("2/3", panel.scrolls.text);
        // A seal earned shows white and a missing one grey. Left is disabled on the first chapter.
        Assert.Equal(Color.white, panel.yurei.color);
        Assert.Equal(Color.grey, panel.kami.color);
        Assert.True(panel.summary.activeSelf);
        Assert.False(chapters.buttonLeft.interactable);

        // Accept loads the chapter through the loading screen.
        chapters.Accept();
        MenuSaveStart.FramesUntilLoaded("LoadingScreen");
        // The load goes through LoadingScreen first, and sceneToLoad holds the chapter picked.
        Assert.Equal("Level_1-1", gm.sceneManager.sceneToLoad);
    }

    [Fact]
    public void RestartPopupReloadsTheLevelOnYesAndDoesNothingOnNo()
    {
        GameManager gm = MenuSaveStart.Boot(GameProcess.NewFolder());
        // The database maps AreYouSureRestart to the RestartChapter action, which the Yes button
        // triggers.
        gm.popUpDB = ScriptableObject.CreateInstance<PopUpDatabase>();
        gm.popUpDB.Data = new System.Collections.Generic.List<PopUpDatabase.PopUpMessage>
        {
            new PopUpDatabase.PopUpMessage { popUpType = UIEventPopup.TypeEventPopup.AreYouSureRestart, typeActionTrigger = UIEventPopup.TypeActionTrigger.RestartChapter }
        };
        BuildMainMenu(gm);
        MenuSaveStart.AddLevel(gm, "Level_1-1", 1);
        PlayerLoopDriver.Frame();
        gm.sceneManager.LoadScene("Level_1-1");
        MenuSaveStart.FramesUntilLoaded("Level_1-1");
        // The menus are built again once the level is active, and the popup is taken from the
        // GameManager only after that frame.
        BuildMainMenu(gm);
        PlayerLoopDriver.Frame();
        UIEventPopup popup = gm.GetEventPopup();

        gm.LaunchEventPopup(UIEventPopup.TypeEventPopup.AreYouSureRestart, null, UIEventPopup.TypeConfirmation.YESNO);
        Assert.True(popup.isActive);
        // An open popup pauses the game and sets Time.timeScale to 0. No undoes both.
        Assert.True(gm.gamePaused);
        Assert.Equal(0f, Time.timeScale);
        popup.NoButton();
        Assert.False(gm.gamePaused);
        Assert.Equal(1f, Time.timeScale);
        GameProcess.Frames(60);
        // After No, sixty frames pass without any load starting.
        Assert.False(gm.sceneManager.isLoading);

        gm.LaunchEventPopup(UIEventPopup.TypeEventPopup.AreYouSureRestart, null, UIEventPopup.TypeConfirmation.YESNO);
        popup.YesButton();
        // Yes starts the load at once. Within sixty frames it has finished back in Level_1-1.
        Assert.True(gm.sceneManager.isLoading);
        GameProcess.Frames(60);
        Assert.False(gm.sceneManager.isLoading);
        Assert.Equal("Level_1-1", SceneManager.GetActiveScene().name);
    }
}

/// <summary>
/// The score screen (ScoreScreen, ScorePanel) and the level stats written to the save.
/// </summary>
public class ScoreScreenTests
{
    /// <summary>
    /// Holds the ScoreScreen from the latest score scene build, so the test can read its panel.
    /// </summary>
    static ScoreScreen built;

    /// <summary>
    /// The score scene: ScoreScreen with its panel of texts and seal images.
    /// </summary>
    static void BuildScoreScene()
    {
        MenuSaveStart.BuildSceneBasics();
        GameObject screen = new GameObject("ScoreScreen");
        GameObject panelObject = new GameObject("Panel");
        panelObject.transform.SetParent(screen.transform);
        ScorePanel panel = panelObject.AddComponent<ScorePanel>();
        // Every public ScorePanel field gets a child named after it, holding a TextMeshProUGUI
        // when that is the field's type and an Image otherwise. This works only while each field
        // is one of those two types.
        foreach (System.Reflection.FieldInfo field in typeof(ScorePanel).GetFields())
        {
            GameObject part = new GameObject(field.Name);
            part.transform.SetParent(panelObject.transform);
            field.SetValue(panel, field.FieldType == typeof(TMPro.TextMeshProUGUI) ? part.AddComponent<TMPro.TextMeshProUGUI>() : (object)part.AddComponent<UnityEngine.UI.Image>());
        }
        built = screen.AddComponent<ScoreScreen>();
        built.buttonBack = new GameObject("Back").AddComponent<UnityEngine.UI.Button>();
        built.buttonContinue = new GameObject("Continue").AddComponent<UnityEngine.UI.Button>();
    }

    [Fact]
    public void EndOfLevelShowsTheStatsAndWritesThemToTheSave()
    {
        string folder = GameProcess.NewFolder();
        GameManager gm = MenuSaveStart.SaveAtCheckpoint(folder, "Level_1-2", 1);
        // Registered after SaveAtCheckpoint, whose Boot cleared the builders, so the score scene
        // gets its objects.
        MenuSaveStart.Scenes["ScoreScreen"] = BuildScoreScene;
        // Created while the level is active, so the end trigger sits in that scene.
        TriggerEndLevel end = new GameObject("TriggerEndLevel", typeof(BoxCollider)).AddComponent<TriggerEndLevel>();
        PlayerLoopDriver.Frame();

        // A quiet run: 200 points, no detection, no kill; the player reaches the end.
        gm.levelState.AddScore(200);
        end.SendMessage("OnTriggerEnter", gm.GetPlayer().GetComponent<Collider>());
        MenuSaveStart.FramesUntilLoaded("ScoreScreen");
        ScorePanel panel = built.panel;
        Assert.Equal("S", panel.txtRank.text);
        // The shown score, 1950, is more than the 200 added, so the total counts more than the
        // points from AddScore.
        Assert.Equal("1950", panel.txtScore.text);
        Assert.Equal(Color.red, panel.yurei_img.color);
        // The kami seal is marked as new with "!".
        Assert.Equal("!", panel.kami_new.text);

        // The next start has the level's stats and continues with the next chapter.
        gm = MenuSaveStart.Boot(folder);
        // Rebooted on the same folder, so the stats are read back from the saved file.
        GameData.LevelStats stats = gm.data.save.gameStats.GetLevelStats("Level_1-2");
        Assert.NotNull(stats);
        Assert.True(stats.completed);
        // bestRank 3 matches the "S" shown on the score screen.
        Assert.Equal(3, stats.bestRank);
        Assert.Equal(1950, stats.bestScore);
        Assert.True(stats.seal_yurei && stats.seal_kami && stats.seal_oni);
        PlayerLoopDriver.Frame();
        bool completed;
        // The continue scene is Level_1-2, and the out flag reports it completed.
        Assert.Equal("Level_1-2", gm.levelState.GetContinueSceneName(out completed));
        Assert.True(completed);
    }
}

