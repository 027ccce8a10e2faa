/*
 * Keeps one long-lived manager across scene loads that owns player input, scene start-up, pause
 * and menu state, time scale, screen fades, player slots, multiplayer bookkeeping and many UI
 * lookups. Awake boots the sibling singletons once. Start builds the InControl bindings and
 * registers for scene loads, and each later load runs InitScene, which resets flags, refreshes
 * scene references and spawns the player. Each frame Update reads the input set to toggle pause
 * and the skill screen, pick cursor and UI navigation modes, and advance the global wind vector.
 * Most scene objects are found lazily by name, tag or type and cached in private fields until a
 * null check misses. Pause, skill screen and popups share the gamePaused and gameSkillScreen flags
 * and the saved time scale, so opening and closing them through these methods keeps that shared
 * state consistent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System.Runtime.InteropServices;
using DG.Tweening.Core;
using UnityEngine.UI;
using System.IO;
using SimpleJSON;
using UnityEngine.EventSystems;
using InControl;
using System;
using ExitGames.Client.Photon;

/// <summary>
/// Singleton through MonoSingleton; any copy that is not MonoSingleton&lt;GameManager&gt;.instance
/// returns early from Awake, Start and the scene-load handler, so only one instance drives input
/// and scenes.
/// </summary>
public class GameManager : MonoSingleton<GameManager> {

	#region ENUMS
	
    /// <summary>
    /// XBOX is 2 and PS is 4 explicitly, and Steam follows PS as 5, so KEYBOARD is 0 and the
    /// numbers 1 and 3 are unused.
    /// </summary>
    [Serializable]
    public enum CONTROLLER_TYPE { KEYBOARD, XBOX = 2, PS = 4, Steam };

	#endregion

	#region CLASSES
	
    [Serializable]
    public class TSInputActions : PlayerActionSet
    {
        public PlayerAction Left;
        public PlayerAction Right;
        public PlayerAction Up;
        public PlayerAction Down;
        public PlayerTwoAxisAction Move;
        public PlayerAction CamLeft;
        public PlayerAction CamRight;
        public PlayerAction CamUp;
        public PlayerAction CamDown;
        public PlayerTwoAxisAction CamMove;
        public PlayerAction Interact;
        public PlayerAction Power;
        public PlayerAction Assassinate;
        public PlayerAction Noise;
        public PlayerAction Crouch;
        public PlayerAction Run;
        public PlayerAction Leap;
        public PlayerAction PowerWheel;
        public PlayerAction CreateShadow;
        public PlayerAction Start;
        public PlayerAction SummonRaven;
        public PlayerAction Mark;
        public PlayerAction CenterCamera;
        public PlayerAction DigitalLeft;
        public PlayerAction DigitalRight;
        public PlayerAction DigitalUp;
        public PlayerAction DigitalDown;
        public PlayerAction MenuAccept;
        public PlayerAction MenuCancel;
        public PlayerAction MenuTabLeft;
        public PlayerAction MenuTabRight;
        public PlayerAction MenuExtra1;
        public PlayerAction MenuExtra2;
        public PlayerAction DebugPause;
        public PlayerAction PhotoMode;
        public PlayerAction SkillsScreen;

        /// <summary>
        /// Set while InputVibrate is running a rumble and cleared by it or by StopVibration;
        /// InputVibration refuses new requests while it is true.
        /// </summary>
        public bool isVibrating = false;

        /// <summary>
        /// Only creates the actions; default bindings are attached afterwards in SetInputBindings,
        /// so a bare new TSInputActions responds to no input until that has run.
        /// </summary>
        public TSInputActions()
        {
            Left = CreatePlayerAction("Move Left");
            Right = CreatePlayerAction("Move Right");
            Up = CreatePlayerAction("Move Up");
            Down = CreatePlayerAction("Move Down");
            // The two-axis action takes its parts as negative X, positive X, negative Y, positive
            // Y, so Left and Right drive X and Down and Up drive Y.
            Move = CreateTwoAxisPlayerAction(Left, Right, Down, Up);


            CamLeft = CreatePlayerAction("Camera Left");
            CamRight = CreatePlayerAction("Camera Right");
            CamUp = CreatePlayerAction("Camera Up");
            CamDown = CreatePlayerAction("Camera Down");
            // Same axis order as Move: CamLeft and CamRight feed X, CamDown and CamUp feed Y.
            CamMove = CreateTwoAxisPlayerAction(CamLeft, CamRight, CamDown, CamUp);
			
            Crouch = CreatePlayerAction("Crouch");
            Interact = CreatePlayerAction("Interact");
            Power = CreatePlayerAction("Use Power");
            Assassinate = CreatePlayerAction("Assassinate");
            Noise = CreatePlayerAction("Make Noise"); 
            Run = CreatePlayerAction("Run");
            Leap = CreatePlayerAction("Shadow Leap");
            PowerWheel = CreatePlayerAction("Power Wheel");
            CreateShadow = CreatePlayerAction("Create Shadow"); 
            Start = CreatePlayerAction("Start"); 
            SummonRaven = CreatePlayerAction("Summon Raven"); 
            Mark = CreatePlayerAction("Mark Enemy"); 
            CenterCamera = CreatePlayerAction("Center Camera"); 
            //The order matters or it'll fail to detect the analog stick as a direction
            DigitalUp = CreatePlayerAction("Digital Up"); 
            DigitalDown = CreatePlayerAction("Digital Down");
            DigitalRight = CreatePlayerAction("Digital Right"); 
            DigitalLeft = CreatePlayerAction("Digital Left"); 
            MenuAccept = CreatePlayerAction("Menu Accept"); 
            MenuCancel = CreatePlayerAction("Menu Cancel"); 
            MenuTabLeft = CreatePlayerAction("Menu Tab Left"); 
            MenuTabRight = CreatePlayerAction("Menu Tab Right"); 
            MenuExtra1 = CreatePlayerAction("Menu Extra 1");
            MenuExtra2 = CreatePlayerAction("Menu Extra 2");
            // PhotoMode is registered under the display name given here rather than its field
            // name; GetPlayerAction reaches it through ACTION_NAME.PHOTO.
            PhotoMode = CreatePlayerAction("Left Pad Input");
            SkillsScreen = CreatePlayerAction("Skills Screen");
        }

        //GetPlayerActionBy
        public PlayerAction GetPlayerAction(ACTION_NAME actionName)
        {
			// Maps each ACTION_NAME to its field. BACK has no case, so it, like any number cast to
			// ACTION_NAME that matches no case, falls to the default and yields Assassinate.
			switch (actionName)
			{
				case ACTION_NAME.LEFT:	return Left;	
				case ACTION_NAME.RIGHT:	return Right;	
				case ACTION_NAME.UP:	return Up;	
				case ACTION_NAME.DOWN:	return Down;	
				
				case ACTION_NAME.CAM_LEFT:	return CamLeft;	
				case ACTION_NAME.CAM_RIGHT:	return CamRight;	
				case ACTION_NAME.CAM_UP:	return CamUp;	
				case ACTION_NAME.CAM_DOWN:	return CamDown;	
				
				case ACTION_NAME.INTERACT:	return Interact;	
				case ACTION_NAME.POWER:	return Power;	
				case ACTION_NAME.ASSASSINATE:	return Assassinate;	
				case ACTION_NAME.NOISE:	return Noise;	
				case ACTION_NAME.CROUCH:	return Crouch;	
				case ACTION_NAME.RUN:	return Run;	
				case ACTION_NAME.LEAP:	return Leap;	
				case ACTION_NAME.POWER_WHEEL:	return PowerWheel;	
				case ACTION_NAME.CREATE_SHADOW:	return CreateShadow;	
				case ACTION_NAME.START:	return Start;	
				case ACTION_NAME.SUMMON_RAVEN:	return SummonRaven;	
				case ACTION_NAME.MARK:	return Mark;	
				case ACTION_NAME.CENTER_CAMERA:	return CenterCamera;	
				case ACTION_NAME.DIGITAL_LEFT:	return DigitalLeft;	
				case ACTION_NAME.DIGITAL_RIGHT:	return DigitalRight;	
				case ACTION_NAME.DIGITAL_UP:	return DigitalUp;	
				case ACTION_NAME.DIGITAL_DOWN:	return DigitalDown;	
				case ACTION_NAME.PHOTO:	return PhotoMode;	
				case ACTION_NAME.MENU_ACCEPT:	return MenuAccept;	
				case ACTION_NAME.MENU_CANCEL:	return MenuCancel;	
				case ACTION_NAME.MENU_TAB_LEFT:	return MenuTabLeft;	
				case ACTION_NAME.MENU_TAB_RIGHT:	return MenuTabRight;	
				case ACTION_NAME.SKILLS_SCREEN: 	return SkillsScreen;
				case ACTION_NAME.MENU_EXTRA1:	return MenuExtra1;	
				case ACTION_NAME.MENU_EXTRA2:	return MenuExtra2;	
				default:	return Assassinate;
			}
        }

        //GetDevice
        public InputDevice GetDevice()
        {
            // When the set has no Device of its own, the active device is returned instead;
            // vibration calls go through here to reach a concrete device.
            if (base.Device == null)
            {
                return InputManager.ActiveDevice;
            }
            return base.Device;
        }



        /// <summary>
        /// True on the frame any of seven actions is first pressed: Start, MenuAccept, Interact,
        /// Assassinate, CreateShadow, Leap or MenuCancel. Because MenuCancel is included, a cancel
        /// press also satisfies a caller waiting for any confirm.
        /// </summary>
        public bool ConfirmPressed()
        {
            if (Start.WasPressed || MenuAccept.WasPressed || Interact.WasPressed || Assassinate.WasPressed ||CreateShadow.WasPressed || Leap.WasPressed || MenuCancel.WasPressed)
                return true;

            return false;

        }


        //ACTION ENUM
        public enum ACTION_NAME { LEFT, RIGHT, UP, DOWN, CAM_LEFT = 5, CAM_RIGHT, CAM_UP, CAM_DOWN, INTERACT = 10, POWER, ASSASSINATE,
            /// <summary>
            /// Explicit values leave 4, 9 and 29 unused: LEFT to DOWN are 0 to 3, CAM_LEFT to
            /// CAM_DOWN 5 to 8, INTERACT 10 through PHOTO 28, and MENU_ACCEPT 30 through
            /// MENU_EXTRA2 36. Inserting a member shifts the implicit numbers after it up to the
            /// next explicit value.
            /// </summary>
            NOISE, CROUCH, RUN, LEAP, POWER_WHEEL, CREATE_SHADOW, START, SUMMON_RAVEN, MARK, CENTER_CAMERA, DIGITAL_LEFT, 
            DIGITAL_RIGHT, DIGITAL_UP, DIGITAL_DOWN, BACK, PHOTO, MENU_ACCEPT = 30, MENU_CANCEL, MENU_TAB_LEFT, MENU_TAB_RIGHT, SKILLS_SCREEN, MENU_EXTRA1, MENU_EXTRA2 };
    }
	
	
    /// <summary>
    /// Filled by UpdatePlayerInfos: index is the position in playerIDsInOrder, PhotonID the Photon
    /// actor ID, and playerName either the Photon name or a localized generic label.
    /// </summary>
    [Serializable]
	public class PlayerInfo
	{
		public int index;
		public int PhotonID;
		public string playerName;
	}
	
	#endregion

	#region PUBLIC_VARIABLES

    /// <summary>
    /// Join request waiting to be acted on; InitSingleton resets it to null on boot.
    /// </summary>
    public PendingJoinRequest pendingInvite = null;

    #region INPUT

    [Header("Input")]
	public InputDatabase inputIconDB;
    /// <summary>
    /// Updated by UpdateJoysticks only when the binding type or device changes; inputProfileName
    /// keeps its previous value when a known device is not a UnityInputDevice.
    /// </summary>
    public string inputDeviceName;
    public string inputProfileName;

    public TSInputActions playerInput;
    /// <summary>
    /// Chosen in UpdateJoysticks and used by the one-argument GetStringForInput to pick key, mouse
    /// or pad labels.
    /// </summary>
    public CONTROLLER_TYPE controllerType;
    public EventSystem eventSystemRaw;
    public InControlInputModule incontrolInputModule;
    /// <summary>
    /// Compared with the current device and binding type on each InControl update; starting from
    /// null and MouseBindingSource makes the first update with an active device count as a change.
    /// </summary>
    public InputDevice lastInputDevice;
    public BindingSourceType lastBindingSourceType = BindingSourceType.MouseBindingSource;
    /// <summary>
    /// Cleared by ResetFlags and StartScene(false), set by StartScene(true), and overwritten every
    /// frame in UpdateGlobal with the inverse of sceneManager.isLoading. Pause and the skill screen
    /// refuse to open while it is false.
    /// </summary>
    public bool sceneStarted = true;
    /// <summary>
    /// True only for the InControl update in which the binding type or device changed, false again
    /// on the next one.
    /// </summary>
    public bool deviceChanged = false;

    #endregion
    #region SCENE_MANAGEMENT

    [Header("Scene Management")]
    public bool gamePaused = false;
    public bool gameSkillScreen = false;
    public bool gameCinematic = false;
    public bool gameDialog = false;
    public bool gameMovie = false;
    public bool consoleActive = false;
    public bool gameTutorialsMenu = false;
    /// <summary>
    /// Set by BlockEsc; while true, Start presses do not toggle pause, and UpdateGlobal clears it
    /// once Start or MenuCancel is released.
    /// </summary>
    public bool pcEscBlocked = false;
    /// <summary>
    /// Player slots: in multiplayer a player's slot is their position in playerIDsInOrder, in
    /// single player it is always slot 0. InitSingleton gives an empty array four slots, and empty
    /// slots hold null.
    /// </summary>
    public GameObject[] players;
    public bool isInMainMenu;
    /// <summary>
    /// When true, the next single-player InitScene rebuilds enemies and restores the saved level
    /// state, then sets it back to false.
    /// </summary>
    public bool continueScene;

    #endregion
    #region SHADOWORBS

    /// <summary>
    /// Cleared on every InitScene by ResetVariables.
    /// </summary>
    public List<GameObject> shadowOrbsCreatedList = new List<GameObject>();

    #endregion
    #region ESSENTIAL_PREFABS

    [Header("Essential Prefabs")]
	public GameObject prefabCanvasGame;
	public GameObject prefabCanvasGlobal;
	public GameObject prefabCanvasInteractive;
    public GameObject prefabCanvas3D;
	public GameObject prefabCanvasCamera;
	public GameObject prefabEventSystem;
    public GameObject prefabNetworkManager;

    public GameObject prefabAragami;
    public GameObject prefabYamiko;
    public GameObject prefabRaven;

    #endregion
    #region INSTANTIABLE_PREFABS

	public GameObject prefabUIOptionsMenu;
	public GameObject prefabUIPauseMenu;
	public GameObject prefabUISkillScreen;
	public GameObject prefabUITutorials;
	public GameObject prefabSavingGameSprite;
	public GameObject prefabTutorialsMenu;
	public GameObject prefabUIScrollsMenu;
	public GameObject prefabUIScrollText;
	public GameObject prefabFixReseteable;
	public GameObject prefabBugReport;
    
    #endregion
    #region INSTANTIATED_PREFABS

	/// <summary>
	/// Cached local player; ResetVariables nulls it on scene init and GetPlayer refills it from
	/// players.
	/// </summary>
	public GameObject player = null;
	public GameObject yamiko = null;
	public GameObject raven = null;

	[HideInInspector]
	private GameObject canvasGame = null;
	[HideInInspector]
	private GameObject canvasGlobal = null;
	[HideInInspector]
	private GameObject canvas3D = null;
	[HideInInspector]
	private GameObject canvasInteractive = null;
	[HideInInspector]
	private GameObject canvasCamera = null;
	[HideInInspector]
	private GameObject eventSystem = null;
	[HideInInspector]
	private GameObject moon = null;
	[HideInInspector]
	private GameObject mainCamera = null;

	/// <summary>
	/// Menu instances created on first launch and reused afterwards, each parented under
	/// CanvasInteractive.
	/// </summary>
	private UIOptions uiOptionsMenu = null;
	private UISkillScreen uiSkillScreen = null;
    private UIPauseMenu uiPauseMenu = null;
	private UITutorials uiTutorialMenu = null;
	private UIEventPopup uiEventPopup = null;
	private GameObject uiSavingSprite = null;
	private UI_Interaction_Bar interactionBar = null;
	private UIChapterTitle uiChapterTitle = null;
	private UIEventMessage uiEventMessage = null;

	private UIMainMenu uiMainMenu = null;
	private UI_InviteMenu uiInviteMenu = null;
	private UI_Chapters uiChapters = null;
	/// <summary>
	/// Fade image under CanvasGlobal; SetCameraFade refreshes this field through GetFadeUI before
	/// writing its alpha.
	/// </summary>
	private UnityEngine.UI.Image uiFade = null;
	private UIScrollsPanel uiScrollsMenu = null;

    private CodeStage.AdvancedFPSCounter.AFPSCounter fpsCounter = null;

    #endregion

    #region PUBLIC_VARIABLES

    [HideInInspector]
    public GameObject UIObjectives = null;

    [HideInInspector]
    public MovieManager movieManager = null;

    [HideInInspector]
    public UI_PowerWheel uiPowerWheel = null;

    [HideInInspector]
    public CinematicDialogUI dialogUI = null;

    [HideInInspector]
    public UI_Skip uiSkip = null;

    public UI_CantSkip uiCantSkip = null;

    public GARRINO_Cinematic2 currentCinematic = null;
	/// <summary>
	/// Refilled from the scene by GetSceneComponents, in game scenes only; the cinematic and
	/// objective helpers below iterate these arrays.
	/// </summary>
	public GARRINO_Cinematic2[]  cinematics;
	public TriggerSetObjective[] objectives;

	private SubtitleScript subtitles = null;

	public UIMultiText multiText;

    public ReseteableManagers reseteableManagers;

    /// <summary>
    /// One flag per ACHIEVEMENTS member, built on first use by TriggerAchievement. It is private
    /// and unserialized, so each achievement is forwarded at most once while this instance lives.
    /// </summary>
    private bool[] achievementsTriggered;

    #endregion

    public bool skillUnlockedOnSkillScreen;

	#region SINGLETONS
	
	[Header("Singletons")]
	public GameData data;
	public GARRINOSceneManager sceneManager;
	public LevelState levelState;
	public AudioManager audioManager;
	public MusicManager musicManager;
    public AudioMixerManager audioMixerManager;
    [HideInInspector]
    public bool firstTimeUnlockingTechnique = false;
	
    /// <summary>
    /// Taken from SteamManagerRenravia.Instance in GetSingletons; TriggerAchievement forwards to it
    /// only when it is present.
    /// </summary>
    private SteamManagerRenravia steamManager;
    [NonSerialized]
    public PSNManager psnManager;
	#endregion

	#region NETWORK

	[Header("Network")]
    public bool multiplayerGame = false;
    public GameObject NetworkManagerObject;
    /// <summary>
    /// Four info slots rebuilt by UpdatePlayerInfos and emptied by ClearPlayerInfos; InitSingleton
    /// sizes an empty array to four.
    /// </summary>
    public GameManager.PlayerInfo[] playerInfos;

    #endregion
    #region PS4_COMMON_DIALOG

    [Header("PS4 CommonDialog")]
	public CommonDialogUtils DialogSystem;
	public PopUpDatabase popUpDB;
	public ConversationsDatabase conversationsDatabase;

	#endregion

	///
	private bool launchChapterMenu;
    #endregion


    #region PRIVATE_VARIABLES

    /// <summary>
    /// Time scale in effect when SetTimeScalePause last froze the game, restored when it unfreezes.
    /// </summary>
    private float savedTimeScale = 1.0f;

	/// WIND
	private Vector3 windTargetForce = Vector3.zero;
	/// <summary>
	/// The wind vector oscillates between windMinForce and windMaxForce; windTargetForce is the end
	/// it is heading toward and windIntervals the largest change allowed per second.
	/// </summary>
	private float windIntervals = 1.0f;
	public Vector3 windMinForce = Vector3.zero;
	public Vector3 windMaxForce = Vector3.zero;
	public Vector3 windCurrentForce = Vector3.zero;

	#endregion

	#region AWAKE_START_FUNCTIONS

    /// <summary>
    /// Runs the base singleton setup first; only the object that is then
    /// MonoSingleton&lt;GameManager&gt;.instance goes on to InitSingleton, so duplicates never
    /// touch shared state.
    /// </summary>
    protected override void Awake()
    {
		base.Awake();
		
		// Only the instance is allows to do the following
        if (MonoSingleton<GameManager>.instance != this)
        {
            return;
        }
		
		// Init Singleton
		InitSingleton ();
    }

	/// <summary>
	/// Wires input and scene-load callbacks once for the live instance, then initializes the scene
	/// it starts in directly, because the sceneLoaded handler registered below only receives loads
	/// that happen after registration.
	/// </summary>
	void Start ()
	{
        // Only the instance is allows to do the following
        if (MonoSingleton<GameManager>.instance != this)
		{
			return;
		}
		
		// Add callback for a new level is loaded
		SceneManager.sceneLoaded += LevelWasLoaded;
		
		// Add callback for device attached
		InputManager.OnDeviceAttached += (inputDevice) =>
		{
			Debug.Log( "Attached: " + inputDevice.Name );
		};

		// Add callback for device detached
		InputManager.OnDeviceDetached += (inputDevice) =>
		{
			Debug.Log( "Detached: " + inputDevice.Name );
		};

		// Add callback for active device changed
		InputManager.OnActiveDeviceChanged += (inputDevice) =>
		{
			Debug.Log( "Active device changed to: " + inputDevice.Name );
		};

		// Add InControl update methid
		InputManager.OnUpdate += UpdateJoysticks;

		// Init input mapping
		SetInputBindings();

		InitScene ();

        if(DialogSystem == null)
        {
            DialogSystem = transform.GetOrAddComponent<CommonDialogUtils>();
        }
	}

    #endregion

    #region PUBLIC_FUNCTIONS

    /// <summary>
    /// Checks if the game is paused at a max setting
    /// </summary>
    /// <returns></returns>
    public bool GameFrozen()
    {
		// A scale of 0.01 or less counts as frozen, so very deep slow motion is treated like a
		// pause; UpdateJoysticks uses the same threshold to stop rumble.
		return(Time.timeScale <= 0.01f);
	}

    /// <summary>
    /// Checks if the game has a menu open that needs to not allow UI transitions
    /// </summary>
    /// <returns></returns>
    public bool InsideMenu()
    {
		// Short-circuits, so GetPowerWheelUI is consulted only when neither a gameplay-stopping
		// menu nor the console is open; in that case a UI_PowerWheel has to exist in the scene.
		return(InsideMenuThatStopsGameplay() ||
				consoleActive ||
				GetPowerWheelUI().IsOpen() );
	}

    /// <summary>
    /// Checks if the player has a menu open that hides the game
    /// </summary>
    /// <returns></returns>
    public bool InsideMenuThatStopsGameplay()
    {
		// The tutorial menu counts only while it is shown; LaunchTutorial keeps and reuses its
		// object.
		return (gamePaused || gameSkillScreen || (uiTutorialMenu != null && uiTutorialMenu.isActive)); 
	}
	
	#endregion
	
	#region INITIALIZATIONS
	
	/// <summary>
	/// One-time boot of the live instance: collects sibling singletons, sizes empty player arrays,
	/// prepares the ID and orb lists, reserves tween capacity and attaches a PSNManager.
	/// </summary>
	void InitSingleton()
	{
        if (GARRINO.IsDebug())
        {
            Debug.Log("GameManager - InitSingleton - Start - " + Time.realtimeSinceStartup);
        }

        // Init variables and flags
        GetSingletons();

        if (GARRINO.IsDebug())
        {
            Debug.Log(Time.realtimeSinceStartup);
        }

		// Serialized public arrays arrive empty rather than null, so length zero is the test;
		// UpdatePlayerInfos writes four info slots, which these sizes match.
		if(players.Length == 0) {
			players = new GameObject[4];
		}
		
		if(playerInfos.Length == 0) {
			playerInfos = new GameManager.PlayerInfo[4];
		}
		
		if(playerIDsInOrder == null) {
			playerIDsInOrder = new List<int>();
		}
		
		if (shadowOrbsCreatedList == null)
		{
			shadowOrbsCreatedList = new List<GameObject>();
		}

        pendingInvite = null;

        // DOTween - Init !!!
        DOTween.SetTweensCapacity(1000,50);

        //Init PSNManager
        if (psnManager == null)
        {
            psnManager = transform.GetOrAddComponent<PSNManager>();
        }

        if (GARRINO.IsDebug())
        {
            Debug.Log("GameManager - InitSingleton - End - " + Time.realtimeSinceStartup);
        }

    }

	/// <summary>
	/// Runs from Start and on each scene load. Order matters: flags and all tweens are cleared
	/// before StartScene begins a new fade, levelState is initialized before GetSceneComponents
	/// reads currentSceneData, and players spawn last once canvases and checkpoints are in place.
	/// create and clearSingleton are passed straight to levelState.Init.
	/// </summary>
	public void InitScene(bool create = true, bool clearSingleton = true)
	{
        if (GARRINO.IsDebug()) { Debug.Log("GameManager: InitScene()"); }

        if (GARRINO.IsDebug())
        {
            Debug.Log("GameManager - InitScene - Start - " + Time.realtimeSinceStartup);
        }

        // Reset Flags + Variables
        ResetFlags();
        ResetVariables();

		// MULTIPLAYER - Initialize flags
		if (PhotonNetwork.connected && PhotonNetwork.room != null)
        {
            multiplayerGame = true;
        }
        else
        {
            multiplayerGame = false;
        }

		// Init LevelState
		levelState.Init(create, false, clearSingleton);
		StartScene(true);
		GetSceneComponents();

		//We only need to do these things if a game scene
		if (levelState.currentSceneData.isGameScene)
		{
			if (GetIsMultiplayer())
			{
                // MULTIPLAYER - PhotonNetwork Instantiate, temporal manual fix
                if (GetNetworkManager() == null)
                {
                    Debug.LogError("No NetworkManager Found! instantiating one over the network");
                    // PhotonNetwork.Instantiate resolves the prefab by its name, so
                    // prefabNetworkManager must be loadable that way; the object is stored so
                    // later GetNetworkManager calls return it.
                    NetworkManagerObject = PhotonNetwork.Instantiate(prefabNetworkManager.name, Vector3.zero, Quaternion.identity, 0);
                }
			    Debug.Log("Spawning your multiplayer Aragami");
			    // On the multiplayer path this class spawns no player itself; it only enables the
			    // NetworkManager component.
			    NetworkManagerObject.GetComponent<NetworkManager>().enabled = true;
			}
			else
			{	
				int? savedStartPoint = new int?();
				
				if(continueScene == true) // Check for save states -- Only singleplayer
				{
					// Enemies are instantiated before Deserialize runs; Deserialize may leave
					// savedStartPoint null when no start point was stored.
					InstantiateAllEnemies();
					levelState.Deserialize(out savedStartPoint);
					continueScene = false;
				}
				else // LevelPass
				{
					// A normal level start drops any saved continue state from the save data.
					data.save.gameStats.continueLevel = null; // Reset the previously saved state data
				}
				
				// Example: a restored start point of 3 gives SpawnAragamiSingle(3); no save, or no
				// continue, spawns at checkpoint index 0.
				if(savedStartPoint != null) 
				{
					SpawnAragamiSingle((int)savedStartPoint);
				} 
				else // No saved state - spawn at index 0
				{
					SpawnAragamiSingle(0);
				}
			}
		}

        if (GARRINO.IsDebug())
        {
            Debug.Log("GameManager - InitScene - End - " + Time.realtimeSinceStartup);
        }

    }

	/// <summary>
	/// Drops cached scene objects so the getters look them up again. Wind gets zero amplitude at 1
	/// unit per second, and since the current vector is kept, it glides back to zero rather than
	/// snapping.
	/// </summary>
	void ResetVariables()
	{
		player = null;
		yamiko = null;
		raven = null;
		NetworkManagerObject = null;
		
		shadowOrbsCreatedList.Clear();
		
		SetWindForce(Vector3.zero, Vector3.zero, 1.0f);
	}
	
	/// <summary>
	/// Clears menu and cutscene flags and kills every DOTween tween, including fades and time-scale
	/// tweens left from the previous scene, before StartScene sets a fresh time scale and fade.
	/// </summary>
	void ResetFlags()
	{
		consoleActive = false;
		gamePaused = false;
		gameSkillScreen = false;
		gameCinematic = false;
		gameDialog = false;
		gameMovie = false;
		sceneStarted = false;
		
		DOTween.KillAll();
	}
	
	/// <summary>
	/// Empties every slot but keeps the array length; the cached player field is left as it is.
	/// </summary>
	public void ClearPlayers()
	{
		for(int i = 0; i < players.Length; ++i) {
			players[i] = null;
		}
	}
	
	/// <summary>
	/// Reads the sibling singletons' instances; AudioMixerManager is taken with GetComponent, so it
	/// has to sit on this same GameObject.
	/// </summary>
	void GetSingletons()
	{
		data = MonoSingleton<GameData>.instance;
		sceneManager = MonoSingleton<GARRINOSceneManager>.instance;
		levelState = MonoSingleton<LevelState>.instance;
		audioManager = MonoSingleton<AudioManager>.instance;
		musicManager = MonoSingleton<MusicManager>.instance;
		audioMixerManager = GetComponent<AudioMixerManager>();
        steamManager = SteamManagerRenravia.Instance;

        // The GameManager and the managers it boots outlive scene loads; the scenes' own
        // singletons go with their scene.
        foreach (MonoBehaviour manager in new MonoBehaviour[] { this, data, sceneManager, levelState, audioManager, musicManager })
        {
            DontDestroyOnLoad(manager.gameObject);
        }
	}

    public override void OnSingletonDestroy()
    {
        base.OnSingletonDestroy();

        if (MonoSingleton<GameManager>.instance != this)
        {
            return;
        }

    }

    #endregion

    #region EVENTS

    /// <summary>
    /// Handler for SceneManager.sceneLoaded; reruns InitScene with default arguments for every
    /// loaded scene, whatever the load mode.
    /// </summary>
    void LevelWasLoaded(Scene scene, LoadSceneMode m)
    {
        // Only the instance is allows to do the following
        if (MonoSingleton<GameManager>.instance != this)
        {
            return;
        }

        // Reinit everything we need
        Debug.Log("GameManager: OnLevelWasLoaded() : " + scene.buildIndex + " : " + SceneManager.GetActiveScene().name);
        InitScene();
    }
    #endregion

    #region SPAWN_PLAYERS
	
	/// <summary>
	/// Creates the single-player character and registers it in slot 0. With a tagged Player already
	/// present and a nonzero checkpoint, the new one takes that object's position and rotation and
	/// replaces it; otherwise it uses checkpoints[checkpoint].respawnP1, or the origin when the
	/// level has no checkpoints. checkpoint has to be a valid index whenever checkpoints exist.
	/// </summary>
	private void SpawnAragamiSingle(int checkpoint = 0)
	{
		GameObject player1 = null;
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		
		// we have a checkpoint, but we are NOT at startpoint, so this is a relaunch
		if(player && checkpoint != 0) 
		{
			player1 = Instantiate(prefabAragami, player.transform.position, player.transform.rotation)as GameObject;
			Destroy(player);
		} 
		else if(levelState.checkpoints.Count > 0) 
		{
			// We havent used a checkpoint yet so this is a start point
			Transform aragamiStart = levelState.checkpoints[checkpoint].respawnP1;

			player1 = Instantiate(prefabAragami, aragamiStart.position, aragamiStart.rotation) as GameObject;
            
		} else 
		{
			player1 = Instantiate(prefabAragami, Vector3.zero, Quaternion.identity)as GameObject;
		}
		player1.name = "Aragami";
		
		AddPlayer(player1);
	}

	#endregion

	#region CINEMATICS

	/// <summary>
	/// Enables or disables every collected cinematic component. When enabling, the cinematics named
	/// below are skipped and keep their current state; when disabling, all are disabled. With on
	/// true, the parent-name test needs each cinematic that reaches it to have a parent.
	/// </summary>
	public void TurnCinematics(bool on) 
	{
		foreach(GARRINO_Cinematic2 cinematic in cinematics) 
		{	
			if(cinematic.gameObject.name == "TriggerCinematicFinal6" && on == true)
			{
				continue;
			}
			if(cinematic.gameObject.name == "TriggerCinematicFinal5" && on == true)
			{
				continue;
			}
			if(cinematic.gameObject.name == "TriggerCinematicFinal4" && on == true)
			{
				continue;
			}
			if(cinematic.gameObject.name == "TriggerCinematicFinal3" && on == true)
			{
				continue;
			}
			if(cinematic.gameObject.name == "TriggerCinematicFinal2" && on == true)
			{
				continue;
			}
			if(cinematic.transform.parent.gameObject.name == "Cinematic131b" && on == true)
			{
				continue;
			}
			if(cinematic.gameObject.name == "TriggerCinematic223" && on == true)
			{
				continue;
			}			
			if(cinematic.gameObject.name == "TriggerCinematic334" && on == true)
			{
				continue;
			}			
			if(cinematic.gameObject.name == "TriggerCinematic335" && on == true)
			{
				continue;
			}			
			if(cinematic.gameObject.name == "TriggerCinematic432" && on == true)
			{
				continue;
			}			

			cinematic.enabled = (on);
		}
	}
	
	/// <summary>
	/// Game scenes only; calls the inject methods on both the segment-based cinematics and every
	/// CinematicScript in the scene.
	/// </summary>
	public void InjectAragamiInCinematics()
	{
		if(!levelState.currentSceneData.isGameScene) 
		{
			return;
		}
		
		foreach(GARRINO_Cinematic2 cinematic in cinematics) 
		{
			cinematic.InjectAragamiInSegments();
		}
		
		CinematicScript[] cinScripts = FindObjectsOfType<CinematicScript>();
		foreach(CinematicScript cinScript in cinScripts) 
		{
			cinScript.InjectAragami();
		}
	}
	
	/// <summary>
	/// Returns the GameObject names of triggered cinematics in the order of the cinematics array,
	/// or an empty array when none fired. disableCinematicByName matches on the same names, so the
	/// result can be fed back through it.
	/// </summary>
	public string[] GetTriggeredCinematicsNames() {
		
		List<GARRINO_Cinematic2> triggeredCinematics = new List<GARRINO_Cinematic2>();
		for (int i = 0; i < cinematics.Length; i++)
		{
			if (cinematics[i].triggered == false) 
			{
				continue;
			}
			
			triggeredCinematics.Add(cinematics[i]);
		}
		
		string[] names = new string[triggeredCinematics.Count]; 
		for (int i = 0; i < triggeredCinematics.Count; i++)
		{
			names[i] = triggeredCinematics[i].gameObject.name;
		}
		triggeredCinematics.Clear();
		
		return names;
	}
	
	/// <summary>
	/// Returns each triggered objective's parent name, not the trigger's own, which is the key
	/// ForceObjective and DisableObjectiveTriggerByName compare against.
	/// </summary>
	public string[] GetTriggeredObjectivesNames() {
		
		List<TriggerSetObjective> triggeredObjectives = new List<TriggerSetObjective>();
		for (int i = 0; i < objectives.Length; i++)
		{
			if (objectives[i].hasTriggered == false) 
			{
				continue;
			}
			
			triggeredObjectives.Add(objectives[i]);
		}
		
		string[] names = new string[triggeredObjectives.Count]; 
		for (int i = 0; i < triggeredObjectives.Count; i++)
		{
			names[i] = triggeredObjectives[i].transform.parent.name;
		}
		triggeredObjectives.Clear();
		
		return names;
	}

	/// <summary>
	/// Marks every cinematic with this name as triggered and applies its segments' enable and
	/// disable lists directly; null scripts, lists and entries are skipped. Enables run before
	/// disables within a segment, so an object in both lists ends disabled.
	/// </summary>
	public void disableCinematicByName(string n) 
	{
		foreach(GARRINO_Cinematic2 cinematic in cinematics) 
		{
			if(!cinematic.gameObject.name.Equals(n))
			{
				continue;
			}
			
			cinematic.triggered = true;
			
			foreach (CinematicSegment seg in cinematic.segments) 
			{
				CinematicScript cs = seg.cinematicScript;
				if (cs != null) 
				{
					if (cs.gameObjectsToEnable != null) {
						foreach (GameObject objectToEnable in cs.gameObjectsToEnable) {
							if (objectToEnable != null) {
								objectToEnable.SetActive(true);
							}
						}
					}
					if (cs.gameObjectsToDisable != null) {
						foreach (GameObject objectToDisable in cs.gameObjectsToDisable) {
							if (objectToDisable != null) {
								objectToDisable.SetActive(false);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Sends objectives only for the first trigger whose parent has this name, then stops; no match
	/// does nothing.
	/// </summary>
	public void ForceObjective(string n) {
		for(int i = 0; i < objectives.Length; ++i) {
			TriggerSetObjective t = objectives[i];
			if(!t.transform.parent.name.Equals(n)) {
				continue;
			}
			
			t.SendObjectives(true);
			
			return;
		}
	}

	/// <summary>
	/// Marks every matching trigger as fired and sends nothing, unlike ForceObjective, which sends
	/// for the first match only.
	/// </summary>
	public void DisableObjectiveTriggerByName(string n) 
	{
		foreach (TriggerSetObjective objective in objectives) 
		{
			if(!objective.transform.parent.name.Equals(n)) 
			{
				continue;
			}

			objective.hasTriggered = true;
		}
	}
	
	/// <summary>
	/// Game scenes only; instantiators flagged updateInCinematic are skipped. InitScene calls this
	/// before restoring a saved level.
	/// </summary>
	public void InstantiateAllEnemies() 
	{
		if(!levelState.currentSceneData.isGameScene) 
		{
			return;
		}
		
		EnemyInstantiator[] enemies = FindObjectsOfType<EnemyInstantiator>();
		for(int i = 0; i < enemies.Length; ++i) 
		{
			if(enemies[i].updateInCinematic) 
			{
				continue;
			}
			
			enemies[i].InstantiateEnemy();
		}
	}
	
	#endregion

	#region MAIN_FUNCTIONS

	void OnEnable()
	{
	}
	
	void Update ()
	{
		UpdateGlobal();
	}
	
	/// <summary>
	/// Per-frame global handling, in order: loading flag, Esc block release, pause toggle, skill
	/// screen toggle, cursor mode, UI navigation, then player cache and wind in game scenes.
	/// </summary>
	void UpdateGlobal()
	{
		sceneStarted = !sceneManager.isLoading;

		if (pcEscBlocked)
		{
			// Releasing Start or MenuCancel ends the block; until then the pause toggle below
			// ignores Start.
			if (playerInput.Start.WasReleased || playerInput.MenuCancel.WasReleased)
			{
				pcEscBlocked = false;
			}
		}

		// Pause Button - START - PAUSE GAME
	    if ( playerInput.Start.WasPressed || (gamePaused && playerInput.MenuCancel.WasPressed) )
		{
			// Only available in game scenes
			if(!levelState.isLevelEditor && !gameSkillScreen && !gameCinematic && !gameDialog && !gameTutorialsMenu && !pcEscBlocked) 
			{
				PauseGame(!gamePaused);
			}
		}

        // SKILL REQUEST
        if (playerInput.SkillsScreen.WasPressed)
        {
            // A second press while open closes through the skill screen's own Close rather than
            // SkillsScreen(false).
            if (gameSkillScreen)
            {
                uiSkillScreen.Close();
            }
            else
            {
                SkillsScreen(true);
            }
        }

		//Dev check, because we block our mouse later to use the joystick of the controller in the game, but in the menus we need the mouse
		if(lastBindingSourceType == BindingSourceType.DeviceBindingSource)
		{
			// While a pad is in use the cursor stays locked and hidden in every scene, and the UI
			// module ignores the mouse.
			SetMouseCursor(CursorLockMode.Locked, false);
			incontrolInputModule.allowMouseInput = false;
		}
		else if (levelState.currentSceneData.isGameScene) 
		{
            // In game scenes the mouse is captured during play and freed with a visible, confined
            // cursor in stopping menus or the console.
            if (!consoleActive && !InsideMenuThatStopsGameplay())
            {
                SetMouseCursor(CursorLockMode.Locked, false);

                incontrolInputModule.allowMouseInput = false;
            }
            else
            {
                SetMouseCursor(CursorLockMode.Confined, true);

                incontrolInputModule.allowMouseInput = true;
            }			
		} else 
		{
            SetMouseCursor(CursorLockMode.Confined, true);

            incontrolInputModule.allowMouseInput = true;
		}

        // Keyboard and pad navigation events reach the UI only outside game scenes or while a
        // stopping menu or the console is open, so stick movement during play does not move UI
        // selection.
        if (!levelState.currentSceneData.isGameScene || InsideMenuThatStopsGameplay() || consoleActive)
		{
			// Enable UI raw navigation
            GetEventSystemRaw().sendNavigationEvents = true;
		}
		else
		{
			// Disable UI raw navigation
            GetEventSystemRaw().sendNavigationEvents = false;			
		}
		
		if(levelState.currentSceneData.isGameScene) 
		{
			// Refreshes the cached player each frame; GetPlayer returns the cache when it is set.
			player = GetPlayer();
			
			UpdateWindForce();
		}
	}

	/// <summary>
	/// With start true, time runs at 1, the fade image is set to full alpha and fades clear over
	/// 1.5 seconds of scaled time, and the gameplay canvases are shown. With start false, the image
	/// is set to full alpha, time stops at 0 and the canvases are hidden. Because the fade uses
	/// scaled time, it stalls if time is frozen before it ends.
	/// </summary>
	public void StartScene(bool start)
	{	
		
		if (start) {
			SetTimeScale (1.0f);
			sceneStarted = true;
			
			SetCameraFade(1.0f);
			EnableUI(true);
			MonoSingleton<GameManager>.instance.CameraFadeToWhite( 1.5f, 0f, false, Ease.InCubic); 
		} else 
		{
			SetCameraFade(1.0f);
			
			// Stop Time
			SetTimeScale (0f);
			
			sceneStarted = false;

			EnableUI(false);
		}
		
	}

	/// <summary>
	/// Opens or hides the skill screen and applies pause effects; refused during pause, cinematics,
	/// dialog, console, outside game scenes or before the scene starts. LaunchSkillScreen also sets
	/// gameSkillScreen, and the assignment below then matches doEnable.
	/// </summary>
	public void SkillsScreen(bool doEnable)
	{
		if(gamePaused || gameCinematic || gameDialog || consoleActive || !levelState.currentSceneData.isGameScene || !sceneStarted) 
		{
			return;
		}

		if(doEnable == true) {
			LaunchSkillScreen(null);
		} else if(uiSkillScreen != null) {
            uiSkillScreen.EnableUI(false);
		}
		
		gameSkillScreen = doEnable;
		
		PauseGameSetEffects(doEnable);
	}

    /// <summary>
    /// Shared effects for pause-like screens: audio state 1 in both directions, camera blur on or
    /// off, player collision flags, then, in single player only, freezing or restoring time. Any
    /// exception from the first three is logged as a warning and the time step still runs, so a
    /// scene without that camera setup or player still pauses.
    /// </summary>
    public void PauseGameSetEffects(bool on)
    {
        try
        {
            MonoSingleton<AudioManager>.instance.AudioGameStates(1);
            GetMainCamera().GetComponent<CameraSettings>().blur.enabled = on;
            GetPlayer().GetComponent<PlayerController>().RestoreCollisionFlags(on);
        }
        catch
        {
            Debug.LogWarning("There was a null reference but was catched");
        }

        // Stop game time when we are in skill screen
        if (!GetIsMultiplayer())
        {
            SetTimeScalePause(on);
        }
    }

	/// <summary>
	/// Sets gamePaused and opens or closes the pause menu. Nothing changes when already in that
	/// state, during the skill screen, cinematics, dialog or console, outside game scenes, before
	/// the scene starts, while loading, or while a popup or tutorial is shown.
	/// </summary>
	public void PauseGame(bool pause) 
	{
		if(gamePaused == pause) 
		{
			return;
		}

		if(gameSkillScreen || gameCinematic || gameDialog || consoleActive || !levelState.currentSceneData.isGameScene || !sceneStarted) 
		{
			return;
		}

		// Check if is loading
		if(sceneManager.loadingCalled) 
		{
			return;
		}

		// Popup
		UIEventPopup popup = GetEventPopup().GetComponent<UIEventPopup>();
		if(popup.isActive) 
		{
			return;
		}

		if(uiTutorialMenu && uiTutorialMenu.isActive) 
		{
			return;
		}
		
		gamePaused = pause;

		if(gamePaused == true) {
			LaunchPauseMenu(null);
		} else {
			uiPauseMenu.PauseClose();
		}
		
		PauseGameSetEffects(pause);
	}

    /// <summary>
    /// Registered on InputManager.OnUpdate. Stops rumble while time is frozen, then, only when the
    /// binding type or device differs from the last update, records them and recomputes
    /// controllerType.
    /// </summary>
    public void UpdateJoysticks( ulong updateTick, float deltaTime )
	{
        InputDevice inputDevice = GetInputDevice();
	
		if (playerInput.isVibrating)
		{
			if (Time.timeScale <= 0.01f)
			{
				StopVibration();
			}
		}
		
		// inputType/inputDevice has not changed, so we stop upadating the controller
		if ( lastBindingSourceType == playerInput.LastInputType && lastInputDevice == inputDevice ) 
		{
			deviceChanged = false;
			return;
		}

		// The input changed so put the controller type
		deviceChanged = true;
		lastBindingSourceType = playerInput.LastInputType;
		lastInputDevice = inputDevice;
		inputDeviceName = inputDevice.Name;
		
		// Consoles fix the type by platform regardless of device. Elsewhere a device binding maps
		// its profile name to an icon family, and any other input type means keyboard.
		if(Application.platform == RuntimePlatform.PS4) 
		{
			controllerType = CONTROLLER_TYPE.PS;
		} 
		else if(Application.platform == RuntimePlatform.XboxOne) 
		{
			controllerType = CONTROLLER_TYPE.XBOX;
		} 
		else
		{
			// Controller
			if ( playerInput.LastInputType == BindingSourceType.DeviceBindingSource ) 
			{				
				// Unknown devices get the profile name Unknown and fall to the Xbox default; a
				// known device that is not a UnityInputDevice keeps the previous profile name.
				if ( inputDevice.IsKnown ) 
				{
					UnityInputDevice unityInputDevice = inputDevice as UnityInputDevice;
					if (unityInputDevice != null)
					{
				        inputProfileName = unityInputDevice.Name;
					}
				} else {
					inputProfileName = "Unknown";
				}
			
				// Check for controller inputs for that specific deviceName
				if ( inputProfileName == "XBox One Controller" ) 
				{
					controllerType = CONTROLLER_TYPE.XBOX;
				}
				else if ( inputProfileName == "XBox 360 Controller" ) 
				{
					controllerType = CONTROLLER_TYPE.XBOX;
				}
				else if ( inputProfileName == "PlayStation 4 Controller" ) 
				{
					controllerType = CONTROLLER_TYPE.PS;
				}
				else if ( inputProfileName == "PlayStation 3 Controller" || inputProfileName == "PlayStation DualShock 2 Controller") // Same Icons
				{
					controllerType = CONTROLLER_TYPE.PS;
				}
				else if ( inputProfileName == "PlayStation 4 Controller" ) 
				{
					controllerType = CONTROLLER_TYPE.PS;
				}
				else 
				{
					controllerType = CONTROLLER_TYPE.XBOX; // 360 DEFAULT
				}		
				
			}
			else {
				// We are using keyboard... so no controllerType
				controllerType = CONTROLLER_TYPE.KEYBOARD;
			}
		}
		
	}

    /// <summary>
    /// Uses the controllerType chosen at the latest device change.
    /// </summary>
    public string GetStringForInput(PlayerAction playerAction)
    {
        return GetStringForInput(playerAction, controllerType);
    }

    /// <summary>
    /// Returns the label for an action's first binding of the kind cType needs. Keyboard looks for
    /// a mouse binding first, then a key binding, using the first key of that combination; pads
    /// take the first device binding. Xbox with no device binding returns null, meaning show no
    /// text, and keyboard or Steam with no binding returns ?.
    /// </summary>
    public string GetStringForInput(PlayerAction playerAction, CONTROLLER_TYPE cType)
    {
        if ( cType == CONTROLLER_TYPE.KEYBOARD ) 
        {
            BindingSource bindingSource = playerAction.GetFirstBindingOfType(BindingSourceType.MouseBindingSource);
            if (bindingSource != null)
            {
                MouseBindingSource mouseSource = (MouseBindingSource)bindingSource;
                Mouse m = mouseSource.Control;

                return inputIconDB.GetMouseKeyName(m);
            }
            else
            {
                bindingSource = playerAction.GetFirstBindingOfType(BindingSourceType.KeyBindingSource);
                if (bindingSource != null)
                {
                    KeyBindingSource keySource = (KeyBindingSource)bindingSource;
                    Key kk = keySource.Control.Get(0);

                    return inputIconDB.GetKeyName(kk);
                }
            }
        }
        else
        {
            if (cType == CONTROLLER_TYPE.PS)
            {
                BindingSource js = playerAction.GetFirstBindingOfType(BindingSourceType.DeviceBindingSource);
                DeviceBindingSource devicesource = (DeviceBindingSource)js;
                InputControlType controlSource = devicesource.Control;

                return inputIconDB.GetInputControlTypeName(controlSource);
            }
            else
            {
                // STEAM
                if(cType == CONTROLLER_TYPE.Steam)
                {
                    BindingSource jss = playerAction.GetFirstBindingOfType(BindingSourceType.DeviceBindingSource);
                    if (jss != null)
                    {
                        DeviceBindingSource devicesource = (DeviceBindingSource)jss;
                        InputControlType controlSource = devicesource.Control;

                        return inputIconDB.GetInputControlTypeName(controlSource);
                    }
                }
                else // XBOX
                {
                    BindingSource js = playerAction.GetFirstBindingOfType(BindingSourceType.DeviceBindingSource);
                    if (js == null)
                    {
                        return null; // NULL means do not show text
                    }

                    DeviceBindingSource devicesource = (DeviceBindingSource)js;
                    InputControlType controlSource = devicesource.Control;

                    return inputIconDB.GetInputControlTypeName(controlSource);
                }
            }
		}
			
		return "?";
	}

	/// <summary>
	/// Same lookup order as GetStringForInput, but returns a sprite from the matching icon set. PS
	/// or Steam with no sprite, including no device binding, get sprMissing; keyboard may return
	/// null. Xbox with no device binding returns null before that fallback.
	/// </summary>
	public Sprite GetSpriteForInput(PlayerAction playerAction, CONTROLLER_TYPE cType)
	{
		Sprite sprite = null;
        BindingSource bindingSource = null;
        if (cType == CONTROLLER_TYPE.KEYBOARD) 
		{
            bindingSource = playerAction.GetFirstBindingOfType(BindingSourceType.MouseBindingSource);
            if (bindingSource != null)
            {
                MouseBindingSource mouseSource = (MouseBindingSource)bindingSource;
                Mouse m = mouseSource.Control;

                sprite = inputIconDB.GetMouseSprite(m);
            }
            else
            {
                bindingSource = playerAction.GetFirstBindingOfType(BindingSourceType.KeyBindingSource);
                if (bindingSource != null)
                {
                    KeyBindingSource keySource = (KeyBindingSource)bindingSource;
                    Key kk = keySource.Control.Get(0);

                    sprite = inputIconDB.GetKeySprite(kk);
                }
            }
		}
        else 
        {
            // PS
            if(cType == CONTROLLER_TYPE.PS)
            {
                bindingSource = playerAction.GetFirstBindingOfType(BindingSourceType.DeviceBindingSource);
                if (bindingSource != null)
                {
                    DeviceBindingSource devicesource = (DeviceBindingSource)bindingSource;
                    InputControlType controlSource = devicesource.Control;

                    sprite = inputIconDB.GetPS4Sprite(controlSource);
                }
            }
            else
            {
                // STEAM
                if(cType == CONTROLLER_TYPE.Steam)
                {
                    bindingSource = playerAction.GetFirstBindingOfType(BindingSourceType.DeviceBindingSource);
                    if (bindingSource != null)
                    {
                        DeviceBindingSource devicesource = (DeviceBindingSource)bindingSource;
                        InputControlType controlSource = devicesource.Control;

                        sprite = inputIconDB.GetSteamSprite(controlSource);
                    }
                }
                else // XBOX
                {
                    bindingSource = playerAction.GetFirstBindingOfType(BindingSourceType.DeviceBindingSource);
                    if (bindingSource == null)
                    {
                        return null; // NULL means do not show text
                    }

                    DeviceBindingSource devicesource = (DeviceBindingSource)bindingSource;
                    InputControlType controlSource = devicesource.Control;

                    sprite = inputIconDB.GetXboxSprite(controlSource);
                }
            }
		}
		
		// INPUT NOT FOUND
		if (sprite == null && cType != CONTROLLER_TYPE.KEYBOARD)
		{
			sprite = inputIconDB.sprMissing;
		}
		
		return sprite;
	}
	
	/// <summary>
	/// Gets the input device
	/// </summary>
	/// <returns>The input device.</returns>
	public InputDevice GetInputDevice() 
	{
		return InputManager.ActiveDevice;
	}
	
	/// <summary>
	/// Builds the action set and attaches defaults. Keyboard, mouse and pad bindings sit side by
	/// side on the same action, so all work at once. Several inputs feed two actions, such as Space
	/// for Assassinate and MenuCancel, Q for PowerWheel and MenuTabLeft, and Action1 for Interact
	/// and MenuAccept, so gameplay and menu code see the same press.
	/// </summary>
	private void SetInputBindings()
	{
		// Setup all Inputs
		playerInput = new TSInputActions();
		
		// Movement - Left Pad and Keyboard
		playerInput.Left.AddDefaultBinding(Key.A);
		playerInput.Left.AddDefaultBinding(InputControlType.LeftStickLeft);
		playerInput.Right.AddDefaultBinding(Key.D);
		playerInput.Right.AddDefaultBinding(InputControlType.LeftStickRight);
		playerInput.Up.AddDefaultBinding(Key.W);
		playerInput.Up.AddDefaultBinding(InputControlType.LeftStickUp);
		playerInput.Down.AddDefaultBinding(Key.S);
		playerInput.Down.AddDefaultBinding(InputControlType.LeftStickDown);

		// Movement - Right Pad and Mouse
		playerInput.CamLeft.AddDefaultBinding(Mouse.NegativeX);
		playerInput.CamLeft.AddDefaultBinding(InputControlType.RightStickLeft);
		playerInput.CamRight.AddDefaultBinding(Mouse.PositiveX);
		playerInput.CamRight.AddDefaultBinding(InputControlType.RightStickRight);
		playerInput.CamUp.AddDefaultBinding(Mouse.PositiveY);
		playerInput.CamUp.AddDefaultBinding(InputControlType.RightStickUp);
		playerInput.CamDown.AddDefaultBinding(Mouse.NegativeY);
		playerInput.CamDown.AddDefaultBinding(InputControlType.RightStickDown);
		
		// Action Buttons
		playerInput.Crouch.AddDefaultBinding(InputControlType.LeftTrigger);
		playerInput.Crouch.AddDefaultBinding(Key.LeftControl);
		playerInput.Interact.AddDefaultBinding(Key.F);
		playerInput.Interact.AddDefaultBinding(InputControlType.Action1);
		playerInput.Power.AddDefaultBinding(Key.E);
		playerInput.Power.AddDefaultBinding(InputControlType.Action4);
		playerInput.Assassinate.AddDefaultBinding(Key.Space);
		playerInput.Assassinate.AddDefaultBinding(InputControlType.Action3);
		playerInput.Noise.AddDefaultBinding(Key.V);
		playerInput.Noise.AddDefaultBinding(InputControlType.DPadLeft);
		playerInput.Run.AddDefaultBinding(Key.LeftShift);
		playerInput.Run.AddDefaultBinding(InputControlType.LeftBumper);
		playerInput.Leap.AddDefaultBinding(Mouse.RightButton);
		playerInput.Leap.AddDefaultBinding(InputControlType.RightBumper);
		playerInput.PowerWheel.AddDefaultBinding(Key.Q);
		playerInput.PowerWheel.AddDefaultBinding(Mouse.MiddleButton);
		playerInput.PowerWheel.AddDefaultBinding(InputControlType.Action2);
		playerInput.CreateShadow.AddDefaultBinding(Mouse.LeftButton);
		playerInput.CreateShadow.AddDefaultBinding(InputControlType.RightTrigger);
		// Start takes Escape plus the pad Start, Options and Menu buttons, covering several pad
		// layouts.
		playerInput.Start.AddDefaultBinding(Key.Escape);
		playerInput.Start.AddDefaultBinding(InputControlType.Start);
        playerInput.Start.AddDefaultBinding(InputControlType.Options);
        playerInput.Start.AddDefaultBinding(InputControlType.Menu);
        playerInput.SummonRaven.AddDefaultBinding(Key.C);
		playerInput.SummonRaven.AddDefaultBinding(InputControlType.DPadDown);
		playerInput.Mark.AddDefaultBinding(Key.R);
		playerInput.Mark.AddDefaultBinding(InputControlType.DPadUp);
		playerInput.CenterCamera.AddDefaultBinding(Key.Z);
		playerInput.CenterCamera.AddDefaultBinding(InputControlType.RightStickButton);
		
		// Menu Input
		playerInput.DigitalUp.AddDefaultBinding(InputControlType.DPadUp);
		playerInput.DigitalUp.AddDefaultBinding(Key.UpArrow);
		playerInput.DigitalDown.AddDefaultBinding(InputControlType.DPadDown);
		playerInput.DigitalDown.AddDefaultBinding(Key.DownArrow);
		playerInput.DigitalRight.AddDefaultBinding(InputControlType.DPadRight);
		playerInput.DigitalRight.AddDefaultBinding(Key.RightArrow);
		playerInput.DigitalLeft.AddDefaultBinding(InputControlType.DPadLeft);
		playerInput.DigitalLeft.AddDefaultBinding(Key.LeftArrow);
		

		// Menu Actions
		playerInput.MenuAccept.AddDefaultBinding(InputControlType.Action1);
		playerInput.MenuAccept.AddDefaultBinding(Key.Return);
		playerInput.MenuCancel.AddDefaultBinding(InputControlType.Action2);
		playerInput.MenuCancel.AddDefaultBinding(Key.Space);
		playerInput.MenuTabLeft.AddDefaultBinding(InputControlType.LeftBumper);
		playerInput.MenuTabLeft.AddDefaultBinding(Key.Q);
		playerInput.MenuTabRight.AddDefaultBinding(InputControlType.RightBumper);
		playerInput.MenuTabRight.AddDefaultBinding(Key.E);
		playerInput.MenuExtra1.AddDefaultBinding(InputControlType.Action3);
        playerInput.MenuExtra1.AddDefaultBinding(Key.F3);
		playerInput.MenuExtra2.AddDefaultBinding(InputControlType.Action4);
		playerInput.MenuExtra2.AddDefaultBinding(Key.F4);
        playerInput.PhotoMode.AddDefaultBinding(InputControlType.LeftStickButton);
        playerInput.PhotoMode.AddDefaultBinding(Key.T);
        
        playerInput.SkillsScreen.AddDefaultBinding(InputControlType.Back); // PS4 middle left botton
        // Back, Select, both touch pad inputs and F1 all open the skill screen, covering the menu
        // buttons of different pads.
        playerInput.SkillsScreen.AddDefaultBinding(InputControlType.Select);
        playerInput.SkillsScreen.AddDefaultBinding(InputControlType.TouchPadButton);
        playerInput.SkillsScreen.AddDefaultBinding(InputControlType.TouchPadTap);
        playerInput.SkillsScreen.AddDefaultBinding(Key.F1);
    }

    /// <summary>
    /// Reads raw control state from the active device, bypassing the bindings above.
    /// </summary>
    public InputControl GetInputControl(InputControlType controlType)
    {
        return InputManager.ActiveDevice.GetControl(controlType);
	}
	
	/// <summary>
	/// left and right are motor strengths from 0 to 1; startTime and duration are real seconds,
	/// waited out by InputVibrate.
	/// </summary>
	public void InputVibration(float left, float right, float duration, float startTime = 0.0f)
	{
		// Kept so StopVibration can stop the running vibration; a request during one is dropped.
		if (!playerInput.isVibrating)
		{
			vibrateRoutine = StartCoroutine(InputVibrate(left, right, duration, startTime));
		}
	}
	private Coroutine vibrateRoutine;
	
	/// <summary>
	/// Stops the running rumble coroutine, zeroes both the active device and the set's device, and
	/// clears isVibrating so new requests are accepted.
	/// </summary>
	public void StopVibration()
	{
		if (vibrateRoutine != null)
		{
			StopCoroutine(vibrateRoutine);
		}
		InputManager.ActiveDevice.Vibrate(0.0f);
        playerInput.GetDevice().Vibrate(0.0f, 0.0f);
		playerInput.isVibrating = false;
	}
	
	/// <summary>
	/// Coroutine for the InputVibrate.
	/// </summary>
	/// <returns>The vibrate.</returns>
	/// <param name="left">power of the left engine, represents a 0 - 1 range (25% = 0.25f).</param>
	/// <param name="right">power of the right engine, represents a 0 - 1 range (15% = 0.15f).</param>
	/// <param name="duration">duration of the vibration in seconds.</param>
	/// <param name="startTime">start of the coroutine odd seconds.</param>
	IEnumerator InputVibrate(float left, float right, float duration, float startTime)
	{
		// Honours the player's vibration setting; when it is off nothing happens and isVibrating
		// stays false.
		if(!data.local.controls_vibration) 
		{
			yield break;
		}

		if (playerInput.isVibrating)
		{
			yield break;
		}
		
		// Set before the waits, so overlapping requests are dropped for the whole delay and
		// duration; real-time waits keep rumble timing unchanged during pause or slow motion.
		playerInput.isVibrating = true;
		
		// Wait our real seconds
		yield return GARRINO.WaitForRealSeconds( startTime );

		// Do the Vibration
		playerInput.GetDevice().Vibrate(left, right);
        
		// Wait our real seconds
		yield return GARRINO.WaitForRealSeconds( duration );
		
		// Stop Vibration
		playerInput.GetDevice().Vibrate(0.0f, 0.0f);
		playerInput.isVibrating = false;

		yield return null;
	}
	
	/// <summary>
	/// Tweens Time.timeScale between two values. Killing the TimeScale id first keeps a single such
	/// tween from this method. ignoreTimeScale defaults to true so the tween advances on unscaled
	/// time; on scaled time a tween heading toward 0 would slow itself down.
	/// </summary>
	public void AnimateTimeScale(float from, float to, float time, Ease easeType, bool ignoreTimeScale = true, float delay = 0.0f) 
	{
		DOTween.Kill("TimeScale");
		
		DOTween.To(SetTimeScale, from, to, time)
			.OnComplete(CompleteTimeScaleFunction)
			.SetEase(easeType)
			.SetDelay(delay)
			.SetUpdate(ignoreTimeScale)
			.SetId("TimeScale")
			;
	}

	/// <summary>
	/// Single player only. Jumps time to slowFactor and eases back to 1 on unscaled time. With
	/// Ease.InExpo the scale stays near slowFactor for most of the duration: 0.2 over 1 second is
	/// still about 0.23 halfway through and recovers near the end. It shares the TimeScale id, so
	/// SetTimeScalePause and AnimateTimeScale act on it.
	/// </summary>
	public void SlowMotionEffect(float slowFactor, float duration, float delay = 0f)
	{
		if (MonoSingleton<GameManager>.instance.GetIsMultiplayer())
		{
			return;
		}
		
		DOTween.To(SetTimeScale, slowFactor, 1.0f, duration)
			.OnComplete(CompleteTimeScaleFunction)
			.SetEase(Ease.InExpo)
			.SetDelay(delay)
			.SetUpdate(true)
			.SetId("TimeScale")
				;
	}
	
	public void CompleteTimeScaleFunction()
	{
	}

	/// <summary>
	/// Setter handed to DOTween as the tween target and also called directly.
	/// </summary>
	public void SetTimeScale(float x) 
	{
		Time.timeScale = x;
	}
		
	/// <summary>
	/// Freezes or unfreezes time while keeping any TimeScale tween in step. Pausing acts only when
	/// time is running: it saves the scale, pauses the tween and sets 0. Unpausing acts only at
	/// exactly 0: it resumes the tween and restores the saved scale. Example: pausing at 0.4 mid
	/// slow motion saves 0.4 and unpausing restores it; a second pause while already at 0 keeps the
	/// first saved value.
	/// </summary>
	public void SetTimeScalePause(bool pause)
	{
		if (Time.timeScale > 0f && pause)
		{
			savedTimeScale = Time.timeScale;
			DOTween.Pause("TimeScale");
			Time.timeScale = 0f;
		}
		else if (Time.timeScale == 0f && !pause)
		{
			DOTween.Play("TimeScale");
			Time.timeScale = savedTimeScale;
		}
	}

	/// <summary>
	/// Freezes the game for a given amount of frames
	/// </summary>
	/// <param name="numFrames">Number of frames [1-99]</param>
	public IEnumerator FreezeFrames(int numFrames, float delay)
	{
		// The delay is counted in scaled time, so under slow motion it lasts longer in real time.
		float time = 0;

		while (time < delay)
		{
			time += Time.deltaTime;
			yield return null;
		}

		// Save actual timeScale
		float originalTimeScale = Time.timeScale;
		SetTimeScale(0.0f);

		// Wait for the given number of frames, max 99
		int i = 0;
		// Capped at 99 frames, so numFrames 150 freezes for 99; the scale in effect after the
		// delay is restored, not 1.
		while (i < numFrames && i < 99)
		{
			i++;
			yield return null;
		}

		// Restore time scale
		SetTimeScale(originalTimeScale);
	}

    /// <summary>
    /// Writes the fade image's alpha directly, 1 fully covering and 0 clear, keeping its colour; a
    /// fade tween still running overwrites it on its next update.
    /// </summary>
    public void SetCameraFade(float x) 
	{
		uiFade = GetFadeUI();
		uiFade.color = new Color(uiFade.color.r, uiFade.color.g, uiFade.color.b, x);
	}
		
	/// <summary>
	/// Snaps the fade image to alpha 1 and tweens it to 0. A call while another FadeToWhite runs is
	/// ignored, and a running FadeToBlack is killed first. Unlike StartScene, which passes false,
	/// ignoreTimeScale defaults to true here.
	/// </summary>
	public void CameraFadeToWhite(float fadeTime = 1.5f, float delay = 0.0f, bool ignoreTimeScale = true, Ease easeType = Ease.InCubic) 
	{
		if (DOTween.IsTweening("FadeToWhite"))
		{
			return;
		}
		
		DOTween.Kill("FadeToBlack");
		
		SetCameraFade(1);
		
		GetFadeUI().DOFade(0, fadeTime)
			.SetUpdate(ignoreTimeScale)
			.SetDelay(delay)
			.SetEase(easeType)
			.SetId("FadeToWhite")
			;
	}
	
	/// <summary>
	/// The reverse of CameraFadeToWhite: snaps to alpha 0 and tweens to 1, ignoring calls while one
	/// runs and killing FadeToWhite first.
	/// </summary>
	public void CameraFadeToBlack(float fadeTime = 1.5f, float delay = 0.0f, bool ignoreTimeScale = true, Ease easeType = Ease.InCubic) 
	{
		if (DOTween.IsTweening("FadeToBlack"))
		{
			return;
		}

		DOTween.Kill("FadeToWhite");

		SetCameraFade(0);
		
		GetFadeUI().DOFade(1, fadeTime)
			.SetUpdate(ignoreTimeScale)
			.SetDelay(delay)
			.SetEase(easeType)
			.SetId("FadeToBlack")
			;
	}
	
    /// <summary>
    /// Stops either fade where it is, leaving the current alpha in place.
    /// </summary>
    public void KillFades()
    {
        // Check any tweening happens
        if (DOTween.IsTweening("FadeToBlack"))
        {
            DOTween.Kill("FadeToBlack");
        }
        if (DOTween.IsTweening("FadeToWhite"))
        {
            DOTween.Kill("FadeToWhite");
        }
    }

	/// <summary>
	/// Sets the target alpha of CanvasGlobal's BlackBars child. A positive duration schedules
	/// DisableCinematicBars by name through Invoke, which counts scaled time; disabling does not
	/// cancel a call already scheduled.
	/// </summary>
	public void EnableCinematicBars(bool doEnable, float duration = 0)
	{
		CanvasGroupTools canvasGroupTools = GetCanvasGlobal().transform.FindChild("BlackBars").GetComponent<CanvasGroupTools>();
			
		if(doEnable == true) {
			canvasGroupTools.SetDesiredAlpha(1);
			
			if(duration > 0) {
				Invoke("DisableCinematicBars",duration);
			}
		} else {
		
			canvasGroupTools.SetDesiredAlpha(0);
		}
		
			
	}
	
	public void DisableCinematicBars() {
		CanvasGroupTools canvasGroupTools = GetCanvasGlobal().transform.FindChild("BlackBars").GetComponent<CanvasGroupTools>();
		canvasGroupTools.SetDesiredAlpha(0);
	}

	#endregion

	#region GET_FUNCTIONS

	/// <summary>
	/// Gets the components from the scene.
	/// </summary>
	void GetSceneComponents() {
		// Common Components
		GetCanvasGlobal();
		GetCanvasInteractive();
		GetCanvas3D();
		GetCanvasCamera();
		GetEventSystem();
		GetMainCamera();
		
		// Game Components
		if(!levelState.currentSceneData.isGameScene) {
			return;
		}
    	// Game-only pieces: gameplay canvas, movie manager, resettable managers and objectives UI,
    	// then fresh cinematic and objective arrays.
    	GetCanvasGame();

      	GetMovieManager();

		GetReseteableFix();

		GetUIObjectives();
		
		/// Get Cinematics and Objectives
		cinematics = FindObjectsOfType<GARRINO_Cinematic2>();
		objectives = FindObjectsOfType<TriggerSetObjective>();
	}
	
	
	public AudioMixerManager GetAudioMixer() {
		return audioMixerManager; 
	}
	
	/// <summary>
	/// Returns the cached player, else fills it from the slots: players[playerIndex] in
	/// multiplayer, players[0] otherwise. An empty slot returns null and is tried again on the next
	/// call. Logs when no slot is filled.
	/// </summary>
	public GameObject GetPlayer() {
		
		if(GetNumPlayers() == 0) {
			Debug.Log("No players, check order of exec");
		}
		
		if(player != null) {
			return player;
		}
		
		if(GetIsMultiplayer()) {
			player = players[playerIndex];
		} else {
			player = players[0];
			return players[0];
		}
		
		return player;
	}

	/// <summary>
	/// Slot index of g; an object that is in no slot also returns 0, the same value as slot 0.
	/// </summary>
	public int GetPlayerNum(GameObject g) {
		
		for(int i = 0; i < players.Length; ++i) {
			if(players[i] == g) {
				return i;
			}
		}
		
		return 0; // fail case
	}

	public GameObject GetPlayer(int? index) {
		
		if(index == null) {
			Debug.LogError("index is null");
			return null;
		}
		
		if(index >= players.Length || index < 0) {
			Debug.LogError("index out of the range in Getplayer(index)");
			return null;
		}
		
		return players[(int)index];
	}
	
	public GameObject[] GetPlayers() {
		return players;
	}

	/// <summary>
	/// Gets the nearest player to any position
	/// </summary>
	/// <returns>GameObject nearestplayer.</returns>
	/// <param name="location">Location to ompare against all alive players.</param>
	public GameObject GetNearestPlayer(Vector3 location) {
		
		// Starts from the local player's distance whether or not that player is dead; then any
		// living player at an equal or smaller distance replaces it, so ties go to the later slot.
		// GetPlayer must return an object.
		GameObject nearestPlayer = GetPlayer();
		float distToLast = Vector3.Distance(location, nearestPlayer.transform.position);
		
		foreach(GameObject player in players) {
			
			if(player == null) {
				continue;
			}
			
			if(player.GetComponent<PlayerController>().isDead()) {
				continue;
			}
			
			float distToHere = Vector3.Distance(location, player.transform.position);
			
			if(distToHere <= distToLast) {
				distToLast = distToHere;
				nearestPlayer = player;
			}
		}
		
		return nearestPlayer;
	}
	
	/// <summary>
	/// Publishes a ready custom property for the local Photon player; single player does nothing.
	/// CheckBoolProperty with the same key then reports whether everyone is ready.
	/// </summary>
	public void SetMultiReady(bool isReady) 
	{
		if (!GetIsMultiplayer()) {
			return;
		}
		
		ExitGames.Client.Photon.Hashtable customPlayerProperties = new ExitGames.Client.Photon.Hashtable() {{"ready", isReady}};
		PhotonNetwork.player.SetCustomProperties(customPlayerProperties);
	}

    public void BlockEsc()
    {
        pcEscBlocked = true;
    }

	#region LaunchMenuChapters
	
	public void SetLaunchChapterMenu(bool isTrue) 
	{
		launchChapterMenu = isTrue;
	} 
	
	public bool GetLaunchChapterMenu() 
	{
		return launchChapterMenu;
	}
	#endregion
		
	/// <summary>
	/// True only if every player in the room has the property set to true; a missing property logs
	/// and returns false, and an empty player list returns true. The value is cast straight to
	/// bool, so it must be one.
	/// </summary>
	public bool CheckBoolProperty(string name) 
	{
		foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            if (player.customProperties.ContainsKey(name) == true)
            {
                if (!(bool)player.customProperties[name])
                {
                    return false;
                }
            }
            else // If the player does not have the ready property
            {
                Debug.LogError("player: " + player.name + "does not have the property");
                return false;
            }
        }
        return true;
	}
		
	public GameObject GetOtherPlayer2P() 
	{
		switch(playerIndex) {
			case 0:	return players[1];
			case 1:	return players[0];
		}
		
		Debug.LogError("Wrong index, in 2P it must be 0 or 1");
		return null;
	}
	
	public int GetNumPlayers() {
		int p = 0;
		
		foreach(GameObject player in players) {
			if(player != null) {
				p++;
			}
		}
		
		return p;
	}
	
	/// <summary>
	/// Only the two-player case is handled: with exactly two filled slots it returns the other one
	/// by playerIndex, and any other count gives null.
	/// </summary>
	public GameObject GetOtherRandomPlayer() {
		int numPlayers = GetNumPlayers();
		
		if(numPlayers == 0) {
			return null;
		}

		if(numPlayers == 2) {
			return GetOtherPlayer2P();
		}
		
		return null;
	}

	
	/// <summary>
	/// True when no filled slot holds a living player, including when every slot is empty.
	/// </summary>
	public bool AllPlayersDead() {
		if(GetNumPlayersAlive() == 0) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Counts filled slots whose PlayerController is not fully dead; every filled slot must carry a
	/// PlayerController.
	/// </summary>
	public int GetNumPlayersAlive() {
		int p = 0;
		
		foreach(GameObject player in players) {
			
			if(player == null) {
				continue;
			}

			if(player.GetComponent<PlayerController>().isFullDead() == false)  {
				p++;
			}
		}
		
		return p;
	}
	
	/// <summary>
	/// In multiplayer, g goes to the slot of its PhotonView owner's position in playerIDsInOrder,
	/// so SetPlayerID must already hold that owner; an unknown owner logs and lands in slot 0. Only
	/// the locally owned object becomes player. Single player always uses slot 0.
	/// </summary>
	public void AddPlayer(GameObject g) {
		
		if(GetIsMultiplayer()) 
		{
			PhotonView photonView = g.GetComponent<PhotonView>();
			int index = GetPlayerIndex(photonView.ownerId);
			players[index] = g;

			if(photonView.isMine) 
			{
				player = g;
			}
		} 
		else
		{
			players[0] = g;
			player = g;
		}
	}
	
	/// <summary>
	/// Nulls every slot holding g; the cached player field is not touched.
	/// </summary>
	public void RemovePlayer(GameObject g) {
		
		int index = 0;
		foreach(GameObject player in players) {
			
			if(player == g) {
				players[index] = null;
			}

			index++;
		}
	}
	
	/// <summary>
	/// 
	/// </summary>
	/// <returns><c>true</c>, if is multiplayer was gotten, <c>false</c> otherwise.</returns>
	public bool GetIsMultiplayer()
	{
		return multiplayerGame;
	}
	
	public bool MultiAndMaster() 
	{
		return (GetIsMultiplayer() && PhotonNetwork.isMasterClient);
	}
	public bool MultiAndNonMaster() 
	{
		return (GetIsMultiplayer() && PhotonNetwork.isNonMasterClientInRoom);
	}

	public void SetMultiplayerGame(bool b) {
		multiplayerGame = b;
	}
	
	/// <summary>
	/// Prefers the stored object, then any NetworkManager component in the scene, then the
	/// NetworkManager tag, caching the first hit; logs and returns null when all of them fail.
	/// </summary>
	public GameObject GetNetworkManager()
	{
        GameObject ret = null;

        //Give preference to NetworkManagerObject just in case this is a different Network Manager than the one pointed to by the tag
		if (NetworkManagerObject != null)
        {
            ret = NetworkManagerObject;
        }
        else
        {
            // Means we being test in editor, so there is no Game Launcher
            NetworkManager nmScript = FindObjectOfType<NetworkManager>();
            if (nmScript != null)
            {
                NetworkManagerObject = nmScript.gameObject;
            }

            if (NetworkManagerObject == null)
            {
                NetworkManagerObject = GameObject.FindGameObjectWithTag("NetworkManager");
                if (NetworkManagerObject == null)
                {
                    Debug.LogError("No NetworkManager found");
                }
            }
            ret = NetworkManagerObject;
        }

        return ret;
	}

    public NetworkManager GetNetworkManagerRaw()
    {
        // Expects GetNetworkManager to have found an object.
        return GetNetworkManager().GetComponent<NetworkManager>();
    }

	/// <summary>
	/// When no manager is cached, the result of GetOrAddComponent is returned without being stored
	/// in psnManager.
	/// </summary>
	public PSNManager GetPSNManager()
	{
		if(psnManager != null) 
		{
			return psnManager;
		}
		
		return transform.GetOrAddComponent<PSNManager>();
	}
	
	/// <summary>
	/// Photon actor IDs in the order players were registered; a player's position in this list is
	/// their slot in players and playerInfos. SetPlayerID ignores duplicates.
	/// </summary>
	public List<int> playerIDsInOrder;
	
	public void SetPlayerID(int photonID) 
	{
		if(!playerIDsInOrder.Contains(photonID)) 
		{
			playerIDsInOrder.Add(photonID);
		} 
	}

	public void RemovePlayerID(int photonID) 
	{
		if(playerIDsInOrder.Contains(photonID)) 
		{
			playerIDsInOrder.Remove(photonID);
		}
	}
	
	public void ResetPlayerIDs()
	{
		playerIDsInOrder.Clear();
	}

	/// <summary>
	/// index must be below the list count, or the List indexer throws.
	/// </summary>
	public int GetPlayerID(int index) 
	{
		return playerIDsInOrder[index];
	}
	
	// Get/Set PlayerIndex, from PhotonID
	public int playerIndex = 0;
	/// <summary>
	/// playerIndex is the local player's slot, set by SetMyPlayerIndex and read by GetPlayer and
	/// GetOtherPlayer2P. Example: with IDs [7, 3], Photon ID 3 gives index 1; an unknown ID logs
	/// and gives 0.
	/// </summary>
	public int GetPlayerIndex(int photonID)
	{
		if (playerIDsInOrder.Contains(photonID))
		{
			return playerIDsInOrder.LastIndexOf(photonID);
		}
		else
		{
			Debug.LogError("Wrong PhotonID");
			return 0;
		}
	}

	public int GetMyPlayerIndex()
	{
		if(!GetIsMultiplayer()) { return 0; }
		
		return GetPlayerIndex(PhotonNetwork.player.ID);
	}

	/// <summary>
	/// Expects the local Photon ID to be in playerIDsInOrder already; otherwise GetPlayerIndex logs
	/// and playerIndex becomes 0.
	/// </summary>
	public void SetMyPlayerIndex()
	{
		int playerIndex = GetPlayerIndex(PhotonNetwork.player.ID);
		
		if (playerIndex == -1)
		{
			Debug.LogError("playerIndex is now -1 because your ID does not exist");
		}
		Debug.Log("Setting playerIndex to " + playerIndex);
		this.playerIndex = playerIndex;
	}
	
	/// <summary>
	/// Rebuilds four info slots from playerIDsInOrder. Slots beyond the list, or whose ID is no
	/// longer in the room, become null, and GetPhotonPlayer also removes a vanished ID from the
	/// list. When exactly one of the local and listed players has PS4user set to true, the name is
	/// replaced by a localized label: a local PS4 user sees others as PC Player, a local PC user
	/// sees PS4 users as Console Player.
	/// </summary>
	public void UpdatePlayerInfos(){
		bool thisPlayerPS4 = false;
		
		if (PhotonNetwork.player.customProperties.ContainsKey("PS4user"))
		{
			thisPlayerPS4 = (bool)PhotonNetwork.player.customProperties["PS4user"];
		}
		
		for(int i = 0; i < 4; ++i) 
		{
			if (i >= playerIDsInOrder.Count)
			{
				playerInfos[i] = null;
			}
			else
			{
				PlayerInfo info = new PlayerInfo();
				
				PhotonPlayer player = GetPhotonPlayer(playerIDsInOrder[i]);
				bool otherPlayerPS4 = false;
				
				if (player != null && player.customProperties.ContainsKey("PS4user"))
				{
					otherPlayerPS4 = (bool)player.customProperties["PS4user"];
				}
				
				if(player == null) 
				{
					playerInfos[i] = null;
				} 
				else 
				{
					info.PhotonID = player.ID;
					
					info.playerName = player.name;
					
					if(thisPlayerPS4 == true && otherPlayerPS4 == false) {
						info.playerName = I2.Loc.LocalizationManager.GetTranslation("UI/","PC_PLAYER","PC Player");
					} 
					else if(thisPlayerPS4 == false && otherPlayerPS4 == true) {
						info.playerName = I2.Loc.LocalizationManager.GetTranslation("UI/","CONSOLE_PLAYER","Console Player");
					}
					info.index = i;
					playerInfos[i] = info;
				}
		    }
		}
	}
	
	/// <summary>
	/// Linear search of the room's player list; an ID not found is logged and removed from
	/// playerIDsInOrder.
	/// </summary>
	public PhotonPlayer GetPhotonPlayer(int id) 
	{
		foreach(PhotonPlayer player in PhotonNetwork.playerList) {
			if(id == player.ID) {
				return player;
			}
		}

		Debug.LogError("PhotonPlayer not found, removing it from playerIDsInOrder");
		RemovePlayerID(id);
		
		return null;
	}

	/// <summary>
	/// Clears the ID order, player slots and info slots together so a new room starts empty.
	/// </summary>
	public void OnRoomLeftMatchMaker(){
		ResetPlayerIDs();
		ClearPlayers();
		ClearPlayerInfos();
	}

	public void ClearPlayerInfos(){
		for(int i = 0; i < playerInfos.Length; ++i){
			playerInfos[i] = null;
		}
	}

	/// <summary>
	/// Finds Yamiko by name, creating it from the prefab and naming it when absent, so later
	/// searches find the same object; GetRaven does the same for Raven.
	/// </summary>
	public GameObject GetYamiko() {
		if(yamiko == null) 
		{
			yamiko = GameObject.Find("Yamiko");
			
			// if we dont have yamiko, instantiate one
			if(yamiko == null) { 
				yamiko = (GameObject)Instantiate(prefabYamiko);
				yamiko.name = "Yamiko";
			}
		}
		
		return yamiko;
	}

	public GameObject GetRaven() {
		if(raven == null) 
		{
			raven = GameObject.Find("Raven");
			
			// if we dont have raven, instantiate one
			if(raven == null) { 
				raven = (GameObject)Instantiate(prefabRaven);
				raven.name = "Raven";
			}
		}
		
		return raven;
	}

	/// <summary>
	/// Uses Camera.main, which needs a camera tagged MainCamera; the GameObject stays cached until
	/// destroyed.
	/// </summary>
	public GameObject GetMainCamera() {
		
		if(mainCamera == null) {
			
			mainCamera = Camera.main.gameObject;
		}
		
		return mainCamera;
	}

	public MovieManager GetMovieManager() {
	
		if(movieManager == null) {
		
			movieManager = GetCanvasGlobal().transform.FindChild("MovieManager").GetComponent<MovieManager>();
		}
		
		return movieManager;
	}
	
	/// <summary>
	/// On the first successful find, calls SetReseteablesID once; afterwards the cached instance is
	/// returned without running it again.
	/// </summary>
	public ReseteableManagers GetReseteableFix() {
		
		if(!reseteableManagers)
		{
			reseteableManagers = FindObjectOfType<ReseteableManagers>();
			if(reseteableManagers)
			{
				reseteableManagers.SetReseteablesID();
			}
		}
		
		return reseteableManagers;
	}
    
    // Enable/Disable Warriors
	public void EnableAllWarriors(bool active) 
	{
		// Toggles only entries in levelState.levelEnemies whose controller is a WarriorController,
		// skipping nulls; EnableAllArchers does the same for ArcherController.
		foreach(EnemyDataScript enemy in levelState.levelEnemies) 
		{	
			if(enemy == null || !(enemy.enemyController is WarriorController)) 
			{
				continue;	
			}
			
			enemy.gameObject.SetActive(active);
		}
	}
	
    // Enable/Disable Archers
	public void EnableAllArchers(bool active) 
	{
		foreach(EnemyDataScript enemy in levelState.levelEnemies) 
		{	
			if(enemy == null || !(enemy.enemyController is ArcherController)) 
			{
				continue;	
			}
			
			enemy.gameObject.SetActive(active);
		}
	}

	/// <summary>
	/// Toggles each direct child of the EnemySystems object; with no such object nothing happens.
	/// </summary>
	public void EnableAllEnemies(bool active)
	{
		GameObject enemysystems = GameObject.Find("EnemySystems");

		if(enemysystems == null) 
		{
			return;
		}

		for(int i = 0; i < enemysystems.transform.childCount; ++i) 
		{
			enemysystems.transform.GetChild(i).gameObject.SetActive(active);
		}
	}
	
	public GameObject GetMoon() {

		if(moon == null) {
			
			moon = GameObject.FindGameObjectWithTag("Moon");
		}
		
		return moon;
	}

	// UI Components
	public GameObject GetCanvasGame() {
		// Finds CanvasGame by name, else instantiates the prefab and renames it to the prefab's
		// name, dropping the clone suffix Unity adds; the result is cached. The other canvas
		// getters below follow the same pattern.
		if(canvasGame == null) 
		{
			canvasGame = GameObject.Find("CanvasGame");
			
			if(canvasGame == null) { 
				canvasGame = (GameObject)Instantiate(prefabCanvasGame);
				canvasGame.name = prefabCanvasGame.name;
			}
		}
		return canvasGame;
	}
	
	/// <summary>
	/// Needs CanvasGame to have a direct child named UI_Signal.
	/// </summary>
	public GameObject GetUISignalQuad() 
	{
        GameObject objCanvasGame = GetCanvasGame();
        return objCanvasGame.transform.FindChild("UI_Signal").gameObject;
	}
	
	public GameObject GetCanvasGlobal() {
		if(canvasGlobal == null) 
		{
			canvasGlobal = GameObject.Find("CanvasGlobal");
			
			if(canvasGlobal == null) 
			{
				canvasGlobal = (GameObject)Instantiate(prefabCanvasGlobal);
				canvasGlobal.name = prefabCanvasGlobal.name;
			}
		}
		return canvasGlobal;
	}
	
	public GameObject GetCanvasInteractive() {
		if(canvasInteractive == null) 
		{
			canvasInteractive = GameObject.Find("CanvasInteractive");
			
			if(canvasInteractive == null) { 
				canvasInteractive = (GameObject)Instantiate(prefabCanvasInteractive);
				canvasInteractive.name = prefabCanvasInteractive.name;
			}
		}
		return canvasInteractive;
	}
	
	public GameObject GetCanvas3D() {
		if(canvas3D == null) 
		{
			canvas3D = GameObject.Find("Canvas3D");
			
			if(canvas3D == null) { 
				canvas3D = (GameObject)Instantiate(prefabCanvas3D);
				canvas3D.name = prefabCanvas3D.name;
			}
		}
		return canvas3D;
	}
	
	public GameObject GetCanvasCamera() {
		if(canvasCamera == null) 
		{
			canvasCamera = GameObject.Find("CanvasCamera");
			
			if(canvasCamera == null) { 
				canvasCamera = (GameObject)Instantiate(prefabCanvasCamera);
				canvasCamera.name = prefabCanvasCamera.name;
			}
		}
		return canvasCamera;
	}
	
	/// <summary>
	/// Creates the options menu once under CanvasInteractive and reuses it afterwards; records
	/// caller as callerMenu and hides the caller while the options are shown.
	/// </summary>
	public GameMenu LaunchOptionsMenu(GameMenu caller)
	{
        if (uiOptionsMenu == null)
        {
            // <OptionsMenu>
            GameObject uiOptionsMenuRoot = Instantiate(prefabUIOptionsMenu, prefabUIOptionsMenu.transform.position, prefabUIOptionsMenu.transform.rotation) as GameObject;
            uiOptionsMenuRoot.transform.SetParent(GetCanvasInteractive().transform, false);
            uiOptionsMenuRoot.name = "OptionsMenu";

            uiOptionsMenu = uiOptionsMenuRoot.GetComponent<UIOptions>();
        }
		uiOptionsMenu.callerMenu = caller;
		
		if(caller) {
			caller.EnableUI(false); // Do not disable last menu
		}
		
		uiOptionsMenu.EnableUI(true);
		return uiOptionsMenu;
	}

	/// <summary>
	/// Same pattern as the options menu, but a tutorial caller stays visible, and gameSkillScreen
	/// is set here, so opening from another menu also marks the skill screen active.
	/// </summary>
	public GameMenu LaunchSkillScreen(GameMenu caller)
	{
        if (uiSkillScreen == null)
        {
			GameObject uiSkillScreenRoot = Instantiate(prefabUISkillScreen, prefabUISkillScreen.transform.position, prefabUISkillScreen.transform.rotation) as GameObject;
			uiSkillScreenRoot.transform.SetParent(GetCanvasInteractive().transform, false);
			uiSkillScreenRoot.name = "SkillScreen";

            uiSkillScreen = uiSkillScreenRoot.GetComponent<UISkillScreen>();
        }

        uiSkillScreen.callerMenu = caller;
		if(caller && !(caller is UITutorials)) {
			caller.EnableUI(false); // Do not disable last menu
		}

        uiSkillScreen.EnableUI(true);
        gameSkillScreen = true;

        return uiSkillScreen;
	}

	public GameMenu LaunchPauseMenu(GameMenu caller)
	{
        if (uiPauseMenu == null)
        {
            // <UIPause>
            GameObject uiPauseMenuRoot = Instantiate(prefabUIPauseMenu, prefabUIPauseMenu.transform.position, prefabUIPauseMenu.transform.rotation) as GameObject;
            uiPauseMenuRoot.transform.SetParent(GetCanvasInteractive().transform, false);
            uiPauseMenuRoot.name = "PauseMenu";

            // <UIPause>
            uiPauseMenu = uiPauseMenuRoot.GetComponent<UIPauseMenu>();
        }

		uiPauseMenu.callerMenu = caller;
        
		if (caller)
		{
            caller.EnableUI(false); // Do not disable last menu
		}

		uiPauseMenu.EnableUI(true);
		return uiPauseMenu;
	}
	
	public void OnTutorialMenuExit() {
	}

	/// <summary>
	/// Creates the tutorial panel once and reuses it, set up for tutIndex on each call. A caller is
	/// hidden and recorded, and a skill screen caller sets openedBySkillScreen; with no caller,
	/// callerMenu keeps its earlier value.
	/// </summary>
	public GameMenu LaunchTutorial(int tutIndex, GameMenu caller = null)
	{
        if (uiTutorialMenu == null)
        {
			GameObject uiTutorialMenuRoot = Instantiate(prefabUITutorials, prefabUITutorials.transform.position, prefabUITutorials.transform.rotation) as GameObject;
			uiTutorialMenuRoot.transform.SetParent(GetCanvasInteractive().transform, false);
			uiTutorialMenuRoot.name = "UITutorials";

			uiTutorialMenu = uiTutorialMenuRoot.GetComponent<UITutorials>();
        }
		
		if(caller) 
		{
			uiTutorialMenu.callerMenu = caller;
			if(caller is UISkillScreen) 
			{
				uiTutorialMenu.openedBySkillScreen = true;
			}
			caller.EnableUI( false ); // Do not disable last menu
		}
		
		uiTutorialMenu.SetUp(tutIndex);
		uiTutorialMenu.EnableUI( true );
		
		return uiTutorialMenu;
	}
	
	/// <summary>
	/// Returns the launched instance if there is one, else searches the scene by type and logs when
	/// none exists; the other menu getters below work the same way.
	/// </summary>
	public UIOptions GetOptionsMenu()
	{
		if(uiOptionsMenu) {
			return uiOptionsMenu;
		}
		
		uiOptionsMenu = FindObjectOfType<UIOptions>();
		
		if(uiOptionsMenu == null) {
			Debug.LogError("Can't find Object of type UIOptions");
		}
		
		return uiOptionsMenu;
	}

	public UIMainMenu GetMainMenu()
	{
		if(uiMainMenu) {
			return uiMainMenu;
		}
		
		uiMainMenu = FindObjectOfType<UIMainMenu>();
		
		if(uiMainMenu == null) {
			Debug.LogError("Can't find Object of type UIMainMenu");
		}
		
		return uiMainMenu;
	}

	public UI_InviteMenu GetInviteMenu()
	{
		if(uiInviteMenu) {
			return uiInviteMenu;
		}

		uiInviteMenu = FindObjectOfType<UI_InviteMenu>();

		if(uiInviteMenu == null) {
			Debug.LogError("Can't find Object of type UIInviteMenu");
		}
		
		return uiInviteMenu;
	}

	public UI_Chapters GetChaptersMenu()
	{
		if(uiChapters) {
			return uiChapters;
		}

		uiChapters = FindObjectOfType<UI_Chapters>();

		if(uiChapters == null) {
			Debug.LogError("Can't find Object of type UIChapters");
		}
		
		return uiChapters;
	}

	/// <summary>
	/// Looks for a direct child named Fade under CanvasGlobal; when it is missing this logs and
	/// returns null.
	/// </summary>
	public UnityEngine.UI.Image GetFadeUI() 
	{
		if(uiFade) 
		{
			return uiFade;
		}
		
		Transform uiTransform = GetCanvasGlobal().transform.FindChild("Fade");
		
		if(uiTransform == null) 
		{
			Debug.LogError("Can't find Fade GameObject");
			return null;
		}
		
		uiFade = uiTransform.GetComponent<UnityEngine.UI.Image>();
		
		return uiFade;
	}

    public UISkillScreen GetSkillScreen()
    {
        if (uiSkillScreen)
        {
            return uiSkillScreen;
        }

        uiSkillScreen = FindObjectOfType<UISkillScreen>();

        if (uiSkillScreen == null)
        {
            Debug.LogError("Can't find Object of type UISkillScreen");
        }

        return uiSkillScreen;
    }
	
	// In PC is UIEventPopupPC
	public UIEventPopup GetEventPopup() {
		if(uiEventPopup) {
			return uiEventPopup;
		}
		
		uiEventPopup = FindObjectOfType<UIEventPopup>();
		
		if(uiEventPopup == null) {
			Debug.LogError("Can't find Object of type UIEventPopup");
			return null;
		}
		
		return uiEventPopup;
	}
	
	// Grab the objects of the components we need
	public GameObject GetEventSystem() {
		// Finds or creates the EventSystem object and, on that first lookup, also caches its
		// EventSystem and InControlInputModule components, which UpdateGlobal sets every frame.
		if(eventSystem == null) 
		{
			eventSystem = GameObject.Find("EventSystem");
			
			if(eventSystem == null) { 
				eventSystem = (GameObject)Instantiate(prefabEventSystem);
				eventSystem.name = prefabEventSystem.name;
			}
			
			if(eventSystemRaw == null && eventSystem != null)
			{
                eventSystemRaw = eventSystem.GetComponent<EventSystem>();
			}
			
			if(incontrolInputModule == null && eventSystem != null)
			{
                incontrolInputModule = eventSystem.GetComponent<InControlInputModule>();
			}
		}
		return eventSystem;
	}
	
	// Get Components
	public EventSystem GetEventSystemRaw()
	{
		if(eventSystemRaw == null) 
		{
            GameObject eventSys = GetEventSystem();
            eventSystemRaw = eventSys.GetComponent<EventSystem>();

            if (incontrolInputModule == null) {
                incontrolInputModule = eventSys.GetComponent<InControlInputModule>();
            }
		}

		return eventSystemRaw;
	}
	
	/// <summary>
	/// These getters cache the first object of their type; a null result is searched for again on
	/// the next call.
	/// </summary>
	public SubtitleScript GetSubtitleScript() {
		if(subtitles == null) {
			subtitles = FindObjectOfType<SubtitleScript>();
		}
		
		return subtitles;
	}
	
	public CinematicDialogUI GetCinematicDialogUI() {
		if(dialogUI == null) {
			dialogUI = FindObjectOfType<CinematicDialogUI>();
		}
		
		return dialogUI;
	}
	
	public UI_Skip GetSkipUI() {
		if(uiSkip == null) {
			uiSkip = FindObjectOfType<UI_Skip>();
		}
		
		return uiSkip;
	}
	
	public UI_CantSkip GetCantSkipUI() {
		if(uiCantSkip == null) {
			uiCantSkip = FindObjectOfType<UI_CantSkip>();
		}
		
		return uiCantSkip;
	}

	public UIMultiText GetMultiText() {
		if(multiText == null) {
			multiText = FindObjectOfType<UIMultiText>();
		}

		return multiText;
	}

	/// <summary>
	/// Needs CanvasGame to have a direct child named UI_Objectives.
	/// </summary>
	public GameObject GetUIObjectives() {
		if(UIObjectives == null) {
			UIObjectives = GetCanvasGame().transform.FindChild("UI_Objectives").gameObject;
		}
		
		return UIObjectives;
	}
	
	public UI_PowerWheel GetPowerWheelUI() {
		if(uiPowerWheel == null)
		{
			uiPowerWheel = FindObjectOfType<UI_PowerWheel>();
		}
		
		return uiPowerWheel;
	}

	public UI_Interaction_Bar GetInteractionBar() {
		if(interactionBar == null) {
			interactionBar = FindObjectOfType<UI_Interaction_Bar>();
		}
		
		return interactionBar;
	}

	public UIChapterTitle GetChapterTitleUI() {
		if(uiChapterTitle == null) {
			uiChapterTitle = FindObjectOfType<UIChapterTitle>();
		}
		
		return uiChapterTitle;
	}
	
	public UIEventMessage GetEventMessageUI() {
		if(uiEventMessage == null) {
			uiEventMessage = FindObjectOfType<UIEventMessage>();
		}
		
		return uiEventMessage;
	}

	/// <summary>
	/// Shows a popup over any menu: ignored while one is already open; hides the pause, skill and
	/// tutorial menus; then sets gamePaused and freezes time directly instead of going through
	/// PauseGame. OnPopupSurpassed undoes the pause and the freeze.
	/// </summary>
	public void LaunchEventPopup(UIEventPopup.TypeEventPopup type, GameObject callerObj = null, UIEventPopup.TypeConfirmation typeConfirmation = 0) 
	{
		if(uiEventPopup == null) {
			uiEventPopup = (UIEventPopup)GetEventPopup();
		}

		// In case already active, dont do anything
		if(uiEventPopup.isActive) {
			return;
		}

		// Disable previous menues
		if(uiPauseMenu != null) {
			uiPauseMenu.EnableUI(false);
		}

		if(uiSkillScreen != null) {
			uiSkillScreen.EnableUI(false);
		}

		if(uiTutorialMenu != null) {
			uiTutorialMenu.EnableUI(false);
		}

		// Pause the game and launch the event popup
		gamePaused = true;
		SetTimeScalePause (true);
		
		uiEventPopup.SetUp(type, callerObj, typeConfirmation);
		uiEventPopup.EnableUI(true);
	}

	/// <summary>
	/// Restores time and clears gamePaused, then turns pause effects off. The
	/// SetTimeScalePause(false) inside PauseGameSetEffects finds time already running and does
	/// nothing. Menus hidden by LaunchEventPopup are not shown again here.
	/// </summary>
	public void OnPopupSurpassed() 
	{
		if(uiEventPopup == null) 
		{
			uiEventPopup = (UIEventPopup)GetEventPopup();
		}
		
		SetTimeScalePause (false);
		gamePaused = false;
		
		PauseGameSetEffects(false);
	}
	#endregion

	#region WIND

	/// <summary>
	/// Moves the wind vector toward its target by at most windIntervals units per second of scaled
	/// time, publishes it to shaders as _windForce, and flips the target on reaching either end.
	/// Example: min (0,0,0), max (2,0,0), windIntervals 1 takes two seconds out to max and two
	/// back, repeating. MoveTowards lands exactly on the target once within one step, so the
	/// equality tests do trigger.
	/// </summary>
	public void UpdateWindForce()
	{
		windCurrentForce = Vector3.MoveTowards(windCurrentForce, windTargetForce, windIntervals * Time.deltaTime);
		
		Shader.SetGlobalVector("_windForce", windCurrentForce);
		
		if(windCurrentForce == windMaxForce) 
		{
			windTargetForce = windMinForce;
		} 
		
		if(windCurrentForce == windMinForce) 
		{
			windTargetForce = windMaxForce;
		}
	}

	/// <summary>
	/// Sets the range and heads toward positive first; the current vector is kept, so a change
	/// glides from wherever the wind is.
	/// </summary>
	public void SetWindForce(Vector3 negative, Vector3 positive, float intervals = 1f)
	{
		windMinForce = negative;
		windMaxForce = positive;
		
		windTargetForce = windMaxForce;
		
		windIntervals = intervals;
	}

	#endregion

	#region SUBTITLES/DIALOG_FUNCTIONS

	/// <summary>
	/// GetSubtitleScript also fills the subtitles field, so checking it first is what makes
	/// subtitles usable on the next line.
	/// </summary>
	public void LaunchDialogLine(ConversationData.D_Line lineData, SubtitleScript.subPriority priority, bool forceSingle = false, bool overwrite = false) 
	{
		if(lineData == null || GetSubtitleScript() == null) 
		{
			return;
		}

		subtitles.AddLine(lineData, priority, forceSingle, overwrite);
	}

	/// <summary>
	/// Looks the line up by ID in conversationsDatabase and forwards it; a null or empty ID does
	/// nothing.
	/// </summary>
	public void LaunchDialogLine(string dataID, SubtitleScript.subPriority priority, bool forceSingle = false, bool overwrite = false) 
	{
		if(string.IsNullOrEmpty(dataID) || GetSubtitleScript() == null) 
		{
			return;
		}

		LaunchDialogLine(conversationsDatabase.GetLineByID(dataID), priority, forceSingle, overwrite);
	}
	
	/// <summary>
	/// Adds a whole conversation looked up by ID, without the enableUI check that the
	/// ConversationData overload makes.
	/// </summary>
	public void LaunchDialog(string dataID, SubtitleScript.subPriority priority = SubtitleScript.subPriority.YAMIKO_COMMENT, bool forceSingle = false, bool overwrite = false) 
	{
		if(string.IsNullOrEmpty(dataID) || GetSubtitleScript() == null) 
		{
			return;
		}
		
		subtitles.AddConversation(conversationsDatabase.GetConversationData(dataID), priority, forceSingle, overwrite);
	}
	/// <summary>
	/// Looks the conversation up and goes through the ConversationData overload, so it is dropped
	/// while UI is disabled.
	/// </summary>
	public void LaunchDialogID(string subtitleID, SubtitleScript.subPriority priority = SubtitleScript.subPriority.YAMIKO_COMMENT, bool forceSingle = false, bool overwrite = false) 
	{
        if (string.IsNullOrEmpty(subtitleID))
        {
            return;
        }

        ConversationData d = conversationsDatabase.GetConversationData(subtitleID);
        LaunchDialog(d, priority, forceSingle, overwrite);
    }

	/// <summary>
	/// Drops the conversation while GameData.global.enableUI is false, which EnableUI(false), and
	/// so StartScene(false), sets.
	/// </summary>
	public void LaunchDialog(ConversationData cdata, SubtitleScript.subPriority priority, bool forceSingle = false, bool overwrite = false) 
	{
		if(!data.global.enableUI) 
		{
			return;
		}

		if(cdata == null || GetSubtitleScript() == null) 
		{
			return;
		}
		
		subtitles.AddConversation(cdata, priority, forceSingle, overwrite);
	}
	
	#endregion

	#region UI_FUNCTIONS
	
	/// <summary>
	/// Records the UI flag and sets the target alpha of the game, 3D and camera canvases to 1 or 0;
	/// the global and interactive canvases, which hold the fade and the menus, are left as they
	/// are.
	/// </summary>
	public void EnableUI (bool state) 
	{
		MonoSingleton<GameData>.instance.global.enableUI = state;
		
		float alpha = 1.0f;
		
		if(!state) 
		{
			alpha = 0.0f;
		}
		
		GetCanvasGame().GetComponent<CanvasGroupTools>().SetDesiredAlpha(alpha);
		GetCanvas3D().GetComponent<CanvasGroupTools>().SetDesiredAlpha(alpha);
		GetCanvasCamera().GetComponent<CanvasGroupTools>().SetDesiredAlpha(alpha);
	}
	/// 
	public void EnableSavingSprite() 
	{
        // Creates the saving indicator once under CanvasGlobal and restarts its fade on each call;
        // DisableSavingSprite needs this to have run first.
        if (uiSavingSprite==null)
        {
			GameObject uiSavingSpriteRoot = Instantiate(prefabSavingGameSprite, prefabSavingGameSprite.transform.position, prefabSavingGameSprite.transform.rotation) as GameObject;
			uiSavingSpriteRoot.transform.SetParent(GetCanvasGlobal().transform, false);
			uiSavingSpriteRoot.name = "SavingSprite";

            uiSavingSprite = uiSavingSpriteRoot;
        }

        uiSavingSprite.GetComponent<DelayedFade>().Init();
	}

	///
	public void DisableSavingSprite() {
		uiSavingSprite.GetComponent<DelayedFade>().SetIsDone(true);
	}


	/// 	
	public void LaunchTutorialMenu(int tutIndex = 0, GameMenu caller = null) 
	{
		// Unlike LaunchTutorial, instantiates a new menu on every call. Sets gameTutorialsMenu,
		// which stops Start from toggling pause and is not cleared by this class; EnableUI runs
		// before Init.
		gameTutorialsMenu = true;
		
		GameObject uiT = (GameObject)Instantiate(prefabTutorialsMenu, prefabTutorialsMenu.transform.position, prefabTutorialsMenu.transform.rotation);
		uiT.transform.SetParent(GetCanvasInteractive().transform, false);
		UI_TutorialsMenu uit = uiT.GetComponent<UI_TutorialsMenu>();
		
		uit.EnableUI(true);
		uit.Init(tutIndex, caller);
		
		uiT.name = "TutorialsMenu";
	}
	
	/// 	
	public void SetConsoleActive(bool v) 
	{
		consoleActive = v;
	}
	
	///
	public void EnableVignettingEffects(bool state) 
	{
		MonoSingleton<GameData>.instance.global.enableVignettingEffects = state;
	}
	
	#endregion

	#region LVL_USER_FUNCTIONS

	/// <summary>
	/// In multiplayer fully disconnects first. PauseGame(false) then closes the pause menu if its
	/// guards allow, and MainMenu loads with useLoadignScreen deciding whether the loading screen
	/// shows.
	/// </summary>
	public void GoToTitleScreen(bool force = false, bool useLoadignScreen = true)
	{
		if(GetIsMultiplayer()) {
			GameObject n = GetNetworkManager();
			
			if(n != null) {
				n.GetComponent<NetworkManager>().DisconnectFULL();
			}
			// Force disconnect
		}
		PauseGame(false);
		MonoSingleton<GARRINOSceneManager>.instance.LoadScene ("MainMenu", false, useLoadignScreen, 0.5f, false, false); // dont dontDestroyOthers just in case we rejoin
	}
	
	/// <summary>
	/// Does nothing when already in PreMainMenu or MainMenu; otherwise loads the title screen
	/// without a loading screen.
	/// </summary>
	public void ForceGoToTitleScreen()
	{
		//Pre MainMenu
		if(string.Compare(MonoSingleton<GARRINOSceneManager>.instance.currentSceneName, "PreMainMenu") == 0)
		{
			return;
		}
		if(string.Compare(MonoSingleton<GARRINOSceneManager>.instance.currentSceneName, "MainMenu") == 0)
		{
			return;
		}
		
		GoToTitleScreen(true, false);
	}
	
	public void PlayMovie(float duration, MovieTexture mov, AudioClip clip, float delay = 0.0f) 
	{
		GetMovieManager().Play(duration, mov, clip, delay);
	}

	public void StopMovie() 
	{
		GetMovieManager().EndMovie();
	}
	
	//Helper method to control the mouse cursor and if it is visible behavior
	public void SetMouseCursor(CursorLockMode lockMode, bool visible) 
	{
		Cursor.lockState = lockMode;
		Cursor.visible = visible;
	}

	// Achievements
    #region Achievements

	[Serializable]
	public enum ACHIEVEMENTS
	{
		LEGEND,
		CHAPTER_1,
		CHAPTER_2,
		CHAPTER_3,
		CHAPTER_4,
		CHAPTER_5,
		CHAPTER_6,
		CHAPTER_7,
		CHAPTER_8,
		CHAPTER_9,
		CHAPTER_10,
		CHAPTER_11,
		CHAPTER_12,
		CHAPTER_13,
		YUREI,
		YUREI_ALL,
		KAMI,
		KAMI_ALL,
		ONI,
		ONI_ALL,
		SCROLL,
		SCROLL_ALL,
		FIRST_STEP,
		ALL_SKILLS,
		WOMBO_COMBO,
		THE_DARKNESS,
		JUMPER,
		PAINT_IT_BLACK,
		FEAR_ARAGAMI,
		LEDGE_KILL,
		CEILING_KILL,
		ORB,
		GOD_EATER,
		FACE_OFF,
		GRAVITY_RUSH,
		DISHONORED,
		TROLL,
		SKIP,
		OWN_MEDICINE,
		METAL_GEAR
	};

    /// <summary>
    /// Forwards an achievement to the Steam manager by its enum name, at most once while this
    /// instance lives. The flag array is built on first call with one entry per member, indexed by
    /// numeric value, which works because the 40 members run 0 to 39 without gaps. A value outside
    /// that range, such as 45 cast to ACHIEVEMENTS, has no name and is logged and dropped.
    /// Exceptions from the Steam call are logged.
    /// </summary>
    public void TriggerAchievement(GameManager.ACHIEVEMENTS achievement)
    {
        Array enumValues = Enum.GetValues(typeof(ACHIEVEMENTS));

        if (achievementsTriggered == null)
        {
            achievementsTriggered = new bool[enumValues.Length];
            for (int i = 0; i < achievementsTriggered.Length; i++)
            {
                achievementsTriggered[i] = false;
            }
        }
        string name = Enum.GetName(typeof(ACHIEVEMENTS), achievement);
        ACHIEVEMENTS maxAchievement = (ACHIEVEMENTS)enumValues.GetValue(enumValues.Length - 1);
        if (string.IsNullOrEmpty(name) || ((int)achievement) < 0 || ((int)achievement) > ((int)maxAchievement))
        {
            Debug.LogError("Unknown achievement id " + achievement + " converted to string " + name);
            return;
        }

        if (achievementsTriggered[(int)achievement])
        {
            Debug.Log("Logro ya desbloqueado anteriormente desde el arranque de la aplicación: " + (int)achievement);
            return;
        }
        else
        {
            achievementsTriggered[(int)achievement] = true;
        }

        if (GARRINO.IsDebug())
        {
			Debug.Log("Triggered Achievement id: " + name + " with id number: " + (int)achievement);
        }
        
        //Achievement logic
        try
        {
            if (steamManager)
            {
                steamManager.TriggerAchievement(name);
            }
        }
        catch(Exception e)
        {
            Debug.LogError(e);
        }
	}
    #endregion

	#endregion

	#region MULTIPLAYER_UTILS

	/// <summary>
	/// Draws k from 0 up to the alive count minus one and returns the k-th filled slot not marked
	/// dead. Example: slots [A, null, B] with both alive and k 1 returns B. Returns null when the
	/// walk finds no match, including when nobody is alive.
	/// </summary>
	public GameObject GetRandomAlivePlayer() {
		
		int randomAlive = UnityEngine.Random.Range(0, GetNumPlayersAlive());
		int aliveInformation = 0;
		
		for(int i = 0; i < players.Length; ++i) 
		{
			if(players[i] == null) 
			{
				continue;
			}
			
			if(players[i].GetComponent<PlayerController>().isDead()) 
			{
				continue;
			}

			if(aliveInformation  == randomAlive) 
			{
				return players[i];
			}

			aliveInformation ++;
		}
		
		return null;
	}

	#endregion

	/// <summary>
	/// This is workaround function, currently, re-connecting from the PAUSE MENU does not work
	/// so we simulate a invite event from there.
	/// </summary>
	/// <param name="name">Name.</param>
	public void FakeJoinSession(string name)
	{
        if (GetMainMenu() != null)
        {
            StartCoroutine(GetMainMenu().CloseAndJoin(name));
        }
    }

    /// <summary>
    /// Cached after the first successful search; a null result is searched for again next time.
    /// </summary>
    public CodeStage.AdvancedFPSCounter.AFPSCounter GetFPSCounter()
    {
        if (fpsCounter != null)
        {
            return fpsCounter;
        }

        fpsCounter = FindObjectOfType<CodeStage.AdvancedFPSCounter.AFPSCounter>();
        return fpsCounter;
    }

    /// <summary>
    /// Reads the whole file into memory and posts it as a form with action bug and the bytes as a
    /// JSON file part; a missing path logs and stops.
    /// </summary>
    public void UploadBug(string filePath, string fileName)
    {
        if (!System.IO.File.Exists(filePath))
        {
            Debug.LogError("Path " + filePath + " does not exist.");
            return;
        }

        byte[] bytes = System.IO.File.ReadAllBytes(filePath);
        StartCoroutine(UploadBugToWeb(fileName, bytes));
    }

    /// <summary>
    /// Only errors are logged; a successful upload produces no log.
    /// </summary>
    IEnumerator UploadBugToWeb(string fileName, byte[] data)
    {
        WWWForm form = new WWWForm();
        form.AddField("action", "bug");
        form.AddField("file", "file");
        form.AddBinaryData("file", data, fileName, "application/json");

        WWW w = new WWW("http://bugtracker.example/bugs.php", form);
        yield return w;

        if (w.error != null)
        {
            Debug.LogError(w.error);
            yield break;
        }
    }

    /// <summary>
    /// Waits for the request, then creates the folder if needed and writes the response text to
    /// path; file exceptions are logged.
    /// </summary>
    IEnumerator DownloadFile(string url, string folder, string path)
    {
        WWW www = new WWW(url);
        yield return www;

        try
        {
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(path, www.text);
        }
        catch(Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Renders the Camera on this GameObject into an off-screen texture of the requested size,
    /// reads it back and writes a PNG to path + name + .png, so path needs its trailing separator:
    /// Shots/ and bug1 give Shots/bug1.png. Any exception is logged.
    /// </summary>
    public void TakeScreenshot(string path, string name, int resWidth = 1920, int resHeight = 1080)
    {
        try
        {
            RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
            GetComponent<Camera>().targetTexture = rt;
            Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
            GetComponent<Camera>().Render();
            RenderTexture.active = rt;
            screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
            GetComponent<Camera>().targetTexture = null;
            RenderTexture.active = null;
            Destroy(rt);
            byte[] bytes = screenShot.EncodeToPNG();
            string filename = path + name + ".png";
            System.IO.File.WriteAllBytes(filename, bytes);
            rt.Release();
            DestroyImmediate(rt);
            DestroyImmediate(screenShot);
        }
        catch(Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Reads .bug files from the Bugs folder under Application.dataPath whose names start with the
    /// active scene's name, parses each as JSON, and for entries with a description places a marker
    /// one unit below their x, y, z. Files that fail to parse are skipped.
    /// </summary>
    public void LoadBugs()
    {
        string dataPath = Application.dataPath + "/Bugs/";
        string current_scene = SceneManager.GetActiveScene().name;

        DirectoryInfo dir = new DirectoryInfo(dataPath);
        if (!Directory.Exists(dataPath))
        {
            return;
        }

        FileInfo[] info = dir.GetFiles();
        foreach (FileInfo f in info)
        {
            if (f.Extension != ".bug")
                continue;
            if (!f.Name.StartsWith(current_scene))
                continue;

            string jsonString = File.ReadAllText(f.FullName);
            JSONNode node = JSON.Parse(jsonString);
            if (node == null)
                continue;

            Vector3 pos = new Vector3(node["x"].AsFloat, node["y"].AsFloat, node["z"].AsFloat);
            if(node["description"] != null)
            {
                ShowBug(node["description"].Value, pos - new Vector3(0, 1, 0));
            }
        }
    }

    /// <summary>
    /// prefabBugReport must carry a BugReport component with a text field.
    /// </summary>
    public void ShowBug(string description, Vector3 position)
    {
        GameObject go = (GameObject)Instantiate(prefabBugReport);
        go.transform.position = position;
        go.GetComponent<BugReport>().text.text = description;
    }

    /// <summary>
    /// Finds markers by the BugReport tag, so the marker prefab must carry that tag to be removed.
    /// </summary>
    public void ClearBugs()
    {
        GameObject[] bugs = GameObject.FindGameObjectsWithTag("BugReport");
        foreach(GameObject bug in bugs)
        {
            Destroy(bug);
        }
    }

    /// <summary>
    /// Holds the connection string of a pending join; an instance is kept in pendingInvite.
    /// </summary>
    [Serializable]
    public class PendingJoinRequest
    {
        public String conectString;
        public PendingJoinRequest(String s)
        {
            conectString = s;
        }
    }
}
