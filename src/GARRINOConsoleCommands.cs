/*
 * Registers developer console commands and implements each one as a static handler that takes the
 * typed arguments as strings and returns a message string. Start always registers one unlock
 * command; the full set is registered only in debug builds or the editor, or later when that
 * unlock command runs. Most handlers follow the same path: check the argument count, parse the
 * arguments with Convert, int.Parse or OnOff, then call into the game's singletons (GameManager,
 * GameData, LevelState, GARRINOSceneManager) or the main camera's CameraSettings. Multiplayer
 * handlers go through Photon, including RPCs on the network manager's PhotonView. The GOG handlers
 * call the Galaxy SDK directly.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;
using Wenzil.Console;
using DG.Tweening;
using Galaxy.Api;

/// <summary>
/// A MonoBehaviour only so that Unity calls Start; every command handler is static and keeps no
/// state of its own in this class.
/// </summary>
public class GARRINOConsoleCommands : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Registered before the debug check, so this one command is reachable in every build;
		// running it calls Init and makes the full command set available.
		ConsoleCommandsDatabase.RegisterCommand ("CONTROLTHESHADOWS", string.Empty, "CONTROLTHESHADOWS", UnlockCommands); 

        // The full command list is only registered in debug builds or inside the editor; release
        // players get it only through CONTROLTHESHADOWS.
        if (GARRINO.IsDebug()|| Application.isEditor)
        {
            Init();
        }
    }

    /// <summary>
    /// Registers every command with its name, description, usage text and handler. Several handlers
    /// are registered under two names (RESPAWN/RP, LEVEL/SCENE, TIMESCALE/TS, UNLOCKALL/UA,
    /// DISABLEWARS/DW and others), so a change to a handler affects both names.
    /// </summary>
    static void Init()
    {
        ConsoleCommandsDatabase.RegisterCommand("LIST", "Lists all commands.", "LIST", List);
        ConsoleCommandsDatabase.RegisterCommand("QUIT", "Quits the application.", "QUIT", Quit);
        ConsoleCommandsDatabase.RegisterCommand("HELP", "Displays help information for the given command.", "HELP <command>", Help);
        ConsoleCommandsDatabase.RegisterCommand("TP", "Teleport player in front of camera.", "TP <x><y><z>", Teleport);
        ConsoleCommandsDatabase.RegisterCommand("HP", "Sets the player's energy.", "HP <energy>", Energy);
        ConsoleCommandsDatabase.RegisterCommand("PHOTO", "Toggles Photo Mode.", "PHOTO <on|off>", Photo);
        ConsoleCommandsDatabase.RegisterCommand("FREE", "Toggles Free Camera Mode.", "FREE <on|off>", Free);
        ConsoleCommandsDatabase.RegisterCommand("CAMSTATIC", "Toggles Static Camera Mode.", "CAMSTATIC <on|off>", CamStatic);
        ConsoleCommandsDatabase.RegisterCommand("RESPAWN", "Respawns the player at last checkpoint if no argument set, at first checkpoint if '-1', or at 'n' checkpoint.", "RESPAWN [-1|n]", Respawn);
        ConsoleCommandsDatabase.RegisterCommand("RP", "Respawns the player at last checkpoint if no argument set, at first checkpoint if '-1', or at 'n' checkpoint.", "RP [-1|n]", Respawn);
        ConsoleCommandsDatabase.RegisterCommand("RESTART", "Restart the current level.", "RESTART", Restart);
        ConsoleCommandsDatabase.RegisterCommand("FPS", "Show current fps.", "FPS [on|off]", Fps);
        ConsoleCommandsDatabase.RegisterCommand("LEVEL", "Loads the specified scene.", "LEVEL [n]", Scene);
        ConsoleCommandsDatabase.RegisterCommand("SCENE", "Loads the specified scene.", "SCENE [n]", Scene);
        ConsoleCommandsDatabase.RegisterCommand("RESET", "Resets level instance.", "RESET", Reset);
        ConsoleCommandsDatabase.RegisterCommand("PAUSE", "Pauses game.", "PAUSE", Pause);
        ConsoleCommandsDatabase.RegisterCommand("ANIMATOR", "Sets an Animator trigger.", "ANIMATOR [type][name][value]", Animator);
        ConsoleCommandsDatabase.RegisterCommand("SAVE", "Save current game data to file.", "SAVE", Save);
        ConsoleCommandsDatabase.RegisterCommand("LOAD", "Load game data from file.", "LOAD", Load);
        ConsoleCommandsDatabase.RegisterCommand("VERSION", "Shows build version.", "VERSION <on|off>", Version);
        ConsoleCommandsDatabase.RegisterCommand("SAVEDISPLAY", "Saves current display options.", "SAVEDISPLAY", SaveDisplay);
        ConsoleCommandsDatabase.RegisterCommand("ROBE_FEEDBACK", "Makes Aragami robe colors static so they don't change depending on the hidden status.", "STATIC_VISUALS [-1|0|1]", RobeFeedback);
        ConsoleCommandsDatabase.RegisterCommand("FOCUS", "Enables/Disables camera focus effect.", "FOCUS [on|off]", Focus);
        ConsoleCommandsDatabase.RegisterCommand("SWORD", "Sets Aragami's sword visible or invisible.", "SWORD [on|off]", Sword);
        ConsoleCommandsDatabase.RegisterCommand("FX", "Enables/Disables a Camera FX.", "FX [type] [on|off]", Fx);
        ConsoleCommandsDatabase.RegisterCommand("TIMESCALE", "Sets the Time Scale.", "TIMESCALE [x]", TimeScale);
        ConsoleCommandsDatabase.RegisterCommand("TS", "Sets the Time Scale.", "TS [x]", TimeScale);
        ConsoleCommandsDatabase.RegisterCommand("PHOTOTIMESCALE", "Sets the Photo Mode Time Scale.", "PHOTOTIMESCALE [x]", PhotoModeTimeScale);
        ConsoleCommandsDatabase.RegisterCommand("RESOLUTION", "Sets the Resolution.", "RESOLUTION [width][height][full screen]", Resolution);
        ConsoleCommandsDatabase.RegisterCommand("ARAGAMI_EFFECTS", "Enables/Disables Aragami Effects.", "ARAGAMI_EFFECTS [on|off]", AragamiEffects);
        ConsoleCommandsDatabase.RegisterCommand("HIDDEN", "Forces Hidden State.", "HIDDEN [-1|0|1|2]", Hidden);
        ConsoleCommandsDatabase.RegisterCommand("DIE", "Makes Aragami die.", "DIE", Die);
        ConsoleCommandsDatabase.RegisterCommand("TARGETFPS", "Sets the game's target fps.", "TARGETFPS [-1|30|60|120]", TargetFPS);
        ConsoleCommandsDatabase.RegisterCommand("VSYNC", "Sets the game's vsync mode. Screen refresh rate divided by the desired factor. 0 disables vsync.", "VSYNC [0|1|2]", VSync);
        ConsoleCommandsDatabase.RegisterCommand("FOV", "Sets the gameplay field of view", "FOV <x>", Fov);
        ConsoleCommandsDatabase.RegisterCommand("FOVFREE", "Sets the cinematic camera field of view", "FOVFREE <x>", FovFree);
        ConsoleCommandsDatabase.RegisterCommand("DOF", "Enables or disables depth of field.", "DOF [on|off]", Dof);
        ConsoleCommandsDatabase.RegisterCommand("DOF_RANGE", "Sets the range of the depth of field.", "DOF_RANGE <0|1|2>", DofRange);
        ConsoleCommandsDatabase.RegisterCommand("DOF_FOCUS", "Sets the focus transform of the Depth of Field.", "DOF_FOCUS <name of transform>", FocusDof);
        ConsoleCommandsDatabase.RegisterCommand("BELLS", "Enables or Disables the bells.", "BELLS [on|off]", Bells);
        ConsoleCommandsDatabase.RegisterCommand("BLOOD", "Enables or Disables the blood effects.", "BLOOD [on|off]", Blood);
        ConsoleCommandsDatabase.RegisterCommand("REFLEX", "Enables or Disables reflex mode.", "REFLEX [on|off]", Reflex);
        ConsoleCommandsDatabase.RegisterCommand("UI", "Enables or Disables the UI.", "UI [on|off]", Ui);
        ConsoleCommandsDatabase.RegisterCommand("VIG", "Enables or Disables de Vignetting effects transitions.", "VIG", Vignetting);
        ConsoleCommandsDatabase.RegisterCommand("MOON", "Sets moon rotation.", "MOON <x|y|z>", Moon);
        ConsoleCommandsDatabase.RegisterCommand("GAMMA", "Sets the gamma value.", "GAMMA [v]", Gamma);
        ConsoleCommandsDatabase.RegisterCommand("BEAT", "Beats current level.", "BEAT", Beat);
        ConsoleCommandsDatabase.RegisterCommand("UNLOCKALL", "Unlocks all skills.", "UNLOCKALL", UnlockAll);
        ConsoleCommandsDatabase.RegisterCommand("UA", "Unlocks all skills.", "UA", UnlockAll);
        ConsoleCommandsDatabase.RegisterCommand("UNLOCKALLST", "Unlocks all Shadow Techniques.", "UNLOCKALLST [on|off]", UnlockAllST);
        ConsoleCommandsDatabase.RegisterCommand("INVERTY", "Inverts Camera Y Axis.", "INVERTY", InvertY);
        ConsoleCommandsDatabase.RegisterCommand("INVERTX", "Inverts Camera X Axis.", "INVERTX", InvertX);
        ConsoleCommandsDatabase.RegisterCommand("SHADERMODE", "Selects Aragami's Shader Mode", "SHADERMODE [x]", ShaderMode);
        ConsoleCommandsDatabase.RegisterCommand("SKIN", "Selects Aragami's Skin", "SKIN [x]", Skin);
        ConsoleCommandsDatabase.RegisterCommand("LOGO", "Enable game logo", "LOGO [x]", Logo);
        ConsoleCommandsDatabase.RegisterCommand("DISCONNECT", "Disconnect from photon", "DISCONNECT", Disconnect);
        ConsoleCommandsDatabase.RegisterCommand("ALLDIE", "All players die", "ALLDIE", AllDie);
        ConsoleCommandsDatabase.RegisterCommand("DISABLEWARS", "Disable warriors", "DISABLEWARS", DisableWars);
        ConsoleCommandsDatabase.RegisterCommand("DW", "Disable warriors", "DW", DisableWars);
        ConsoleCommandsDatabase.RegisterCommand("ENABLEWARS", "Enable warriors", "ENABLEWARS", EnableWars);
        ConsoleCommandsDatabase.RegisterCommand("EW", "Enable warriors", "EW", EnableWars);
        ConsoleCommandsDatabase.RegisterCommand("DISABLEARCHS", "Disable archers", "DISABLEARCHS", DisableArchs);
        ConsoleCommandsDatabase.RegisterCommand("DA", "Disable archers", "DA", DisableArchs);
        ConsoleCommandsDatabase.RegisterCommand("ENABLEARCHS", "Enable archers", "ENABLEARCHS", EnableArchs);
        ConsoleCommandsDatabase.RegisterCommand("EA", "Enable archers", "EA", EnableArchs);
        ConsoleCommandsDatabase.RegisterCommand("DISABLEENEMIES", "Enable all enemies", "DISABLEENEMIES", DisableEnemies);
        ConsoleCommandsDatabase.RegisterCommand("ENABLEENEMIES", "Enable all enemies", "ENABLEENEMIES", EnableEnemies);
        ConsoleCommandsDatabase.RegisterCommand("FADETOBLACK", "Camera fades to black", "FADETOBLACK", FadeToBlack);
        ConsoleCommandsDatabase.RegisterCommand("FADEFROMBLACK", "Camera fades from black", "FADEFROMBLACK", FadeFromBlack);
        ConsoleCommandsDatabase.RegisterCommand("ENDCINEMATIC", "Ends the current cinematic", "ENDCINEMATIC", EndCinematic);
        ConsoleCommandsDatabase.RegisterCommand("ENDSEGMENT", "Ends the current segment of a cinematic", "ENDSEGMENT", EndSegment);
        ConsoleCommandsDatabase.RegisterCommand("SENDSKIPSEGMENT", "Sends RPC to skip the current segment", "SENDSKIPSEGMENT", SendSkipSegment);
        ConsoleCommandsDatabase.RegisterCommand("MULTILVL", "Change Multiplayer start button", "MULTILVL [n]", ChangeStartMultiButton);
        ConsoleCommandsDatabase.RegisterCommand("SPAWNARAGAMIMULTI", "Spawn your aragami in multiplayer game", "SPAWNARAGAMIMULTI", spawnAragamiMulti);
        ConsoleCommandsDatabase.RegisterCommand("DELETELOCALSETTINGS", "Delete settings config file", "DELETELOCALSETTINGS", DeleteLocalSettings);
        ConsoleCommandsDatabase.RegisterCommand("DELETESAVEDATA", "Delete settings config file", "DELETESAVEDATA", DeleteSaveData);
        ConsoleCommandsDatabase.RegisterCommand("UNLOCKSKILL", "Unlock specific skill", "UNLOCKSKILL [skill_id]", UnlockSkill);
        ConsoleCommandsDatabase.RegisterCommand("OTHERSTOME", "brings the other players to you", "OTHERSTOME", OtherPlayersToMe);
        ConsoleCommandsDatabase.RegisterCommand("SETSCROLLS", "set the number of Scrolls available", "SETSCROLLS [n]", SetScrolls);
        ConsoleCommandsDatabase.RegisterCommand("ALLSCROLLS", "Unlock all scrolls", "ALLSCROLLS", AllScrolls);
        ConsoleCommandsDatabase.RegisterCommand("STARTMULTI", "Starts the game if you are in a room", "STARTMULTI", StartMulti);
        ConsoleCommandsDatabase.RegisterCommand("LANGUAGE", "Languages: 'English', 'Catalan', 'Spanish', 'Italian', 'French', 'German', 'Japanese'", "LANGUAGE", SelectLanguage);
        ConsoleCommandsDatabase.RegisterCommand("TRAILER", "Enable trailer settings.", "TRAILER", Trailer);
        ConsoleCommandsDatabase.RegisterCommand("NETSTATS", "Enable/Disable network stats.", "NETSTATS", NetStats);
        ConsoleCommandsDatabase.RegisterCommand("ACHIEVEMENT", "TriggerAchievement.", "ACHIEVEMENT", Achivement);
        ConsoleCommandsDatabase.RegisterCommand("CLEARACHIEVEMENT", "clearachievement.", "CLEARACHIEVEMENT", ClearAchivement);
        ConsoleCommandsDatabase.RegisterCommand("SHOWVISIBLE", "EDITOR: Make all objects visible.", "SHOWVISIBLE", ShowEditorHidden);
        ConsoleCommandsDatabase.RegisterCommand("MULTIBUTTON", "Activate/Deactivate multi button. 0-false 1-true", "MULTIBUTTON", MultiButton);
        ConsoleCommandsDatabase.RegisterCommand("UITUTS", "Test For uiTutorials", "UITUTS", TestTutorials);
        ConsoleCommandsDatabase.RegisterCommand("SAVINGTEST", "Test For uiSavingSprite", "SAVINGTEST", TestSavingSprite);
        ConsoleCommandsDatabase.RegisterCommand("SAVINGDISABLE", "Test For uiSavingSprite", "SAVINGDISABLE", TestSavingSprite2);
        ConsoleCommandsDatabase.RegisterCommand("SAVEINGAME", "Test For Saving the game", "SAVEINGAME", SaveInGame);
        ConsoleCommandsDatabase.RegisterCommand("LOADINGAME", "Test For Saving the game", "LOADINGAME", LoadInGame);
        ConsoleCommandsDatabase.RegisterCommand("DEACTIVATEBUTTONS", "Test For DeactivateButtons", "DEACTIVATEBUTTONS", DeactivateButtons);
        ConsoleCommandsDatabase.RegisterCommand("DISABLECINEMATICS", "Test For DeactivateButtons", "DISABLECINEMATICS", DisableCinematics);
        ConsoleCommandsDatabase.RegisterCommand("ACTIVATEMULTITEXT", "Test For Multitext feedback", "ACTIVATEMULTITEXT", ActivateMultiText);
        ConsoleCommandsDatabase.RegisterCommand("DEACTIVATEMULTITEXT", "Test For Multitext feedback", "DEACTIVATEMULTITEXT", DeactivateMultiText);
        ConsoleCommandsDatabase.RegisterCommand("CHAPTERS", "Unlocks all chapters", "CHAPTERS", Chapters);
        ConsoleCommandsDatabase.RegisterCommand("FAKEJOINROOM", "For testing...", "FAKEJOINROOM", FakeJoinRoom);
        ConsoleCommandsDatabase.RegisterCommand("BUG", "Register a bug.", "BUG", Bug);
        ConsoleCommandsDatabase.RegisterCommand("BUGS", "Show bugs.", "BUGS", Bugs);
        ConsoleCommandsDatabase.RegisterCommand("GOD", "GodMode", "GOD[bool]", GODMode);
        ConsoleCommandsDatabase.RegisterCommand("TESTROOM", "Test a room", "TESTROOM", TestRoom);
        ConsoleCommandsDatabase.RegisterCommand("PNAME", "set Photon Playername", "PNAME [n]", pname);
        ConsoleCommandsDatabase.RegisterCommand("GOGINFO", "Get GOG player info", "GOGINFO", GOGINFO);
        ConsoleCommandsDatabase.RegisterCommand("GOGINIT", "Init GOG", "GOGINIT", GOGINIT);
        ConsoleCommandsDatabase.RegisterCommand("GOGOUT", "Exit GOG", "GOGOUT", GOGOUT);
        ConsoleCommandsDatabase.RegisterCommand("GOGIN", "Are you signedIn in GOG", "GOGIN", GOGIN);
        ConsoleCommandsDatabase.RegisterCommand("GOGSIGNIN", "Sign in to GOG", "GOGSIGNIN[n]", GOGSIGNIN);
    }

    /// <summary>
    /// Handler for CONTROLTHESHADOWS: calls Init, so the full command set can be reached even when
    /// Start skipped it; the arguments are ignored.
    /// </summary>
    static string UnlockCommands(params string[] args)
    {
        Init();
        return "Done.";
    }

    /// <summary>
    /// All registered commands.
    /// </summary>
    /// <param name="args">Arguments.</param>
    static string List(params string[] args)
    {
        // Builds the list by appending each registered key followed by a newline, in the order the
        // database's Keys collection returns them.
        string list = string.Empty;
        foreach (string key in ConsoleCommandsDatabase.database.Keys)
        {
            list += key + "\n";
        }
		return list;
    }

    /// <summary>
    /// Shows all editor objects in the scene.
    /// </summary>
    /// <param name="args">Arguments.</param>
    static string ShowEditorHidden(params string[] args)
    {
        // Looks at every GameObject that FindObjectsOfType returns and clears hideFlags only where
        // it is exactly HideInInspector; objects whose flags combine HideInInspector with other
        // flags do not match this equality test and stay as they are.
        GameObject[] sceneObjects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
        foreach (GameObject g in sceneObjects)
        {
            if (g.hideFlags == HideFlags.HideInInspector)
            {
                g.hideFlags = HideFlags.None;
            }
        }
		return "Made all editor objects visible.";
    }
    
    /// <summary>
    /// Quits the application.
    /// </summary>
    /// <param name="args">Arguments.</param>
    static string Quit(params string[] args)
    {
        // Application.Quit has no effect inside the editor, so there the command only returns its
        // message.
        Application.Quit();
		return "Quitting...";
    }
    
    /// <summary>
    /// Display help for the given command.
    /// </summary>
    /// <param name="args">Arguments.</param>
    static string Help(params string[] args)
    {   
        // With no argument, the handler calls itself with "HELP" so the help text for the help
        // command is shown.
        if (args.Length == 0)
        {
            return Help(new string[] { "HELP" });
        }
        
        // Upper-cases the name before the lookup, so "help tp" and "HELP TP" find the same
        // command.
        string commandName = args[0].ToUpper();
        ConsoleCommand command;
        if (ConsoleCommandsDatabase.TryGetCommand(commandName, out command))
        {
            // The text uses "\n\r" between lines, with a tab before Description and Usage.
            return string.Format("Help information about {0}\n\r\tDescription: {1}\n\r\tUsage: {2}", commandName, command.description, command.usage);
        }
        return string.Format("Cannot find help information about {0}. Are you sure it is a valid command?", commandName);
    }
    
    /// <summary>
	/// Teleport the player in front of the camera.
    /// </summary>
    /// <param name="args">Arguments.</param>
    static string Teleport(params string[] args)
    {
        // Returns early if GameManager cannot give a player, so the camera and argument code below
        // never runs without one.
        var player = GameManager.instance.GetPlayer();
        if (player == null)
        {
            return "Can't find player.";
        }

        Vector3 dest;
        // Exactly three arguments are read as x, y and z with Convert.ToSingle, using the current
        // culture's number format; any other count, including one or two, falls through to the
        // camera-based position.
        if (args.Length == 3)
        {
            dest = new Vector3(Convert.ToSingle(args[0]), Convert.ToSingle(args[1]), Convert.ToSingle(args[2]));
        }
        else
        {
            // Default destination is two units along the main camera's forward vector, for example
            // camera at (0,1,0) facing +Z gives (0,1,2).
            dest = Camera.main.transform.position + Camera.main.transform.forward * 2f;
        }

        player.transform.position = dest;
		return "Player moved to " + dest.ToString() + ".";
    }
    
    /// <summary>
    /// Sets the player's energy (health).
    /// </summary>
    /// <param name="args">Arguments.</param>
    static string Energy(params string[] args)
    {
        var player = GameManager.instance.GetPlayer();
        if (player == null)
        {
            return "Can't find player.";
        }

        if (args.Length < 1)
        {
            return "Invalid number of arguments.";
        }
        
        // The energy value is parsed as a float and delivered by SendMessage, so any component on
        // the player object with a SetEnergy method receives it.
        float energy = Convert.ToSingle(args[0]);
        player.SendMessage("SetEnergy", energy);
		return "Player energy set to " + energy + ".";
    }

    /// <summary>
    /// Sets an animator trigger.
    /// </summary>
    /// <param name="args">Arguments.</param>
    static string Animator(params string[] args)
    {
        var player = GameManager.instance.GetPlayer();
        if (player == null)
        {
            return "Can't find player.";
        }
        // At least two arguments are needed: a type and a parameter name.
        if (args.Length < 2)
        {
            return "Invalid number of arguments.";
        }

        Animator anim = player.GetComponent<Animator>();
        // With exactly two arguments the first one is not read and the second is fired as a
        // trigger, for example "ANIMATOR t Jump" sets the Jump trigger.
        if (args.Length == 2)
        {
            anim.SetTrigger(args[1]);
        }
        else
        {
            // With three or more arguments only "f" (float) and "b" (bool) are acted on, for
            // example "ANIMATOR f Speed 0.5" or "ANIMATOR b Crouch true"; any other type letter
            // changes nothing but still returns the success message.
            if (args[0] == "f")
            {
                anim.SetFloat(args[1], Convert.ToSingle(args[2]));
            }
            if (args[0] == "b")
            {
                anim.SetBool(args[1], Convert.ToBoolean(args[2]));
            }
        }
		return "Animator event sent.";
    }

    /// <summary>
    /// Writes the parsed integer straight into the global forceAragamiHiddenVisuals setting without
    /// a range check.
    /// </summary>
    static string RobeFeedback (params string[] args)
    {
        if (args.Length < 1)
        {
            return "Invalid number of arguments.";
        }

        GameData.instance.global.forceAragamiHiddenVisuals = Convert.ToInt32(args[0]);
        return("Static visuals options applied.");
    }

    /// <summary>
    /// Forces the player's hidden state through the global debug settings.
    /// </summary>
    static string Hidden(params string[] args)
    {
        if (args.Length < 1)
        {
            return "Invalid number of arguments.";
        }

        int hiddenState = Convert.ToInt32(args[0]);
        // Only -1, 0, 1 and 2 are accepted; anything else, such as 3, returns an error and leaves
        // the current forced state unchanged.
        if(hiddenState<-1 || hiddenState > 2)
        {
            return "Invalid value.";
        }

        GameData.instance.global.ARAGAMI_DEBUG.FORCE_HIDDEN_STATE = hiddenState;

        return ("Forced Hidden options applied.");
    }

    /// <summary>
    /// Turns photo mode on or off.
    /// </summary>
    /// <param name="args">Arguments.</param>
    static string Photo(params string[] args)
    {
        if (args.Length < 1)
        {
            return "Invalid number of arguments.";
        }
        // OnOff returns -1 for any word it does not recognise, so only the listed on/off spellings
        // get past this check.
        int onOff = OnOff(args[0]);
        if (onOff == -1)
        {
			return "Invalid argument.";
        }

        // Passes true only when OnOff returned 1; the message echoes the argument exactly as it
        // was typed.
        Camera.main.GetComponent<CameraSettings>().EnablePhotoMode(onOff == 1);
        return "Photo mode enabled = " + args[0] + ".";
    }

    /// <summary>
    /// Free mode command.
    /// </summary>
    /// <param name="args">Arguments.</param>
    static string Free(params string[] args)
    {
        if (args.Length < 1)
        {
            return "Invalid number of arguments.";
        }
        int onOff = OnOff(args[0]);
        if (onOff == -1)
        {
			return "Invalid argument.";
        }
        // Uses SendMessage, so the mode switch reaches whatever component on the main camera
        // implements EnableFreeMode.
        Camera.main.SendMessage("EnableFreeMode", onOff == 1);
        return "Free mode enabled = " + args[0] + ".";
    }
    
    /// <summary>
    /// Static Camera mode command.
    /// </summary>
    /// <param name="args">Arguments.</param>
    static string CamStatic(params string[] args)
    {
        if (args.Length < 1)
        {
            return "Invalid number of arguments.";
        }
        int onOff = OnOff(args[0]);
        if (onOff == -1)
        {
			return "Invalid argument.";
        }
        // Same pattern as the free camera: a validated on/off flag sent by SendMessage to the main
        // camera.
        Camera.main.SendMessage("EnableCamStaticMode", onOff == 1);
        return "Static Camera mode enabled = " + args[0] + ".";
    }
    
    /// <summary>
    /// Respawns the player.
    /// </summary>
    /// <param name="args">Arguments.</param>
    static string Respawn(params string[] args)
    {
        var player = GameManager.instance.GetPlayer();
        if (player == null)
        {
            return "Can't find player.";
        }

        // With no argument the player goes back to the last checkpoint.
        if (args.Length == 0)
        {
            LevelState.instance.RespawnPlayer();
            return "Player respawned at last checkpoint.";
        }
        else
        {
            // Only the exact text "-1" means the level start; "-01" or " -1" fall through to the
            // checkpoint branch and are converted as numbers there.
            if (args[0] == "-1")
            {
                LevelState.instance.RespawnToStart();
                return "Player respawned at start.";
            }
            else
            {
                // Any other argument is converted to an int and used as the checkpoint index, with
                // the flag set to true; text that is not a number throws before any respawn
                // happens.
                LevelState.instance.RespawnAtCheckpoint(Convert.ToInt32(args[0]), true);
                
                return "Player respawned at checkpoint " + args[0] + ".";
            }
        }
    }

    static string Sword(params string[] args)
    {
        var player = GameManager.instance.GetPlayer();
        if (player == null)
        {
            return "Can't find player.";
        }
        if (args.Length < 1)
        {
            return "Invalid arguments.";
        }

        // Any argument OnOff does not recognise counts as off, so "SWORD yes" hides the sword.
        player.GetComponent<PlayerController>().SetSwordVisible(OnOff(args[0]) == 1);
        return "Player sword set to " + args[0] + ".";
    }

    static string AragamiEffects(params string[] args)
    {
        var player = GameManager.instance.GetPlayer();
        if (player == null)
        {
            return "Can't find player.";
        }
        if (args.Length < 1)
        {
            return "Invalid arguments.";
        }

        // Sets showParticles directly on ShadowSystemsController; as with the sword, unrecognised
        // words mean false.
        player.GetComponent<ShadowSystemsController>().showParticles = OnOff(args[0]) == 1;
        return "Player particles set to " + args[0] + ".";
    }
    
    /// <summary>
    /// Restarts the current level.
    /// </summary>
    /// <param name="args">Arguments.</param>
    static string Restart(params string[] args)
    {
        // Restarts through the scene manager, unlike RESET below, which goes through LevelState.
        GARRINOSceneManager.instance.RestartCurrentLevel();
        return "Level restarted.";
    }

    static string Reset(params string[] args)
    {
        // Restarts from the last checkpoint with flags false and true and a 1.5 value passed on to
        // LevelState.
        LevelState.instance.RestartFromLastCheckpoint(false, true, 1.5f);
        return "Level reset complete.";
    }

    /// <summary>
    /// Enable/Disable FPS counter.
    /// </summary>
    /// <param name="args">Arguments.</param>
    static string Fps(params string[] args)
    {
        // Looks up the AdvancedFPSCounter component in the scene; without one the command only
        // reports that it was not found.
        CodeStage.AdvancedFPSCounter.AFPSCounter fpsCounter = FindObjectOfType<CodeStage.AdvancedFPSCounter.AFPSCounter>();
        if (fpsCounter == null)
        {
            return "FPS Counter not found.";
        }
        // With no argument the counter toggles between Normal and Disabled; any other starting
        // mode also switches to Normal.
        if (args.Length < 1)
        {
            if (fpsCounter.OperationMode == CodeStage.AdvancedFPSCounter.OperationMode.Normal)
            {
                fpsCounter.OperationMode = CodeStage.AdvancedFPSCounter.OperationMode.Disabled;
            }
            else
            {
                fpsCounter.OperationMode = CodeStage.AdvancedFPSCounter.OperationMode.Normal;
            }
        }
        else
        {
            // With an argument, only a recognised "on" word enables the counter; everything else
            // disables it.
            bool status = OnOff(args[0]) == 1;
            if (status)
                fpsCounter.OperationMode = CodeStage.AdvancedFPSCounter.OperationMode.Normal;
            else
                fpsCounter.OperationMode = CodeStage.AdvancedFPSCounter.OperationMode.Disabled;
        }

        // The reply reads the mode back after the change, so it always reports the counter's final
        // state.
        if (fpsCounter.OperationMode == CodeStage.AdvancedFPSCounter.OperationMode.Normal)
            return "FPS Counter enabled.";
        else
            return "FPS Counter disabled.";
    }

    /// <summary>
    /// Loads the specified scene.
    /// </summary>
    /// <param name="args">Arguments.</param>
    static string Scene(params string[] args)
    {
        if (args.Length < 1)
        {
            return "Invalid number of arguments.";
        }

        // The console is toggled before the load starts, so a console that was open closes as the
        // new scene loads.
        ToggleConsole();

        // The first argument is passed unchanged as the scene identifier with a 0.5 value and
        // fixed flags; the message only confirms that loading started.
        GARRINOSceneManager.instance.LoadScene(args[0], false, true, 0.5f, false, false);
        return "Loading scene " + args[0];

    }

    /// <summary>
    /// Public helper that toggles the ConsoleController found in the scene; it needs that
    /// controller to be present.
    /// </summary>
    public static void ToggleConsole()
    {
        FindObjectOfType<ConsoleController>().Toggle();
    }
    

    /// <summary>
    /// Pause toggle.
    /// </summary>
    /// <param name="args">Arguments.</param>
    static string Pause(params string[] args)
    {
        // Reads gamePaused and asks GameManager for the opposite state, so each call flips the
        // pause.
        GameManager.instance.PauseGame(!GameManager.instance.gamePaused);
        return "Game pause toggled.";
    }
    
    /// <summary>
    /// Loads local settings and saved data.
    /// </summary>
    /// <param name="args">Arguments.</param>
    static string Load(params string[] args)
    {
        // Loads local settings first and saved game data second.
        GameData.instance.LoadLocalSettings();
        GameData.instance.LoadSavedData();
        return "Data loaded.";
    }
    
    /// <summary>
    /// Saves game data.
    /// </summary>
    /// <param name="args">Arguments.</param>
    static string Save(params string[] args)
    {
        // Writes the current game data through GameData; the arguments are ignored.
        GameData.instance.SaveGameData();
        return "Game data saved.";
    }

    static string SaveDisplay(params string[] args)
    {
        // Stores the camera's current display config first, then writes the local settings with
        // true, so the freshly stored config is part of what gets saved.
        Camera.main.GetComponent<CameraSettings>().SaveCurrentConfig();
        GameData.instance.SaveLocalSettings(true);
        return "Display option saved.";
    }

    static string Dof(params string[] args)
    {
        if(args.Length<1)
        {
            return "Invalid number of arguments.";
        }

        // Any argument other than a recognised "on" word turns depth of field off; with no
        // argument the count check above returns first.
        Camera.main.GetComponent<CameraSettings>().SetDepthOfField(OnOff(args[0]) == 1);

        return "Settings applied";
    }

    static string DofRange(params string[] args)
    {
        if (args.Length <1)
        {
            return "Invalid number of arguments.";
        }

        // int.Parse throws on text that is not a whole number, before any range is applied.
        var switch_range = int.Parse(args[0]);

        // 0 selects the close range and 1 the medium size; any other number, including 2,
        // negatives or 7, falls to the long range.
        switch (switch_range)
        {
            case 0:
                Camera.main.GetComponent<CameraSettings>().SetDOFCloseRange();
                break;
            case 1:
                Camera.main.GetComponent<CameraSettings>().SetDOFMediumSize();
                break;
            default:
                Camera.main.GetComponent<CameraSettings>().SetDOFLongRange();
                break;
        }
        return "DoF range set.";
    }

    static string FocusDof(params string[] args)
    {
        if (args.Length <1)
        {
            return "Invalid number of arguments.";
        }

        // GameObject.Find searches by name (or hierarchy path) and returns only active objects, so
        // an inactive transform gives the not-found message.
        var go = GameObject.Find(args[0]);
        if(go==null)
        {
            return "GameObject " + args[0] + " not found.";
        }

        // The focus target is delivered to the main camera by SendMessage as a Transform.
        Camera.main.SendMessage("SetDOFFocus", go.transform);

        return "DoF focus set on " + args[0] + ".";
    }

    static string Version(params string[] args)
    {
        // With no argument the build version string is returned and nothing else changes.
        if (args.Length < 1)
        {
            return Application.version;
        }
        // With an argument, the Text on the UI_Version object is shown or hidden if that object
        // exists; the version string is returned either way.
        UI_Version v = FindObjectOfType<UI_Version>();
        if (v != null)
        {
            v.GetComponent<Text>().enabled = OnOff(args[0]) == 1;
        }
        
        return Application.version;
    }
    
    static string Blood(params string[] args)
    {
        if (args.Length < 1)
        {
            // With no argument the blood setting in the local settings flips; the value is not
            // written to file here.
            GameManager.instance.data.local.game_blood = !GameManager.instance.data.local.game_blood;
        }
        else
        {
            // With an argument, a recognised "on" word enables blood and anything else disables
            // it.
            GameManager.instance.data.local.game_blood = OnOff(args[0]) == 1;
        }
        return "Blood Toggled.";
    }
    
    static string Reflex(params string[] args)
    {
        if (args.Length < 1)
        {
            // Same toggle-or-set pattern as BLOOD, applied to the local reflex setting.
            GameManager.instance.data.local.game_reflex = !GameManager.instance.data.local.game_reflex;

        }
        else
        {
            GameManager.instance.data.local.game_reflex = OnOff(args[0]) == 1;
        }
        return "Reflex Toggled.";
    }

    static string Ui(params string[] args)
    {
        if (args.Length < 1)
        {
            // The toggle reads the current state from GameData's global enableUI flag and passes
            // its opposite to GameManager.EnableUI.
            GameManager.instance.EnableUI(!GameData.instance.global.enableUI);
        }
        else
        {
            GameManager.instance.EnableUI(OnOff(args[0]) == 1);
        }
        return "UI Toggled.";
    }
    
    static string Vignetting(params string[] args)
    {
        if (args.Length < 1)
        {
            // Same pattern as UI, reading the global enableVignettingEffects flag.
            GameManager.instance.EnableVignettingEffects(!GameData.instance.global.enableVignettingEffects);
        }
        else
        {
            GameManager.instance.EnableVignettingEffects(OnOff(args[0]) == 1);
        }
        return "Vignetting effect toggled.";
    }

    static string Fx(params string[] args)
    {
        if (args.Length < 2)
        {
            return "Invalid number of arguments.";
        }
        CameraSettings settings = Camera.main.GetComponent<CameraSettings>();
        string type = args[0];
        string ready = args[1];
        // The second argument goes through OnOff, so an unrecognised word disables the chosen
        // effect rather than being rejected.
        bool onOff = OnOff(ready) == 1;
        // The type names are compared case-sensitively and must be lower case, for example "FX
        // bloom on"; "FX Bloom on" returns the not-found message.
        if (type == "dof")
        {
            settings.SetDepthOfField(onOff);
        }
        else if (type == "ssao")
        {
            settings.SetAmbientOcclusion(onOff);
        }
        else if (type == "fxaa")
        {
            settings.SetAntialiasing(onOff);
        }
        else if (type == "bloom")
        {
            settings.SetBloom(onOff);
        }
        else if (type == "shafts")
        {
            settings.SetMoonShafts(onOff);
        }
        else
        {
            return "FX type not found.";
        }
        return "FX changes applied";
    }

    static string TimeScale(params string[] args)
    {
        if (args.Length < 1)
        {
            return "Invalid number of arguments.";
        }
        // The time scale is applied through GameManager, not written to Time.timeScale here.
        GameManager.instance.SetTimeScale(Convert.ToSingle(args[0]));
        // The reply reads Time.timeScale back after the call instead of echoing the argument.
        return "Time.timeScale set to " + Time.timeScale;
    }

    static string PhotoModeTimeScale(params string[] args)
    {
        if (args.Length < 1)
        {
            return "Invalid number of arguments.";
        }
        CameraSettings settings = Camera.main.GetComponent<CameraSettings>();
        // Sets only the photo mode time scale field; the live Time.timeScale is left unchanged.
        settings.photoModeTimeScale = Convert.ToSingle(args[0]);
        return "Photo Mode Time.timeScale set to " + settings.photoModeTimeScale;
    }

    static string Focus(params string[] args)
    {
        // Flips the global focus effect flag on every call; any arguments are ignored.
        GameManager.instance.data.global.enableFocusEffect = !GameManager.instance.data.global.enableFocusEffect;
        return "Done.";
    }

    static string Resolution(params string[] args)
    {
        if(args.Length < 3)
        {
            return "Invalid number of arguments.";
        }
        // Width and height must be whole numbers; the third argument is read by OnOff, so only a
        // recognised "on" word gives full screen.
        int width = Convert.ToInt32(args[0]);
        int height = Convert.ToInt32(args[1]);
        int full = OnOff(args[2]);

        Screen.SetResolution(width, height, full == 1);

        return "Resolution set to " + width + ":" + height + " with full screen " + args[2];
    }

    static string Die(params string[] args)
    {
        // Kills the player through PlayerController.PlayerDie with a null first argument and true
        // as the second.
        GameManager.instance.GetPlayer().GetComponent<PlayerController>().PlayerDie(null,true);

        return "Command executed.";
    }

    static string Moon(params string[] args)
    {
        if (args.Length < 3)
        {
            return "Invalid number of arguments.";
        }

        // Each angle is parsed with Convert.ToInt32 and then widened to float, so "MOON 0 90 0"
        // gives the Euler rotation (0, 90, 0).
        float x = Convert.ToInt32(args[0]);
        float y = Convert.ToInt32(args[1]);
        float z = Convert.ToInt32(args[2]);

        var go = GameManager.instance.GetMoon();
        // The rotation is set on whatever object GameManager.GetMoon returns, replacing its
        // previous rotation outright.
        go.transform.rotation = Quaternion.Euler(new Vector3(x, y, z));

        return "Command executed.";
    }

    static string Gamma(params string[] args)
    {
        if (args.Length < 1)
        {
            return "Invalid number of arguments.";
        }

        // Gamma is parsed as an integer and widened to float before it reaches
        // CameraSettings.SetGamma.
        float gamma = Convert.ToInt32(args[0]);

        var camSettings = Camera.main.GetComponent<CameraSettings>();

        camSettings.SetGamma(gamma);

        return "Command executed.";
    }

    static string Fov(params string[] args)
    {
        if (args.Length < 1)
        {
            return "Invalid number of arguments.";
        }

        // The field of view is parsed as an integer and applied to the gameplay camera settings
        // found through GameManager rather than Camera.main.
        float fov = Convert.ToInt32(args[0]);

        var camSettings = GameManager.instance.GetMainCamera().GetComponent<CameraSettings>();

        camSettings.SetFovGameplay(fov);

        return "Command executed.";
    }

    static string FovFree(params string[] args)
    {
        if (args.Length < 1)
        {
            return "Invalid number of arguments.";
        }

        // Same as FOV but sets the cinematic field of view.
        float fov = Convert.ToInt32(args[0]);

        var camSettings = GameManager.instance.GetMainCamera().GetComponent<CameraSettings>();

        camSettings.SetFovCinematic(fov);

        return "Command executed.";
    }

    static string VSync(params string[] args)
    {
        if (args.Length < 1)
        {
            return "Invalid number of arguments.";
        }
        // The assignment inside the concatenation sets QualitySettings.vSyncCount and puts the
        // assigned number into the reply.
        return "New vsync factor = " + (QualitySettings.vSyncCount = Int32.Parse(args[0]));
    }

    static string TargetFPS(params string[] args)
    {
        if (args.Length < 1)
        {
            return "Invalid number of arguments.";
        }
        // Sets Application.targetFrameRate the same way; the usage text lists -1, 30, 60 and 120,
        // but any integer is passed through.
        return "New FPS = " + (Application.targetFrameRate = Int32.Parse(args[0]));
    }

    static string UnlockAll(params string[] args)
    {
        // With no argument the bells flag is set and the whole skill tree unlocked.
        if(args.Length<1)
        {
            GameData.instance.save.bellsObtained = true;
            GameData.instance.gameSkillTree.UnlockEverything();
        }
        else
        {
            
            // With an argument only a recognised "on" word unlocks; any other word, including a
            // typo, runs the reset branch.
            int onOff = OnOff(args[0]);
            if(onOff == 1)
            {
                GameData.instance.save.bellsObtained = true;
                GameData.instance.gameSkillTree.UnlockEverything();            
            }
            else
            {
                // The reset branch clears the skill tree data first and then clears the bells
                // flag.
                GameData.instance.gameSkillTree.ResetData();
                GameData.instance.save.bellsObtained = false;

            }
        }
        return "Command executed.";
    }
    static string UnlockAllST(params string[] args)
    {
        if (args.Length < 1)
        {
            return "Invalid number of arguments.";
        }

        // An argument is required; anything other than a recognised "on" word calls UnlockAllST
        // with false.
        int onOff = OnOff(args[0]);
        if (onOff == 1)
        {
            GameData.instance.gameSkillTree.UnlockAllST(true);
        }
        else
        {
            GameData.instance.gameSkillTree.UnlockAllST(false);

        }
        
        return "Command executed.";
    }

    static string Beat(params string[] args)
    {
        // Sets the audio game state 2 first, then loads the ScoreScreen scene, so the level counts
        // as finished without playing it out.
        AudioManager.instance.AudioGameStates(2);

        GARRINOSceneManager.instance.LoadScene("ScoreScreen", false, false, 0.5f, false, false);

        return "Level completed.";

    }

    static string InvertX(params string[] args)
    {
        var once = GameData.instance;

        // Flips the local camera X invert setting on each call; the settings file is not written
        // here.
        once.local.controls_invertCamX = ! once.local.controls_invertCamX;

        return "Done.";
    }

    static string InvertY(params string[] args)
    {
        var once = GameData.instance;

        once.local.controls_invertCamY = !once.local.controls_invertCamY;

        return "Done.";
    }

    static string ShaderMode(params string[] args)
    {
        var aragami = GameManager.instance.GetPlayer();

        if(aragami==null)
        {
            return "Could not find player.";
        }

        if (args.Length < 1)
        {
            return "Need more arguments.";
        }

        // The number is cast straight to Constants.SHADER_MODE; C# enum casts do no range check,
        // so any integer reaches SelectShaderMode.
        aragami.GetComponent<PlayerController>().SelectShaderMode((Constants.SHADER_MODE)(int.Parse(args[0])));
        return "Done.";

    }

    static string Skin(params string[] args)
    {
        var aragami = GameManager.instance.GetPlayer();

        if (aragami == null)
        {
            return "Could not find player.";
        }

        if (args.Length < 1)
        {
            return "Need more arguments.";
        }

        // The skin index is parsed with int.Parse and passed on to PlayerController.SetSkin.
        aragami.GetComponent<PlayerController>().SetSkin(int.Parse(args[0]));

        return "Done.";

    }

    static string Disconnect(params string[] args)
    {
        // Checks the Photon connection before looking up the network manager.
        if (!PhotonNetwork.connected)
        {
            return "You are not connected to PhotonNetwork";
        }

        var nm = GameManager.instance.GetNetworkManager();
        if (nm == null)
        {
            return "No NetworkManager found";
        }

        // Asks the NetworkManager component to disconnect after 5, so the command returns before
        // the disconnect happens.
        nm.GetComponent<NetworkManager>().DisconnectInSeconds(5);

        return "Done.";
    }

    private static string AllDie(params string[] args)
    {
        if (!PhotonNetwork.connected)
        {
            return "This is a multiplayer command and you are not connected to photon";
        }

        // Goes through every entry in GameManager's players collection, including remote players.
        var players = GameManager.instance.players;

        foreach(GameObject p in players)
        {
            // Null entries, such as players whose objects have been destroyed, are skipped.
            if (p == null)
            {
                continue;
            }

            var playerController = p.GetComponent<PlayerController>();
            // Players that are already dead are not killed again.
            if (!playerController.isDead())
            {
                playerController.PlayerDie(null, true);
            }
        }

        return "Done.";
    }

    static string DisableWars(params string[] args)
    {
        // These six handlers ignore their arguments and pass a fixed true or false to GameManager
        // for warriors, archers or all enemies.
        GameManager.instance.EnableAllWarriors(false);

        return "Done.";
    }

    static string EnableWars(params string[] args)
    {
        GameManager.instance.EnableAllWarriors(true);

        return "Done.";
    }

    static string DisableArchs(params string[] args)
    {
        GameManager.instance.EnableAllArchers(false);

        return "Done.";
    }

    static string EnableArchs(params string[] args)
    {
        GameManager.instance.EnableAllArchers(true);

        return "Done.";
    }

    static string DisableEnemies(params string[] args)
    {
        GameManager.instance.EnableAllEnemies(false);

        return "Done.";
    }

    static string EnableEnemies(params string[] args)
    {
        GameManager.instance.EnableAllEnemies(true);

        return "Done.";
    }

    static string Logo(params string[] args)
    {
        var go = GameObject.Find("Logo");
        if (go == null)
        {
            return "Could not find logo gameobject.";
        }
        if (args.Length < 1)
        {
            return "Need more arguments.";
        }

        // The OnOff result is used directly as the CanvasGroup alpha: 1 for an "on" word, 0 for an
        // "off" word, and -1 for anything else.
        go.GetComponent<CanvasGroup>().alpha =OnOff(args[0]);

        return "Done.";
    }

    static string FadeFromBlack(params string[] args)
    {
        // Sets the camera fade to 1 before the fade starts, so the transition always begins from
        // full black.
        GameManager.instance.SetCameraFade( 1f );
        // Fades out over 1.5 using DOTween's InCubic ease, with 0 and true as the other arguments.
        GameManager.instance.CameraFadeToWhite(1.5f, 0f, true, Ease.InCubic);

        return "Done.";
    }

    static string FadeToBlack(params string[] args)
    {
        
        // Fades to black over 1.5 with the same values as FADEFROMBLACK, starting from the current
        // fade.
        GameManager.instance.CameraFadeToBlack(1.5f, 0f, true, Ease.InCubic);

        return "Done.";
    }

    static string Bells(params string[] args)
    {
        // Always enables the bells; the on/off argument in the usage text is not read.
        GameManager.instance.GetPlayer().GetComponent<PlayerController>().EnableBells(true);

        return "Done.";
    }

    static string EndCinematic(params string[] args)
    {
        // Checks GameManager's cinematic flag first, so nothing is ended unless the game says a
        // cinematic is running.
        if (!GameManager.instance.gameCinematic)
        {
            return "You are not in a cinematic.";
        }

        // Prefers the CinematicEventManager on the main camera and ends its current cinematic as a
        // whole.
        var checkMainCamera = GameManager.instance.GetMainCamera().GetComponent<CinematicEventManager>();
        if (checkMainCamera != null)
        {
            checkMainCamera.currentCinematic.EndCinematic();
            return "Done.";
        }
        // Otherwise searches every cinematic's segments and ends only the first one found playing;
        // the rest of that cinematic is not ended.
        foreach (var c in GameManager.instance.cinematics)
        {
            foreach (var segment in c.segments)
            {
                if (segment.isPlaying)
                {
                    segment.EndSegment();
                    return "Done.";
                }
            }
        }

        return "None cinematic in the level being played";
        
    }

    static string EndSegment(params string[] args)
    {
        // Reads the main camera's CinematicEventManager directly, so the main camera must carry
        // that component.
        var currentCinematic = GameManager.instance.GetMainCamera().GetComponent<CinematicEventManager>().currentCinematic;
        if (currentCinematic != null)
        {
            // Ends only the current segment of the active cinematic, letting the cinematic go on
            // to its next segment.
            currentCinematic.currentSegment.EndSegment();
            return "Done.";
        }
        // Otherwise ends the current segment of the first cinematic that reports isPlaying.
        foreach (var c in GameManager.instance.cinematics)
        {
            if (c.isPlaying)
            {
                c.currentSegment.EndSegment();
                return "Done.";
            }
        }
        return "None cinematic/segment in the level being played";
    }

    static string SendSkipSegment(params string[] args)
    {
        // The RPC goes through the PhotonView on the network manager object.
        var pv = GameManager.instance.GetNetworkManager().GetComponent<PhotonView>();

        var info = GameManager.instance.GetMainCamera().GetComponent<CinematicEventManager>().currentCinematic;
        if (info != null)
        {
            // PhotonTargets.All also runs the RPC on the sender, so every client, this one
            // included, skips the same segment, named by the cinematic's object name and segment
            // position.
            pv.RPC("SkipCurrentSegmentRemote", PhotonTargets.All, info.gameObject.name, info.currentSegmentPos);
            return "Done.";
        }
        foreach (var c in GameManager.instance.cinematics)
        {
            if (c.isPlaying)
            {
                // Fallback for cinematics not tracked by the camera: the first playing cinematic
                // in GameManager's list is sent the same way.
                pv.RPC("SkipCurrentSegmentRemote", PhotonTargets.All, c.gameObject.name, c.currentSegmentPos);
                return "Done.";

            }
        }

        return "None cinematic/segment in the level being played";
    }

    static string ChangeStartMultiButton(params string[] args)
    {
        var mm = GameManager.instance.GetMainMenu();

        if(mm == null)
        {
            return "No UIMainMenu found.";
        }

        // With no argument the multiplayer start button is set to the MultiTest level.
        if (args.Length < 1)
        {
            mm.matchMaker.SetMultiLevel("MultiTest");
            return "cheatcode";
        }

        // Extra arguments are joined back into the first one with spaces, so "MULTILVL Forest
        // Temple" sets the level name "Forest Temple"; this rewrites args[0] in place.
        if(args.Length > 1)
        {
            for(int i = 1; i < args.Length; ++i)
            {
                args[0]+= " "+ args[i];
            }
        }

        mm.matchMaker.SetMultiLevel(args[0]);

        return "multiLevel set to: "+args[0];
    }

    private static string spawnAragamiMulti(params string[] args)
    {
        var nm = GameManager.instance.GetNetworkManager();
        if (nm == null)
        {
            return "No NetworkManager found.";
        }

        // Asks the NetworkManager component to spawn the local player.
        nm.GetComponent<NetworkManager>().spawnPlayer();

        return "Done.";
    }

    static string DeleteLocalSettings(params string[] args)
    {
        // Deletes the local settings through GameData.
        GameManager.instance.data.DeleteLocalSettings();
        return "Done.";
    }
    static string DeleteSaveData(params string[] args)
    {
        // Deletes the save data through GameData, despite the text registered with this command.
        GameManager.instance.data.DeleteSaveData();
        return "Done.";
    }

    static string UnlockSkill(params string[] args)
    {
        // Exactly one argument is required; "UNLOCKSKILL 3 4" is rejected.
        if(args.Length != 1)
        {
            return "Invalid number of arguments.";

        }

        // The number is cast to SkillData.SkillID and unlocked with flags false and true; the
        // boolean result decides the reply.
        bool res = GameManager.instance.data.gameSkillTree.UnlockSkill((SkillData.SkillID)int.Parse(args[0]),false,true);

        if(res)
            return "Done.";
        else
            return "Skill name invalid.";
    }

    static string OtherPlayersToMe(params string[] args)
    {
        // Refuses to run outside a multiplayer game.
        if (!GameManager.instance.GetIsMultiplayer())
        {
            return "This is not a multiplayer game.";
        }

        var nm = GameManager.instance.GetNetworkManager();

        // PhotonTargets.Others sends the local player's current position to every other client so
        // they move there; the caller stays where it is.
        nm.GetComponent<PhotonView>().RPC("PlayersToMeRemote", PhotonTargets.Others, GameManager.instance.GetPlayer().transform.position);

        return "Done.";
    }

    static string SetScrolls(params string[] args)
    {
        // Reads args[0] with no count check and overwrites scrollsAvailable; the reply echoes the
        // typed text.
        GameManager.instance.data.gameSkillTree.scrollsAvailable = int.Parse(args[0]);

        return "Scrolls Available = "+args[0];
    }

    static string AllScrolls(params string[] args)
    {
        GameManager.instance.data.gameSkillTree.UnlockAllScrolls();

        return "Done.";
    }

    static string StartMulti(params string[] args)
    {
        var mm = GameManager.instance.GetMainMenu();
        // Starts the match through the main menu's matchmaker, so it needs the main menu to be
        // loaded.
        mm.matchMaker.StartGameMaster();

        return "Done.";
    }

    static string NetStats(params string[] args)
    {
        // Flips the enabled state of the PhotonStatsGui on the network manager object.
        var photonStats = GameManager.instance.GetNetworkManager().GetComponent<PhotonStatsGui>();
        if (photonStats.enabled)
        {
            photonStats.enabled = false;
            return "Disabling Netstats.";
        }
        else
        {
            photonStats.enabled = true;
            return "Enabling Netstats.";
        }
    }

    static string SelectLanguage(params string[] args)
    {
        // The typed name is mapped to one of the languages supported by I2 Localization; a null or
        // empty result means it is not supported.
        string newLanguage = I2.Loc.LocalizationManager.GetSupportedLanguage(args[0]);

        if(string.IsNullOrEmpty(newLanguage))
            return "Language not supported.";

        // The language is applied first, then stored in the local settings and written to file so
        // it persists.
        I2.Loc.LocalizationManager.CurrentLanguage = newLanguage;

        var gameData = GameManager.instance.data;
        gameData.local.game_language = newLanguage;
        gameData.local.WriteSettingsToFile();

        return "Done.";

    }

    static string Trailer(params string[] args)
    {
        // Runs other handlers with no arguments: skills unlocked, then vignetting, UI, reflex and
        // focus toggled, bells enabled and the sword shown. Because most of these toggle, running
        // TRAILER twice restores vignetting, UI, reflex and focus.
        UnlockAll();
        Vignetting();
        Ui();
        Reflex();
        Bells();
        Focus();
        Sword("1");

        return "Done.";
    }

    private static string Achivement(params string[] args)
    {
        // Exactly one argument, the numeric achievement id.
        if (args.Length != 1)
        {
            return "Invalid number of arguments.";
        }

        int achievementId = 0;
        // A bad number returns "Error." instead of letting the parse exception reach the console.
        try
        {
            achievementId = int.Parse(args[0]);
        }
        catch
        {
            return "Error.";
        }
        
        // The id is cast to GameManager.ACHIEVEMENTS without a range check and triggered through
        // GameManager.
        GameManager.instance.TriggerAchievement((GameManager.ACHIEVEMENTS)achievementId);

        return "Done.";
    }

    private static string ClearAchivement(params string[] args)
    {
        if (args.Length != 1)
        {
            return "Invalid number of arguments.";
        }

        int achievementId = 0;
        try
        {
            achievementId = int.Parse(args[0]);
        }
        catch
        {
            return "Error.";
        }

        // Enum.GetName turns the id into the enum member's name, for example 0 into the first
        // member's name, and returns null for an id with no member.
        string stateName = Enum.GetName(typeof(GameManager.ACHIEVEMENTS), (GameManager.ACHIEVEMENTS)achievementId);
        // The name is passed to SteamManagerRenravia, which clears the achievement with that name.
        SteamManagerRenravia.Instance.ClearAchievement(stateName);

        return "Done.";
    }

    private static string MultiButton(params string[] args)
    {
        // Only the exact text "0" makes the button non-interactable; any other value makes it
        // interactable.
        if (string.Equals(args[0], "0"))
        {
            GameManager.instance.GetMainMenu().SetMultiButtonInteractable(false);
        }
        else
        {
            GameManager.instance.GetMainMenu().SetMultiButtonInteractable(true);
        }

        return "Done.";
    }

    static string TestTutorials(params string[] args)
    {
        // Launches tutorial 1 with a null second argument.
        GameManager.instance.LaunchTutorial(1, null);

        return "Done.";
    }

    static string TestSavingSprite(params string[] args)
    {
        // Shows the saving indicator; SAVINGDISABLE hides it again.
        GameManager.instance.EnableSavingSprite();

        return "Done.";
    }

    static string TestSavingSprite2(params string[] args)
    {
        GameManager.instance.DisableSavingSprite();
        
        return "Done.";
    }

    static string SaveInGame(params string[] args)
    {
        // Serializes the current level state through LevelState.
        LevelState.instance.Serialize();
        
        return "Done.";
    }

    static string LoadInGame(params string[] args)
    {
        int? cp;
        // The checkpoint value that Deserialize returns through its out parameter is not used
        // here.
        LevelState.instance.Deserialize(out cp);
        return "Done.";
    }

    static string DeactivateButtons(params string[] args)
    {
        // Calls the same button method as the multi text commands, with false and true.
        GameManager.instance.GetMainMenu().EnableButtonsOnInviteAccepted(false, true);

        return "Done.";
    }

    static string DisableCinematics(params string[] args)
    {
        var cinematics = GameManager.instance.cinematics;

        // Every cinematic in GameManager's array is deactivated; nothing in this class turns them
        // back on.
        for(int i = 0; i < cinematics.Length; ++i)
        {
            cinematics[i].gameObject.SetActive(false);
        }

        return "Done.";
    }

    static string ActivateMultiText(params string[] args)
    {
        // Reads args[0] with no count check.
        if (string.IsNullOrEmpty(args[0]))
        {
            return "Error, insert 0 or 1.";
        }
        // "0" shows the joining-room text and disables the main menu buttons; "1" shows the
        // creating-room text; any other value changes nothing.
        if (string.Equals(args[0], "0"))
        {
            GameManager.instance.GetMultiText().Activate("UI/Joining_Room");
            GameManager.instance.GetMainMenu().EnableButtonsOnInviteAccepted(false, false);
        }
        if (string.Equals(args[0], "1"))
        {
            GameManager.instance.GetMultiText().Activate("UI/Creating_Room");
        }

        return "Done.";
    }

    static string DeactivateMultiText(params string[] args)
    {
        // Hides the text and re-enables the menu buttons, undoing what ActivateMultiText "0"
        // disabled.
        GameManager.instance.GetMultiText().Deactivate();
        GameManager.instance.GetMainMenu().EnableButtonsOnInviteAccepted(true, true);

        return "Done.";
    }

    static string Chapters(params string[] args)
    {
        var gameManager = GameManager.instance;

        // Walks the scene database and works on the saved level stats list.
        var scenes = gameManager.sceneManager.sceneDatabase.scenes;
        var completed = gameManager.data.save.gameStats.levelStats;

        for(int i = 0; i < scenes.Count; ++i)
        {
            // Only scenes flagged as game scenes are marked.
            if (scenes[i].isGameScene)
            {
                var stat = scenes[i].levelStats;
                for (int j = 0; j < completed.Count; ++j)
                {
                    if (string.Equals(completed[j].levelName, stat.levelName))
                    {
                        continue;
                    }
                }
                // The scene's own stats object is marked completed and added to the saved list
                // unless that same object is already in it.
                stat.completed = true;
                if(!completed.Contains(stat))
                    completed.Add(stat);
            }
        }

        return "Done.";

    }

    static string FakeJoinRoom(params string[] args)
    {
        if (string.IsNullOrEmpty(args[0]))
        {
            Debug.LogError("Error, insert room name.");
        }

        // The first argument is passed as the room name to GameManager.FakeJoinSession.
        GameManager.instance.FakeJoinSession(args[0]);
        return "Done.";
    }

    static string Bugs(params string[] args)
    {
        // No argument or "1" loads the bugs; any other argument clears them.
        if (args.Length == 0 || string.Equals(args[0],"1"))
        {
            GameManager.instance.LoadBugs();
        }
        else
        {
            GameManager.instance.ClearBugs();
        }

        return "Done";
    }

    static string GODMode(params string[] args)
    {
        // No argument or "1" turns console god mode on; any other argument turns it off.
        if (args.Length == 0 || string.Equals(args[0], "1"))
        {
            GameManager.instance.GetPlayer().GetComponent<PlayerController>().SetConsoleGodMode(true);
        }
        else
        {
            GameManager.instance.GetPlayer().GetComponent<PlayerController>().SetConsoleGodMode(false);
        }
        return "Done";
    }

    static string TestRoom(params string[] args)
    {
        // Creates a room with a single space as its name, leaves, and creates it again, in that
        // order.
        PhotonNetwork.CreateRoom(" ");
        PhotonNetwork.LeaveRoom();
        PhotonNetwork.CreateRoom(" ");
        return "Done";
    }

    static string pname(params string[] args)
    {
        if(args.Length == 0)
        {
            return "Invalid argument num";
        }

        // Sets the local Photon player's name to the first argument only; later words are dropped.
        PhotonNetwork.player.name = args[0];

        return "Done.";
    }

    #region GOG
    private static string GOGINFO(params string[] args)
    {
        // Issues three Galaxy requests: user data, friend list, and user stats with achievements.
        GalaxyInstance.User().RequestUserData();
        GalaxyInstance.Friends().RequestFriendList();
        GalaxyInstance.Stats().RequestUserStatsAndAchievements();
        return "Done.";
    }
    static string GOGINIT(params string[] args)
    {
        // Initialises the Galaxy SDK with the client id and secret passed here.
        Galaxy.Api.GalaxyInstance.Init("YOUR_GOG_CLIENT_ID", "YOUR_GOG_CLIENT_SECRET");
        return "Done.";
    }
    static string GOGIN(params string[] args)
    {
        // Logs the signed-in and logged-on states with Debug.LogError, so they appear as error
        // entries in the log.
        Debug.LogError(GalaxyInstance.User().SignedIn());
        Debug.LogError(GalaxyInstance.User().IsLoggedOn());
        return "Done.";
    }
    static string GOGSIGNIN(params string[] args)
    {
        // Starts a Galaxy sign-in; the command returns right after the call.
        GalaxyInstance.User().SignIn();
        return "Done.";
    }
    private static string GOGOUT(params string[] args)
    {
        // Shuts the Galaxy SDK down; GOGINIT initialises it again.
        GalaxyInstance.Shutdown();
        return "Done.";
    }

    #endregion

    #region BUG
    static string Bug(params string[] args)
    {
        // With no arguments an error is logged and the bug is still recorded with an empty
        // description.
        if (args.Length == 0)
        {
            Debug.LogError("Error, need a bug description.");
        }
        // All arguments are joined with spaces, so "BUG door stuck open" records the description
        // "door stuck open".
        string d = string.Join(" ", args);

        I2.Loc.SimpleJSON.JSONClass node = new I2.Loc.SimpleJSON.JSONClass();
        node["description"] = d;
        node["version"] = Application.version;
        node["unity"] = Application.unityVersion;
        // The date is formatted with the short date pattern of the current culture.
        node["date"] = DateTime.Today.Date.ToShortDateString();


        // The main camera's world position is stored as x, y and z so the bug can be found again
        // in the scene.
        node["x"].AsFloat = Camera.main.transform.position.x;
        node["y"].AsFloat = Camera.main.transform.position.y;
        node["z"].AsFloat = Camera.main.transform.position.z;


        var path = Application.dataPath + "/Bugs/";
        // File name is the active scene name, an underscore, a random name from
        // Path.GetRandomFileName and ".bug", for example "Level1_w143kxnu.idy.bug".
        var file_name = SceneManager.GetActiveScene().name + "_" + System.IO.Path.GetRandomFileName() + ".bug";
        var completePath = path + file_name;
        try
        {
            // The Bugs folder under Application.dataPath is created if it does not exist.
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }

            // The JSON is written with an empty indent string; any IO exception is caught and
            // logged.
            System.IO.File.WriteAllText(completePath, node.ToString(string.Empty));
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

        // The upload is requested after the write, even when the write failed and was only logged.
        GameManager.instance.UploadBug(completePath, file_name);

        return "Bug registered.";
    }

    #endregion

    /// <summary>
    /// Maps a typed on/off word to 1 or 0 and anything else to -1. Matching is exact and
    /// case-sensitive, so "ON" or "True" return -1; most callers only compare with 1, so for them
    /// an unrecognised word counts as off.
    /// </summary>
    static int OnOff(string arg)
    {
        if (arg == "0" || arg == "false" || arg == "off" || arg == "disabled")
            return 0;
        else if (arg == "1" || arg == "true" || arg == "on" || arg == "enabled")
            return 1;

        return -1;
    }


}
