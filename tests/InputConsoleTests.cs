/*
 * Drives GameManager through scripted frames to check input bindings and controller icons,
 * vibration, achievements, console commands, bug reports and the pause, skill and tutorial menus.
 * Every test starts from ConsoleScene.Boot, which builds the singletons and the first scene over a
 * fresh data folder and runs one frame. The console tests then add the console and type the unlock
 * phrase before any other command. Input is faked by attaching an InControl device or setting keys
 * and then running a frame, so state is only asserted after a frame has passed. The bug report
 * tests send the game's HTTP upload to a local TCP listener by swapping HttpClient.DefaultProxy,
 * and put the old proxy back afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using I2.Loc;
using InControl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wenzil.Console;
using Xunit;

/// <summary>
/// Shared setup for the input, achievement, console, bug report and pause tests: the singletons'
/// objects and the host's first scene, behind the Steam start check.
/// </summary>
static class ConsoleScene
{

    /// <summary>
    /// The first scene; with gameScene its entry in the scene list is a game scene, so the pause and
    /// skill buttons work there (with its objective manager, objectives panel and movie player; the player prefab is an
    /// empty object tagged Player). Runs the first
    /// frame (Start: input bindings, InitScene).
    /// </summary>
    public static GameManager Boot(string folder, bool gameScene = false)
    {
        GameProcess.New();
        // The same folder is given for both data folders, so saves and bug files all land in the
        // one folder the tests later inspect.
        PlayerLoopDriver.SetDataFolders(folder, folder);
        // These singletons are created before BuildFirstScene, so they already exist when the
        // scene is built and when its first frame runs at the end.
        new GameObject("GameData").AddComponent<GameData>();
        new GameObject("LevelState").AddComponent<LevelState>();
        new GameObject("AudioManager").AddComponent<AudioManager>();
        new GameObject("MusicManager").AddComponent<MusicManager>();
        Program.BuildFirstScene();
        // The GameManager is read from the singleton only after BuildFirstScene, which is where it
        // comes from.
        GameManager gm = MonoSingleton<GameManager>.instance;
        if (gameScene)
        {
            // Scene 0 must be marked before the frame at the end of Boot, because that frame's
            // Start runs InitScene, which reads the flag; the pause test asserts it through
            // levelState.currentSceneData.
            gm.sceneManager.sceneDatabase.scenes[0].isGameScene = true;
            GameObject aragami = PlayerLoopDriver.CreatePrefab("Aragami");
            aragami.tag = "Player";
            gm.prefabAragami = aragami;
            GameObject objectives = new GameObject("ObjectiveManager");
            // The object stays inactive while the component is added, so Unity holds back its
            // Awake until the database is assigned and the object is activated on the next line.
            objectives.SetActive(false);
            objectives.AddComponent<ObjectiveManager>().objectiveDatabase = ScriptableObject.CreateInstance<ObjectiveDatabase>();
            objectives.SetActive(true);
            // Both canvases are found by name and must come from the first scene; if either is
            // missing, Find returns null and .transform throws.
            new GameObject("MovieManager", typeof(MovieManager)).transform.SetParent(GameObject.Find("CanvasGlobal").transform);
            new GameObject("UI_Objectives").transform.SetParent(GameObject.Find("CanvasGame").transform);
        }
        // This frame runs Start on everything above, which sets up the input bindings and the
        // scene.
        PlayerLoopDriver.Frame();
        return gm;
    }

    /// <summary>Runs the typed lines through the console and returns the last reply.</summary>
    public static string Type(params string[] lines)
    {
        // Stays null when no lines are given; otherwise only the last line's reply is kept, and
        // earlier replies are dropped.
        string reply = null;
        foreach (string line in lines)
        {
            reply = Wenzil.Console.Console.ExecuteLine(line);
        }
        return reply;
    }

    /// <summary>The scene's console object: its Start registers the unlock command.</summary>
    public static void AddConsole()
    {
        // The command database is static, so it is emptied first; without this, commands left over
        // from an earlier test would break the Assert.Single count in the console test.
        ConsoleCommandsDatabase.database.Clear();
        new GameObject("Console").AddComponent<ConsoleController>().gameObject.AddComponent<GARRINOConsoleCommands>();
        // The console's Start runs on this frame, and that is when the unlock command is
        // registered; Type before this frame finds no command.
        PlayerLoopDriver.Frame();
    }



    /// <summary>
    /// Holds the key for one frame and releases it on the next, so the game sees exactly one press,
    /// and a later Press of the same key counts as a new one.
    /// </summary>
    public static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        PlayerLoopDriver.Frame();
        Input.SetKey(key, false);
        PlayerLoopDriver.Frame();
    }

    /// <summary>
    /// Writes the English text of a localization term into the first source; AddTerm is used so the
    /// term is there even if the source never had it.
    /// </summary>
    public static void SetTerm(string term, string english)
    {
        LanguageSourceData source = LocalizationManager.Sources[0];
        source.AddTerm(term).Languages[source.GetLanguageIndex("English")] = english;
    }
}

/// <summary>
/// Input bindings and controller icons (SetInputBindings, UpdateJoysticks, GetStringForInput,
/// GetSpriteForInput with InputDatabase) and the vibration setting.
/// </summary>
public class InputBindingTests
{
    /// <summary>
    /// Only Action1 gets a control icon, with its own sprites for each pad family, and only F gets
    /// a key icon; every other lookup must end on sprMissing.
    /// </summary>
    static InputDatabase IconDatabase(Sprite cross, Sprite buttonA, Sprite keyF, Sprite missing)
    {
        InputDatabase db = ScriptableObject.CreateInstance<InputDatabase>();
        db.controls.Add(new InputDatabase.ControlIcon { control = InputControlType.Action1, name = "Cross", ps4Sprite = cross, xboxSprite = buttonA });
        db.keys.Add(new InputDatabase.KeyIcon { key = Key.F, name = "F key", sprite = keyF });
        db.sprMissing = missing;
        return db;
    }

    /// <summary>
    /// The sprite has no texture; the tests compare sprites only by reference with Assert.Same, so
    /// any distinct instance is enough.
    /// </summary>
    static Sprite NewSprite()
    {
        return Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero);
    }

    [Fact]
    public void PadThenKeyboardInputSwitchTheIconSetAndTheNamesShown()
    {
        // Expects the pad's name to select CONTROLLER_TYPE.PS, the Cross name and the cross sprite
        // rather than buttonA.
        GameManager gm = ConsoleScene.Boot(GameProcess.NewFolder());
        Sprite cross = NewSprite(), buttonA = NewSprite(), keyF = NewSprite();
        gm.inputIconDB = IconDatabase(cross, buttonA, keyF, NewSprite());
        UnityInputDevice pad = new UnityInputDevice("PlayStation 4 Controller");
        InputManager.AttachDevice(pad);
        try
        {
            // Action1 is pressed on the pad and a frame is run; Interact reports pressed, so it is
            // bound to Action1 as well as to the F key used later.
            pad.GetControl(InputControlType.Action1).UpdateWithValue(1f);
            PlayerLoopDriver.Frame();

            Assert.True(gm.playerInput.Interact.IsPressed);
            Assert.Equal(GameManager.CONTROLLER_TYPE.PS, gm.controllerType);
            Assert.Equal("PlayStation 4 Controller", gm.inputDeviceName);
            Assert.Equal("Cross", gm.GetStringForInput(gm.playerInput.Interact));
            Assert.Same(cross, gm.GetSpriteForInput(gm.playerInput.Interact, gm.controllerType));

            // The pad is released first, so on the next frame the keyboard is the only active
            // input and the controller type switches to KEYBOARD.
            pad.GetControl(InputControlType.Action1).UpdateWithValue(0f);
            PlayerLoopDriver.Frame();
            Input.SetKey(KeyCode.F, true);
            PlayerLoopDriver.Frame();

            Assert.True(gm.playerInput.Interact.IsPressed);
            Assert.Equal(GameManager.CONTROLLER_TYPE.KEYBOARD, gm.controllerType);
            Assert.Equal("F key", gm.GetStringForInput(gm.playerInput.Interact));
            Assert.Same(keyF, gm.GetSpriteForInput(gm.playerInput.Interact, gm.controllerType));
        }
        finally
        {
            // InputManager is static, so the pad is detached even when an assertion fails, or it
            // would stay attached for later tests.
            InputManager.DetachDevice(pad);
        }
    }

    [Fact]
    public void UnknownPadsMissingIconsAndUnboundActionsFallBack()
    {
        GameManager gm = ConsoleScene.Boot(GameProcess.NewFolder());
        Sprite missing = NewSprite();
        gm.inputIconDB = IconDatabase(NewSprite(), NewSprite(), NewSprite(), missing);
        // The device name matches no known profile, so the profile name reads "Unknown".
        UnityInputDevice pad = new UnityInputDevice("Some Pad", false);
        InputManager.AttachDevice(pad);
        try
        {
            pad.GetControl(InputControlType.LeftTrigger).UpdateWithValue(1f);
            PlayerLoopDriver.Frame();

            // An unknown pad gets the Xbox icons.
            Assert.Equal("Unknown", gm.inputProfileName);
            // With no profile match the Xbox family is chosen, which decides the icon set used for
            // pad lookups.
            Assert.Equal(GameManager.CONTROLLER_TYPE.XBOX, gm.controllerType);
            // A pad control without icon shows the missing sprite and its control name.
            Assert.Same(missing, gm.GetSpriteForInput(gm.playerInput.Crouch, GameManager.CONTROLLER_TYPE.PS));
            // LeftTrigger has no entry in the icon database, so both pad families fall back to
            // sprMissing, and the text falls back to the control's enum name.
            Assert.Same(missing, gm.GetSpriteForInput(gm.playerInput.Crouch, GameManager.CONTROLLER_TYPE.XBOX));
            Assert.Equal("LeftTrigger", gm.GetStringForInput(gm.playerInput.Crouch));
            // On the keyboard a mouse binding is named before a key one (Q and middle button).
            Assert.Equal("MiddleButton", gm.GetStringForInput(gm.playerInput.PowerWheel, GameManager.CONTROLLER_TYPE.KEYBOARD));
            // No binding of the wanted kind: "?" on the keyboard and the Steam pad, nothing on the Xbox pad.
            PlayerAction padOnly = new PlayerAction("Pad only", gm.playerInput);
            // These actions are built on gm.playerInput, so they belong to the same action set as
            // the real actions but carry one binding of a single kind.
            padOnly.AddDefaultBinding(InputControlType.Action2);
            PlayerAction keyOnly = new PlayerAction("Key only", gm.playerInput);
            keyOnly.AddDefaultBinding(Key.G);
            // Expected fallbacks: KEYBOARD with only a pad binding gives "?", Steam with only a
            // key binding gives "?" and the missing sprite, while XBOX gives null for both text
            // and sprite.
            Assert.Equal("?", gm.GetStringForInput(padOnly, GameManager.CONTROLLER_TYPE.KEYBOARD));
            Assert.Equal("?", gm.GetStringForInput(keyOnly, GameManager.CONTROLLER_TYPE.Steam));
            Assert.Same(missing, gm.GetSpriteForInput(keyOnly, GameManager.CONTROLLER_TYPE.Steam));
            Assert.Null(gm.GetStringForInput(keyOnly, GameManager.CONTROLLER_TYPE.XBOX));
            Assert.Null(gm.GetSpriteForInput(keyOnly, GameManager.CONTROLLER_TYPE.XBOX));
        }
        finally
        {
            InputManager.DetachDevice(pad);
        }
    }

    [Fact]
    public void VibrationFollowsTheSettingAndAPauseStopsIt()
    {
        GameManager gm = ConsoleScene.Boot(GameProcess.NewFolder());
        UnityInputDevice pad = new UnityInputDevice("XBox One Controller");
        InputManager.AttachDevice(pad);
        try
        {
            // The vibration setting is read when InputVibration is called; with it off, no motor
            // moves and isVibrating stays false.
            gm.data.local.controls_vibration = false;
            gm.InputVibration(0.5f, 0.25f, 0.2f);
            PlayerLoopDriver.Frame();
            Assert.Equal(0f, pad.LeftMotorVibration);
            Assert.False(gm.playerInput.isVibrating);

            gm.data.local.controls_vibration = true;
            gm.InputVibration(0.5f, 0.25f, 0.2f);
            PlayerLoopDriver.Frame();
            // Left and right motors take the first and second arguments, 0.5 and 0.25, on the next
            // frame.
            Assert.Equal(0.5f, pad.LeftMotorVibration);
            Assert.Equal(0.25f, pad.RightMotorVibration);
            // Within 20 frames the 0.2 duration has run out, both motors are back at zero and
            // isVibrating is cleared.
            GameProcess.Frames(20);
            Assert.Equal(0f, pad.LeftMotorVibration);
            Assert.False(gm.playerInput.isVibrating);

            // A vibration waiting for its start is stopped by a pause and must not start behind it.
            gm.InputVibration(1f, 1f, 1f, 0.2f);
            // The pause comes before any frame runs, so the vibration, held back by its fourth
            // argument, is still waiting when the pause stops it; 30 frames later it has not
            // started.
            gm.SetTimeScalePause(true);
            GameProcess.Frames(30);
            Assert.False(gm.playerInput.isVibrating);
            Assert.Equal(0f, pad.LeftMotorVibration);
        }
        finally
        {
            InputManager.DetachDevice(pad);
        }
    }
}

/// <summary>
/// Achievements, sent once a run from GameManager.TriggerAchievement to the Steam manager,
/// which here stands behind the Steam start check (not initialized).
/// </summary>
public class AchievementTests
{
    [Fact]
    public void AnAchievementZoneSendsItsAchievementToTheSteamManagerOnceARun()
    {
        GameManager gm = ConsoleScene.Boot(GameProcess.NewFolder());
        // The collider is named like the player prefab, and the test relies on the zones accepting
        // it as the player.
        Collider player = new GameObject("Aragami", typeof(CapsuleCollider)).GetComponent<Collider>();
        List<TriggerAchievement> zones = new List<TriggerAchievement>();
        for (int i = 0; i < 2; i++)
        {
            TriggerAchievement zone = new GameObject("Zone" + i, typeof(BoxCollider)).AddComponent<TriggerAchievement>();
            zone.achievement = GameManager.ACHIEVEMENTS.JUMPER;
            zones.Add(zone);
        }
        // This frame runs the zones' Start before any trigger is sent.
        PlayerLoopDriver.Frame();

        // Each zone is entered in turn and its log captured on its own, so logs[0] and logs[1]
        // show what each entry caused; SendMessage calls OnTriggerEnter directly, with no physics
        // step.
        string[] logs = zones.Select(zone => GameProcess.Capture(() =>
        {
            zone.SendMessage("OnTriggerEnter", player);
            PlayerLoopDriver.Frame();
        })).ToArray();

        // The Steam manager got it and refused, since Steam did not start; the second zone is not sent.
        Assert.True(zones[0].hasTriggered);
        Assert.Contains("SteamManagerRenravia not initialized", logs[0]);
        Assert.DoesNotContain("SteamManagerRenravia not initialized", logs[1]);
        // Both zones carry JUMPER, so the second entry ends at GameManager's once-per-run check,
        // which logs its message with the achievement's number, and never reaches the manager.
        Assert.Contains("Logro ya desbloqueado anteriormente desde el arranque de la aplicación: " + (int)GameManager.ACHIEVEMENTS.JUMPER, logs[1]);
        // A different achievement still reaches the manager, so the once-per-run check is kept per
        // achievement and not for all of them.
        Assert.Contains("SteamManagerRenravia not initialized",
            GameProcess.Capture(() => gm.TriggerAchievement(GameManager.ACHIEVEMENTS.GOD_EATER)));
    }

    [Fact]
    public void AnUnknownAchievementNumberIsLoggedAsAnError()
    {
        ConsoleScene.Boot(GameProcess.NewFolder());
        ConsoleScene.AddConsole();
        // Commands other than the unlock command are registered only after this phrase.
        ConsoleScene.Type("CONTROLTHESHADOWS");

        string reply = null;
        string log = GameProcess.Capture(() => reply = ConsoleScene.Type("ACHIEVEMENT 99"));

        // The command still replies "Done." while GameManager logs the unknown number as an error.
        Assert.Equal("Done.", reply);
        Assert.Contains("[Error] Unknown achievement id 99", log);
    }
}

/// <summary>
/// Console commands registered in the Wenzil console and run from typed lines, the unlock
/// phrase included.
/// </summary>
public class ConsoleCommandTests
{
    [Fact]
    public void OnlyTheUnlockPhraseOpensTheCommandsAndTypedCommandsRun()
    {
        GameManager gm = ConsoleScene.Boot(GameProcess.NewFolder());
        ConsoleScene.AddConsole();
        ConsoleController console = UnityEngine.Object.FindObjectOfType<ConsoleController>();

        // A release build registers only the unlock command; a wrong phrase is refused.
        Assert.Single(ConsoleCommandsDatabase.database);
        // An unknown command returns null from SubmitCommand and writes its "not found" line into
        // the console's Lines.
        Assert.Null(console.SubmitCommand("CONTROLTHELIGHT"));
        Assert.Equal("Command CONTROLTHELIGHT not found.", Wenzil.Console.Console.Lines.Last());
        // BLOOD exists only after unlocking, so before that it is refused like any unknown
        // command.
        Assert.Null(console.SubmitCommand("BLOOD off"));

        Assert.Equal("Done.", console.SubmitCommand("CONTROLTHESHADOWS"));

        Assert.Contains("BUG\n", console.SubmitCommand("LIST"));
        Assert.Contains("Description: Teleport player in front of camera.", console.SubmitCommand("help tp"));
        // Blood is set on first, so the assertion after "BLOOD off" shows the argument taking
        // effect.
        gm.data.local.game_blood = true;
        Assert.Equal("Blood Toggled.", console.SubmitCommand("BLOOD off"));
        Assert.False(gm.data.local.game_blood);
        Assert.Equal("Game data saved.", console.SubmitCommand("SAVE"));
        // The save file is looked for under Application.persistentDataPath, which is expected to
        // be the folder given to Boot.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, GameData.SAVE_FILE)));
    }

    [Fact]
    public void BadArgumentsAreAnsweredAndEachSwitchRepliesForItself()
    {
        GameManager gm = ConsoleScene.Boot(GameProcess.NewFolder());
        ConsoleScene.AddConsole();
        ConsoleScene.Type("CONTROLTHESHADOWS");

        Assert.Equal("Invalid argument.", ConsoleScene.Type("PHOTO ON"));
        // Argument checks come in order: a wrong count is answered before the value is checked,
        // and 3 is out of range while 2 is kept in ARAGAMI_DEBUG.FORCE_HIDDEN_STATE.
        Assert.Equal("Invalid number of arguments.", ConsoleScene.Type("HIDDEN"));
        Assert.Equal("Invalid value.", ConsoleScene.Type("HIDDEN 3"));
        Assert.Equal("Forced Hidden options applied.", ConsoleScene.Type("HIDDEN 2"));
        Assert.Equal(2, gm.data.global.ARAGAMI_DEBUG.FORCE_HIDDEN_STATE);
        // TP checks its arguments and then looks for the player; no player exists in this scene,
        // so it stops there.
        Assert.Equal("Can't find player.", ConsoleScene.Type("TP 1 2 3"));
        Assert.StartsWith("Cannot find help information about NOTHING.", ConsoleScene.Type("HELP nothing"));
        // A non-numeric achievement argument gives "Error." and not the "Done." seen for an
        // unknown number.
        Assert.Equal("Error.", ConsoleScene.Type("ACHIEVEMENT x"));

        gm.data.local.game_reflex = false;
        Assert.Equal("Reflex Toggled.", ConsoleScene.Type("REFLEX on"));
        Assert.True(gm.data.local.game_reflex);

        // SAVEDISPLAY keeps the display as it is: vsync on is saved on, and the next load keeps it on.
        CameraSettings cam = Camera.main.gameObject.AddComponent<CameraSettings>();
        // This frame runs the CameraSettings Start before the test sets vsync, so Start cannot
        // overwrite the value set below.
        PlayerLoopDriver.Frame();
        // The live vsync is 1 while the saved value is 0, so the test can tell whether SAVEDISPLAY
        // copies the live value into the data.
        QualitySettings.vSyncCount = 1;
        gm.data.local.display_vSync = 0;
        Assert.Equal("Display option saved.", ConsoleScene.Type("SAVEDISPLAY"));
        Assert.Equal(1, gm.data.local.display_vSync);
        // LoadSettings applies the saved value back to QualitySettings, and vsync stays at 1.
        cam.LoadSettings();
        Assert.Equal(1, QualitySettings.vSyncCount);
    }
}

/// <summary>
/// A stand-in for the bug tracker on this machine's loopback: it takes one HTTP request, answers 200
/// and keeps what was sent. The game's request reaches it through the HTTP proxy setting.
/// </summary>
sealed class BugTrackerStandIn : IWebProxy, IDisposable
{
    /// <summary>
    /// Port 0 lets the system pick a free loopback port; GetProxy reads the port it actually got
    /// from LocalEndpoint.
    /// </summary>
    readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    /// <summary>
    /// Started in the constructor; it completes with the raw text of the one request the listener
    /// accepts, headers and body together.
    /// </summary>
    public readonly Task<string> Received;

    public BugTrackerStandIn()
    {
        listener.Start();
        Received = Task.Run(Serve);
    }

    public ICredentials Credentials { get; set; }

    /// <summary>
    /// Every destination is sent to the listener as its proxy, so HttpClient writes the full target
    /// URL in the request line, which is what the bug test's StartsWith assertion reads.
    /// </summary>
    public Uri GetProxy(Uri destination)
    {
        return new Uri("http://" + listener.LocalEndpoint);
    }

    public bool IsBypassed(Uri host)
    {
        // No host bypasses the proxy, so requests to any address come to the listener.
        return false;
    }

    async Task<string> Serve()
    {
        using (TcpClient client = await listener.AcceptTcpClientAsync())
        {
            NetworkStream stream = client.GetStream();
            List<byte> data = new List<byte>();
            byte[] buffer = new byte[8192];
            int headerEnd = -1, length = 0;
            // Reads until the header block has ended and Content-Length body bytes have come after
            // it, or until the client closes the stream (a read of 0).
            while (headerEnd < 0 || data.Count < headerEnd + length)
            {
                int n = await stream.ReadAsync(buffer, 0, buffer.Length);
                if (n == 0) break;
                data.AddRange(buffer.Take(n));
                // The whole buffer is decoded again after each read, so a header split across two
                // reads is still found once the rest arrives.
                string text = Encoding.UTF8.GetString(data.ToArray());
                if (headerEnd < 0 && text.Contains("\r\n\r\n"))
                {
                    // The header end is counted in bytes, not characters, so it can be compared
                    // with data.Count; for example, 120 header bytes with Content-Length 300 keep
                    // the loop going until 420 bytes have been read.
                    headerEnd = Encoding.UTF8.GetByteCount(text.Substring(0, text.IndexOf("\r\n\r\n") + 4));
                    string header = text.Substring(0, headerEnd).Split("\r\n").FirstOrDefault(h => h.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase));
                    // The 15 characters skipped are "Content-Length:"; with no such header the
                    // length is 0, and reading stops right after the blank line.
                    length = header == null ? 0 : int.Parse(header.Substring(15).Trim());
                }
            }
            // The reply closes the connection so the client does not wait for more; its body is
            // the two bytes "OK".
            byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nOK");
            await stream.WriteAsync(answer, 0, answer.Length);
            return Encoding.UTF8.GetString(data.ToArray());
        }
    }

    public void Dispose()
    {
        // Stops the listener, so its port is released when the using block ends.
        listener.Stop();
    }
}

/// <summary>
/// Bug reports: the BUG command writes the .bug JSON file and uploads it, BUGS loads the
/// scene's reports as markers and clears them.
/// </summary>
public class BugReportTests
{
    /// <summary>
    /// The BugReport tag lets the tests find spawned markers with FindGameObjectsWithTag, and the
    /// TextMesh is linked so a marker's text can be read back.
    /// </summary>
    static GameObject MarkerPrefab()
    {
        GameObject prefab = PlayerLoopDriver.CreatePrefab("BugReport", typeof(TextMesh), typeof(BugReport));
        prefab.GetComponent<BugReport>().text = prefab.GetComponent<TextMesh>();
        prefab.tag = "BugReport";
        return prefab;
    }

    [Fact]
    public void BugWritesAndUploadsTheReportAndBugsShowsAndClearsItsMarker()
    {
        string folder = GameProcess.NewFolder();
        GameManager gm = ConsoleScene.Boot(folder);
        gm.prefabBugReport = MarkerPrefab();
        // The camera position is what the report records as x, y and z.
        Camera.main.transform.position = new Vector3(1f, 5f, 3f);
        ConsoleScene.AddConsole();
        ConsoleScene.Type("CONTROLTHESHADOWS");

        using (BugTrackerStandIn tracker = new BugTrackerStandIn())
        {
            IWebProxy oldProxy = HttpClient.DefaultProxy;
            // DefaultProxy is static, so the old proxy is kept and put back in finally even if the
            // upload assertion fails.
            HttpClient.DefaultProxy = tracker;
            try
            {
                Assert.Equal("Bug registered.", ConsoleScene.Type("BUG door stuck"));
                // Waits at most 20 seconds for the upload; Wait returns false on timeout, and the
                // assertion fails instead of hanging the test.
                Assert.True(tracker.Received.Wait(TimeSpan.FromSeconds(20)));
                // A few frames let the game handle the 200 reply before the file is inspected.
                GameProcess.Frames(5);
            }
            finally
            {
                HttpClient.DefaultProxy = oldProxy;
            }

            string file = Assert.Single(Directory.GetFiles(Path.Combine(folder, "Bugs"), "*.bug"));
            // File names begin with the scene's name and an underscore; LoadBugs uses that prefix
            // to pick this scene's reports.
            Assert.StartsWith("MainMenu_", Path.GetFileName(file));
            string json = File.ReadAllText(file);
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                JsonElement root = doc.RootElement;
                Assert.Equal("door stuck", root.GetProperty("description").GetString());
                Assert.Equal(Application.version, root.GetProperty("version").GetString());
                // The stored position is the camera's position exactly, (1, 5, 3).
                Assert.Equal(new[] { 1f, 5f, 3f }, new[] { "x", "y", "z" }.Select(k => root.GetProperty(k).GetSingle()));
            }
            string request = tracker.Received.Result;
            Assert.StartsWith("POST http://bugtracker.example/bugs.php", request);
            Assert.Contains(Path.GetFileName(file), request);
            // The request carries both the file name and the file's full JSON.
            Assert.Contains(json, request);
        }

        Assert.Equal("Done", ConsoleScene.Type("BUGS"));
        GameObject marker = Assert.Single(GameObject.FindGameObjectsWithTag("BugReport"));
        // The marker sits one unit below the stored y (5 to 4), and the second test shows the same
        // drop (2 to 1).
        Assert.Equal(new Vector3(1f, 4f, 3f), marker.transform.position);
        Assert.Equal("door stuck", marker.GetComponent<BugReport>().text.text);

        ConsoleScene.Type("BUGS 0");
        // Unity destroys objects at the end of a frame, so a frame has to pass before the markers
        // are gone.
        PlayerLoopDriver.Frame();
        Assert.Empty(GameObject.FindGameObjectsWithTag("BugReport"));
    }

    [Fact]
    public void LoadBugsShowsOnlyThisScenesReportsAndAMissingFileIsNotUploaded()
    {
        string folder = GameProcess.NewFolder();
        GameManager gm = ConsoleScene.Boot(folder);
        gm.prefabBugReport = MarkerPrefab();
        string bugs = Path.Combine(folder, "Bugs");
        Directory.CreateDirectory(bugs);
        // Only the last file yields a marker: the first belongs to another scene, the .txt is not
        // a .bug file, and the third has no description.
        File.WriteAllText(Path.Combine(bugs, "Level_1-1_a.bug"), "{\"description\":\"other scene\",\"x\":0,\"y\":0,\"z\":0}");
        File.WriteAllText(Path.Combine(bugs, "MainMenu_b.txt"), "{\"description\":\"not a report\",\"x\":0,\"y\":0,\"z\":0}");
        File.WriteAllText(Path.Combine(bugs, "MainMenu_c.bug"), "{\"x\":0,\"y\":0,\"z\":0}");
        File.WriteAllText(Path.Combine(bugs, "MainMenu_d.bug"), "{\"description\":\"here\",\"x\":2,\"y\":2,\"z\":2}");

        gm.LoadBugs();

        GameObject marker = Assert.Single(GameObject.FindGameObjectsWithTag("BugReport"));
        Assert.Equal("here", marker.GetComponent<BugReport>().text.text);
        Assert.Equal(new Vector3(2f, 1f, 2f), marker.transform.position);

        // A path that does not exist is logged as an error and nothing is sent.
        string log = GameProcess.Capture(() => gm.UploadBug(Path.Combine(bugs, "none.bug"), "none.bug"));
        Assert.Contains("[Error] Path " + Path.Combine(bugs, "none.bug") + " does not exist.", log);
    }
}

/// <summary>
/// Pause, skill screen, tutorials and popups: GameMenu, UIPauseMenu, UISkillScreen,
/// UITutorials, UI_TutorialsMenu, TutorialPanel.
/// </summary>
public class PauseMenuTests
{
    static GameObject MenuPrefab<T>(string name) where T : GameMenu
    {
        // Each menu prefab carries a CanvasGroup with CanvasGroupTools next to the menu component.
        return PlayerLoopDriver.CreatePrefab(name, typeof(CanvasGroup), typeof(CanvasGroupTools), typeof(T));
    }

    /// <summary>
    /// actionImages is sized to the page count; the tutorial prefab gets 16 so index 13, used by
    /// LaunchTutorial below, is in range.
    /// </summary>
    static TutorialPanel AddPanel(GameObject prefab, int pages)
    {
        TutorialPanel panel = prefab.AddComponent<TutorialPanel>();
        panel.actionImg = prefab.AddComponent<Image>();
        panel.textTitle = prefab.AddComponent<Text>();
        GameObject body = PlayerLoopDriver.CreatePrefab("Description", typeof(TextMeshProUGUI));
        body.transform.SetParent(prefab.transform);
        panel.textMesh = body.GetComponent<TextMeshProUGUI>();
        panel.actionImages = new Sprite[pages];
        return panel;
    }

    static GameManager BootGameScene()
    {
        GameManager gm = ConsoleScene.Boot(GameProcess.NewFolder(), true);
        // The event popup with its Message and Button text children is built before the menus, so
        // it exists in the scene when they run.
        GameObject popup = new GameObject("EventPopup", typeof(CanvasGroup), typeof(CanvasGroupTools), typeof(UIEventPopup));
        new GameObject("Message", typeof(Text)).transform.SetParent(popup.transform);
        new GameObject("Button", typeof(Text)).transform.SetParent(popup.transform);
        // An empty icon database makes every icon lookup fall back, while key names still come
        // from the bindings.
        gm.inputIconDB = ScriptableObject.CreateInstance<InputDatabase>();
        gm.prefabUIPauseMenu = MenuPrefab<UIPauseMenu>("PauseMenu");
        gm.prefabUISkillScreen = MenuPrefab<UISkillScreen>("SkillScreen");
        GameObject tutorial = MenuPrefab<UITutorials>("UITutorials");
        tutorial.GetComponent<UITutorials>().panel = AddPanel(tutorial, 16);
        gm.prefabUITutorials = tutorial;
        GameObject tutorials = MenuPrefab<UI_TutorialsMenu>("TutorialsMenu");
        UI_TutorialsMenu menu = tutorials.GetComponent<UI_TutorialsMenu>();
        menu.panel = AddPanel(tutorials, 3);
        foreach (string side in new[] { "Left", "Right" })
        {
            GameObject button = PlayerLoopDriver.CreatePrefab(side, typeof(Button));
            button.transform.SetParent(tutorials.transform);
        }
        // The browser's arrow buttons are looked up by child name, so the names created in the
        // loop above must match.
        menu.buttonLeft = tutorials.transform.FindChild("Left").GetComponent<Button>();
        menu.buttonRight = tutorials.transform.FindChild("Right").GetComponent<Button>();
        gm.prefabTutorialsMenu = tutorials;
        // Tutorial indices are zero-based and term numbers one-based: index 0 reads 01_Title,
        // index 1 reads 02_Title, and LaunchTutorial(13) reads 14_Description.
        ConsoleScene.SetTerm("TUTORIALS/01_Title", "Stealth");
        ConsoleScene.SetTerm("TUTORIALS/02_Title", "Shadows");
        ConsoleScene.SetTerm("TUTORIALS/14_Description", "Press <interact> to vanish, <kill> to kill.");
        // This frame runs Start on the popup and on anything the scene still needs before the
        // tests press keys.
        PlayerLoopDriver.Frame();
        return gm;
    }

    [Fact]
    public void EscapePausesAndTheTutorialsBrowserReturnsToThePauseMenu()
    {
        GameManager gm = BootGameScene();
        Assert.True(gm.levelState.currentSceneData.isGameScene);

        // Escape opens the pause menu only because scene 0 is a game scene; the pause sets
        // timeScale to 0.
        ConsoleScene.Press(KeyCode.Escape);

        UIPauseMenu pause = GameObject.Find("PauseMenu").GetComponent<UIPauseMenu>();
        Assert.True(gm.gamePaused);
        Assert.True(pause.isActive);
        Assert.Equal(0f, Time.timeScale);

        // Opening the browser hides the pause menu but keeps the game paused.
        pause.ButtonTutorials();
        UI_TutorialsMenu tutorials = GameObject.Find("TutorialsMenu").GetComponent<UI_TutorialsMenu>();
        Assert.False(pause.isActive);
        Assert.True(gm.gameTutorialsMenu);
        // Titles are shown in capitals, so the term "Stealth" reads "STEALTH".
        Assert.Equal("STEALTH", tutorials.panel.textTitle.text);
        tutorials.Next();
        Assert.Equal(1, tutorials.tutIndex);
        Assert.Equal("SHADOWS", tutorials.panel.textTitle.text);

        // Space closes the browser, which brings back the pause menu and leaves the game paused.
        ConsoleScene.Press(KeyCode.Space);
        // A destroyed Unity object compares equal to null through Unity's == operator, not through
        // a C# null reference, so == is used here instead of Assert.Null.
        Assert.True(GameObject.Find("TutorialsMenu") == null);
        Assert.False(gm.gameTutorialsMenu);
        Assert.True(pause.isActive);
        Assert.True(gm.gamePaused);

        // Resume clears the pause and sets timeScale back to 1.
        pause.ButtonResume();
        Assert.False(gm.gamePaused);
        Assert.False(pause.isActive);
        Assert.Equal(1f, Time.timeScale);

        // Only a Cancel close blocks Escape: after Resume one press pauses again.
        ConsoleScene.Press(KeyCode.Escape);
        Assert.True(gm.gamePaused);
    }

    [Fact]
    public void SkillScreenOpensAndClosesAndATutorialFromItGoesBackToIt()
    {
        GameManager gm = BootGameScene();

        // F1 opens the skill screen, which also stops time.
        ConsoleScene.Press(KeyCode.F1);
        UISkillScreen skills = GameObject.Find("SkillScreen").GetComponent<UISkillScreen>();
        Assert.True(skills.isActive);
        Assert.True(gm.gameSkillScreen);
        Assert.Equal(0f, Time.timeScale);

        // A skill unlocked on the screen opens its tutorial over it; it names the keys to press.
        gm.LaunchTutorial(13, skills);
        UITutorials tutorial = GameObject.Find("UITutorials").GetComponent<UITutorials>();
        Assert.False(skills.isActive);
        Assert.True(tutorial.openedBySkillScreen);
        // The <interact> and <kill> placeholders are replaced with the names of their keyboard
        // keys, F and Space.
        Assert.Equal("Press F to vanish, Space to kill.", tutorial.panel.textMesh.text);

        // Return closes the tutorial; the skill screen comes back and time stays stopped.
        ConsoleScene.Press(KeyCode.Return);
        Assert.True(GameObject.Find("UITutorials") == null);
        Assert.True(skills.isActive);
        Assert.Equal(0f, Time.timeScale);

        // A second F1 closes the screen and sets timeScale back to 1.
        ConsoleScene.Press(KeyCode.F1);
        Assert.False(skills.isActive);
        Assert.False(gm.gameSkillScreen);
        Assert.Equal(1f, Time.timeScale);

        // Neither the tutorial closed with Return nor the screen closed with its key blocks Escape.
        ConsoleScene.Press(KeyCode.Escape);
        Assert.True(gm.gamePaused);
    }
}
