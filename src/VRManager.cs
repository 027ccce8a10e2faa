/*
 * Runs an in-scene level editor that stores a level as a three-dimensional grid of TILE_INFO
 * cells, where each cell records which item and scene object occupy it. Awake sizes the grid from
 * the VRInfoContainer singleton, gathers scene and UI references, and then either hands loading to
 * LevelExportTools or fills row y = 0 with ground. Each frame, Update reads keyboard and mouse or
 * pad input into the input fields, builds a ray from the cursor or the screen centre, and calls
 * the handler for the current PAD_State. Placing goes through CalculatePoints, the Input* methods,
 * SummonItem and SetTileItem, while removal goes through RemoveItem, DeletionChecker and
 * TILE_INFO.Init. Every state switch goes through changePADState, which runs the leave and enter
 * side effects, and the StartPlaying coroutine toggles between editing and play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.EventSystems;
using InControl;

public partial class VRManager : MonoSingleton<VRManager> {

    #region PUBLIC VAR

    #region ROOT_ONLY_INSTANCE
    /// <summary>
    /// GameManager reference
    /// </summary>
    GameManager gm = null;
    #endregion

    #region MANAGEMENT
    /// <summary>
    /// PopulateInternal replaces this with the "Containers" child and adds one child per database
    /// category, in database order. SummonItem parents each new prop under the child at its
    /// category position, so the child order has to stay in step with the database.
    /// </summary>
    [Header("Management")]
    /// <summary>
    /// Transform to store all the elements of the vr placement
    /// </summary>
    public Transform containers = null;

    /// <summary>
    /// List of objects to hide when in game scene
    /// </summary>
    public List<GameObject> toHideInGame = null;

    /// <summary>
    /// List of objects pots deactivation when in game scene
    /// </summary>
    public List<GameObject> toDisableInGame = null;

    /// <summary>
    /// Enemy Projector List
    /// </summary>
    public List<GameObject> enemyProjectors = null;

    /// <summary>
    /// RelationManager instance
    /// </summary>
    public VR_RelationsManager_2 relationsManager = null;

    /// <summary>
    /// CheckCanPublish resets this to zero each time it runs.
    /// </summary>
    private int objectivesCounter = 0;

    /// <summary>
    /// Set to true while GenerateNavMesh runs. StartPlaying waits for it to clear, and
    /// UpdateInGamePADState ignores Start while it is true.
    /// </summary>
    private bool generatingNavMesh = false;

    /// <summary>
    /// to know if the level has been saved or not
    /// </summary>
    private bool editSettingsFromSave = false;

    /// <summary>
    /// Set by EditPanelChangeFocus. On the next Edit_State frame, UpdateSavePADState strips tab
    /// characters from both fields, moves their carets to the end and clears this flag.
    /// </summary>
    private bool inputFocusChanged = false;

    /// <summary>
    /// PopulateInternal adds this component to the manager's own object when it is not assigned in
    /// the inspector.
    /// </summary>
    public VR_EnemiesManager enemiesManager = null;
    #endregion

    #region HELPER_OBJECTS
    [Header("Helper Objects")]
    public GameObject tileCube = null;
    /// <summary>
    /// Cell under the clamped cursor point, recomputed by CalculatePoints on every editing frame.
    /// It is the target for PLACE placement, for CheckFreeSpace and for Ctrl or Assassinate
    /// deletion.
    /// </summary>
    public TILE_INFO currentPositionTile = null;
    /// <summary>
    /// Raised when an item with modifiesTerrain is summoned or removed. SummonItem and RemoveItem
    /// only raise it while it is false, so it stays up until GenerateNavMesh rebuilds and clears
    /// it.
    /// </summary>
    private bool modified = false;
    #endregion

    #region ITEMS
    [Header("Items")]
    /// <summary>
    /// Reference to the list of editor props
    /// </summary>
    public VRItemDatabase database = null;

    /// <summary>
    /// Panel with items
    /// </summary>
    public GameObject itemGrid = null;

    /// <summary>
    /// Reference of the prefab to generate buttons
    /// </summary>
    public GameObject guiItemButtonPrefab = null;

    /// <summary>
    /// sub categories system
    /// </summary>
    public VRSubCategoriesController subCategoriesController = null;

    /// <summary>
    /// reference to the terrain switcher
    /// </summary>
    public GameObject groundTerrain = null;

    /// <summary>
    /// To know the specific item
    /// </summary>
    public GameObject itemPreview = null;

    /// <summary>
    /// automatic variable
    /// </summary>
    [NonSerialized]
    public VRItem itemSelected = null;

    /// <summary>
    /// PopulateInternal looks this up by the name "MoonVR". If it is still missing, Start
    /// instantiates moonPrefab, adds a Light and registers that light in levelLights. Reset sets
    /// its angles back.
    /// </summary>
    public GameObject moon = null;
    public GameObject moonPrefab = null;

    /// <summary>
    /// "VR_Floor" scene object. UpdateFloor scales and centres it to the grid's X by Z footprint.
    /// </summary>
    private GameObject floor = null;

    /// <summary>
    /// Current input mode, which UpdatePADState dispatches on every frame. Write it only through
    /// changePADState, because that method runs the panel, pause and camera side effects for
    /// leaving the old state and entering the new one.
    /// </summary>
    private INPUT_PAD_STATE PAD_State = INPUT_PAD_STATE.Default_State;
    /// <summary>
    /// Recorded by changePADState just before it switches. UpdateMenuPADState and
    /// UpdatePADSelectorPADState return to this state on Back. When fakeInDefault is passed,
    /// Default_State is recorded instead of the real state.
    /// </summary>
    private INPUT_PAD_STATE previous_PAD_State = INPUT_PAD_STATE.Default_State;
    #endregion
    #region 2D_UI
    [Header("2D UI")]
    public Button MenuButton = null;
    public VRPointerSelector CanvasPointer = null;
    public CanvasGroup menuButtonsCanvasGroup = null;
    /// <summary>
    /// Index into menuButtons. Index 0 is selected while the menu is closed, and pad navigation
    /// cycles only through indices 1 to Count - 1.
    /// </summary>
    public int menuButtonSelected = 0;
    public List<GameObject> menuButtons = null;
    public List<GameObject> settingsElements = null;
    /// <summary>
    /// automatic variable
    /// </summary>
    public bool isHittingUI = false;
    /// <summary>
    /// PopulateInternal takes this from GameManager's event system. DoInputKeyBoard asks it each
    /// frame whether the mouse is over UI.
    /// </summary>
    [HideInInspector]
    public EventSystem eventSystem = null;
    public GameObject toolLeft = null;
    public GameObject toolRight = null;
    /// <summary>
    /// Indexed by category position in the database. UpdateToolUI fires "Pressed" on the button
    /// whose index matches itemCategorySelected and "Deselect" on all the others.
    /// </summary>
    public GameObject[] toolButtons = null;
    public Button LevelVariantButton = null;
    public Button SelectLevelObjectives = null;
    public GameObject itemPanel = null;
    public GameObject headerPanel = null;
    public GameObject settingsPanel = null;
    public GameObject menuPanel = null;
    public GameObject LoadingImage = null;
    public GameObject editPanel = null;
    public InputField levelNameInput = null;
    public InputField levelDescriptionInput = null;
    public VRPadSelector padSelector = null;
    #endregion

    #region TOOLTIP
    /// <summary>
    /// The reference to the tooltip UI item
    /// </summary>
    public Text toolTip = null;

    /// <summary>
    /// Current Category name
    /// </summary>
    public Text CategoryName = null;

    /// <summary>
    /// Reference to the selected category
    /// </summary>
    public VRItemCategory itemCategorySelected = null;

    #endregion

    #region 3D_UI
    [Header("3D UI")]
    public VRPointerLight pointerLight = null;
    /// <summary>
    /// Bit mask made in PopulateInternal by OR-ing 1 &lt;&lt; layer for the four "_col_physical*"
    /// layers and "Water". UpdateDefaultPADState casts the placement ray against it.
    /// </summary>
    public int mainRayLayer = 0;
    /// <summary>
    /// Mask of the "_col_player trigger" layer only. BuildShape casts against it when
    /// right-deleting, so the ray can hit trigger area volumes that mainRayLayer skips.
    /// </summary>
    public int noLogicSpaceRayLayer = 0;

    /// <summary>
    /// The main ray of the editor
    /// </summary>
    Ray mainRay;

    /// <summary>
    /// The main hit of the editor
    /// </summary>
    public RaycastHit hit;

    /// <summary>
    /// The VRProjector shown in the plane
    /// </summary>
    public Projector vrProjector = null;

    /// <summary>
    /// Projector to show the distance
    /// </summary>
    public Projector vrGridProjector = null;

    /// <summary>
    /// Projector prefab to show patrol spaces
    /// </summary>
    public GameObject EnemyProjectorPrefab = null;

    /// <summary>
    /// Reference to the test string generated
    /// </summary>
    GameObject textOverlay = null;
    #endregion

    #region MAIN_MATRIX
    /// <summary>
    /// Size of the matrix
    /// </summary>
    [Header("Settings")]
    public int SIZE_X = 35;
    /// <summary>
    /// The inspector defaults of 35, 10 and 75 are replaced in Awake by SetLevelStateParameters
    /// before any matrix is built, and ResizeLevel changes them later. Every loop over cube_matrix
    /// and CheckBounds trusts these values, so they must equal the matrix lengths.
    /// </summary>
    public int SIZE_Y = 10;
    public int SIZE_Z = 75;

    /// <summary>
    /// Main object matrix
    /// </summary>
    public TILE_INFO[,,] cube_matrix = null;

    /// <summary>
    /// Minimal options for proyect...
    /// </summary>
    public bool isOnlyPlayable;
    #endregion

    #region CAMERA_SETTINGS
    /// <summary>
    /// Modes of the editor camera
    /// </summary>
    public enum CAMERA_MODE {
        LOCKED,
        FREE,
        PLAY,
        /// <summary>
        /// SwitchCameraMode has no case for ORTHO, so switching to it only records camera_mode.
        /// </summary>
        ORTHO,
    }

    /// <summary>
    /// State of the camera
    /// </summary>
    public CAMERA_MODE camera_mode = CAMERA_MODE.LOCKED;

    /// <summary>
    /// PopulateInternal sets this to Camera.main and adds a TouchCamera to it. UpdateCamRotAndZoom
    /// and changePADState then drive that component.
    /// </summary>
    [Header("Camera")]
    /// <summary>
    /// The VR camera GO
    /// </summary>
    public GameObject vrCamera = null;
    #endregion

    #region EXTRA_VARS
    /// <summary>
    /// to know if the editor is paused
    /// </summary>
    private bool pausedEditorInteraction = false;

    /// <summary>
    /// The rotation applied to an object when selectec in the Y axis
    /// </summary>
    public float currentRotationY = 0;//grados positivos en rotacion Y (mira sentido antihorario)

    /// <summary>
    /// is selecting an object by Hold?
    /// </summary>
    public bool selectingItemByHold = false;
    #endregion

    #region GENERAL_INPUT

    /// <summary>
    /// To know the last input came from mouse or gamepad
    /// </summary>
    public bool usingPad = false;

    /// <summary>
    /// When true, Update skips reading devices for one frame and clears the flag. The input fields
    /// keep whatever ResetMainInput left in them, so a press that closed a selector is not read
    /// again by the next state.
    /// </summary>
    private bool ignoreNextFrameInput = false;

    #region MOUSE_INPUT

    //click down 
    bool inputDown = false;
    /// <summary>
    /// Read-only views for other components. DoInputKeyBoard or DoInputPad rewrites the values
    /// every frame, and CalculatePoints and ResetMainInput can clear inputDown, inputHold and
    /// inputUp partway through a frame.
    /// </summary>
    public bool _inputDown {
        get { return inputDown; }
    }

    //click hold
    bool inputHold = false;
    public bool _inputHold {
        get { return inputHold; }
    }


    //Click up
    bool inputUp = false;
    public bool _inputUp {
        get { return inputUp; }
    }

    //Main fire input (m_0)
    bool inputM0 = false;
    public bool _inputM0 {
        get { return inputM0; }
    }

    //Secondary fire input (m_1)
    bool inputM1 = false;
    public bool _inputM1 {
        get { return inputM1; }
    }

    //Delete input
    bool inputDelete = false;
    public bool _inputDelete {
        get { return inputDelete; }
    }

    //Special commands like dragging the map
    bool inputSpecial = false;
    public bool _inputSpecial {
        get { return inputSpecial; }
    }

    //Back command
    bool inputBack = false;
    public bool _inputBack {
        get { return inputBack; }
    }

    //Go left and right
    //Pad arrows
    bool inputPadUp = false;
    bool inputPadDown = false;
    bool inputPadLeft = false;
    bool inputPadRight = false;

    public bool _inputPadUp {
        get { return inputPadUp; }
    }

    public bool _inputPadDown {
        get { return inputPadDown; }
    }

    public bool _inputPadLeft {
        get { return inputPadLeft; }
    }

    public bool _inputPadRight {
        get { return inputPadRight; }
    }


    //Tools
    bool inputL1 = false;
    bool inputR1 = false;
    /// <summary>
    /// On keyboard this is always true, so the wheel always zooms. On pad it follows CenterCamera,
    /// and while that is held the triggers zoom instead of rotating the preview.
    /// </summary>
    public bool inputZoom = false;
    bool inputHoldL1 = false;
    bool inputHoldR1 = false;
    bool inputRotation = false;

    //shoulder buttons for item rotation
    float inputL2 = 0f;
    /// <summary>
    /// On pad these are the raw trigger values (Crouch, CreateShadow). On keyboard they hold the
    /// wheel amount already scaled by speed and deltaTime. Zoom reads them, and so does preview
    /// rotation, which needs more than 0.3 for a snap turn.
    /// </summary>
    float inputR2 = 0f;

    //Confirm, menus and text edition
    bool inputOK = false;
    bool inputMenu = false;
    bool inputSettings = false;
    bool inputTAB = false;
    bool inputShift = false;

    /// <summary>
    /// Zoom speed applied to the mouse wheel
    /// </summary>
    public float R2Speed = 10f;
    /// <summary>
    /// Keyboard wheel multiplier. For example, a wheel value of -0.1 with L2Speed 10 and deltaTime
    /// 0.02 gives inputL2 = 0.1 × 10 × 0.02 = 0.02.
    /// </summary>
    public float L2Speed = 10f;

    public bool _inputL1 {
        get { return inputL1; }
    }

    public bool _inputR1 {
        get { return inputR1; }
    }

    public float _inputL2 {
        get { return inputL2; }
    }

    public float _inputR2 {
        get { return inputR2; }
    }

    public bool _inputZoom {
        get { return inputZoom; }
    }

    public bool _inputHoldL1 {
        get { return inputHoldL1; }
    }

    public bool _inputHoldR1 {
        get { return inputHoldR1; }
    }

    public bool _inputRotation {
        get { return inputRotation; }
    }

    public bool _inputOK {
        get { return inputOK; }
    }

    public bool _inputMenu {
        get { return inputMenu; }
    }

    public bool _inputSettings {
        get { return inputSettings; }
    }

    public bool _inputTAB {
        get { return inputTAB; }
    }

    public bool _inputShift {
        get { return inputShift; }
    }
    #endregion
    #endregion

    #region EDITOR_LOGIC
    //State of the editor
    //isPlaying means the game starts
    public bool inGame = false;
    #endregion

    #region OTHER_VARS
    #region PLAYER_INFO
    /// <summary>
    /// Record of the placed player prop (character type ARAGAMI): its world pose, tile indices and
    /// item id. summoned enables the Play button, and spawnPoint is the scene object that
    /// InitAragami creates once and moves afterwards.
    /// </summary>
    public class PLAYER_INFO {
        public Vector3 position;
        public Quaternion rotation;
        public int tile_i = 0;
        public int tile_j = 0;
        public int tile_k = 0;
        public bool summoned = false;
        public GameObject spawnPoint = null;
        public int vr_id = 0;
        public PLAYER_INFO() {
            position = Vector3.zero;
            rotation = Quaternion.identity;
            tile_i = 0;
            tile_j = 0;
            tile_k = 0;
            vr_id = 0;
        }
    }
    /// <summary>
    /// Written by InitAragami. EnablePlayer reads it to summon the prop again after play, and
    /// setPlayerPositionRotation copies its pose into LevelState.
    /// </summary>
    public PLAYER_INFO playerInfo = new PLAYER_INFO();
    #endregion

    #region TILE_INFO
    /// <summary>
    /// Data class to don't lose any information
    /// </summary>
    [Serializable]
    public class TILE_INFO {
        /// <summary>
        /// A multi-cell item stores the same VRItem and gObject in every cell of its footprint (see
        /// SetTileItemPivot), so several cells can point at one scene object.
        /// </summary>
        public VRItem vrItem = null;        //vr_id
        public GameObject gObject = null;   //the building
        /// <summary>
        /// x, y and z are the cell's own indices in cube_matrix. GetTilePos returns them as a
        /// Vector3 with no half-cell offset.
        /// </summary>
        public int x; //i
        public int y; //j
        public int z; //k

        public TILE_INFO(int _x, int _y, int _z) {
            x = _x;
            y = _y;
            z = _z;
            Init();
        }

        /// <summary>
        /// Clears the cell and destroys its object at once. Row y = 0 returns early, which keeps
        /// the ground there; that is why RemoveItem and Reset never strip the ground. The
        /// constructor also calls this, and on a fresh cell it only nulls the fields.
        /// </summary>
        public void Init() {
            if (y == 0) {
                return;
            }
            if (gObject != null) {
                DestroyImmediate(gObject);
            }
            gObject = null;
            vrItem = null;
        }

        public Vector3 GetTilePos() {
            return new Vector3(x, y, z);
        }
    }
    #endregion  

    #region INPUT_MANAGEMENT
    /// <summary>
    /// System to add some delay on snap rotations
    /// </summary>
    private GARRINOTimer snapRotationTimer = new GARRINOTimer();
    /// <summary>
    /// Minimum time in seconds between two pad snap turns. PopulateInternal sets the timer's target
    /// to this value, and each turn sets it again.
    /// </summary>
    private float snapRotationCoolDown = 0.1f;

    /// <summary>
    /// Time needed to place or delete 2 or 3 props quickly by an input hold
    /// </summary>
    private float holdSelectionTime = 0.7f;
    /// <summary>
    /// UpdateDefaultPADState sets this timer's target on the press over a placed prop and polls
    /// Count() while the button stays held. When Count() reports true, that prop is picked up.
    /// </summary>
    private GARRINOTimer holdSelectionTimer = new GARRINOTimer();
    #endregion

    /// <summary>
    /// Name of the level file
    /// </summary>
    public string saveFileName = "test_level";

    //Grid system to select areas.
    public enum INPUT_PAD_STATE {
        Default_State,
        Enemies_State,

        Settings_Sate,
        Menu_State,
        InGame_State,
        Edit_State,
        Relations_State,
        /// <summary>
        /// In PAD_Selector the digital pad directions up, right, down and left press padSelector
        /// buttons 0 to 3.
        /// </summary>
        PAD_Selector,
    }
    /// <summary>
    /// pointCurrent is the clamped, and optionally floored, cursor point. CalculatePoints copies it
    /// into pointStart on the press frame and into pointEnd on the release frame, and InputShape
    /// and InputLinear build between those two points.
    /// </summary>
    private Vector3 pointCurrent = Vector3.one;
    private Vector3 pointStart = Vector3.one;
    private Vector3 pointEnd = Vector3.one;
    #endregion


    #region MISC
    [Header("Misc")]
    public int gridSize = 1;
    /// <summary>
    /// Number of ShapeIncrease or ShapeDecrease calls that BuildShape makes per column. Each call
    /// stacks or removes one more item. gridSize, above, widens the dragged rectangle instead.
    /// </summary>
    public int gridHeight = 1;

    /// <summary>
    /// Preview position after the half-cell snap and the rotated offset. ChangePreviewColor passes
    /// it to SummonItem as the world position of a placed PLACE item.
    /// </summary>
    public Vector3 currentItemPosition = Vector3.zero;

    /// <summary>
    /// DoInputPad sets this back to true every frame, and UpdateMenuPADState clears it.
    /// UpdateDefaultPADState needs it true before it shows or feeds the placement helpers.
    /// </summary>
    private bool canSummon = true;
    #endregion


    #endregion


    #region CUSTOM_GETTERS

    /// <summary>
    /// Returns null when the sub-category controller has nothing selected. SummonItem uses this
    /// value as the default sub-category for new props.
    /// </summary>
    public VRSubCategory subCategorySelected {
        get {
            if (subCategoriesController.selectedSubCategory == null) {
                return null;
            }
            return subCategoriesController.selectedSubCategory.subCategory;
        }
    }

    #endregion

    #region INIT_POPULATION
    /// <summary>
    /// Does nothing more when no database is assigned. Otherwise it marks LevelState as editor,
    /// starts the fade, reads the load and play flags, builds the scene references, and then loads
    /// or generates the level.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        //Don't continue if the database is not set
        if (database == null) {
            Debug.LogWarning("Database unasigned!");
            return;
        }
        // Cached here and used everywhere else in the class for input, the event system and level
        // state.
        gm = MonoSingleton<GameManager>.instance;

        //SET LEVEL EDITOR BEHAVIOUR
        gm.levelState.isLevelEditor = true;


        //Hide loading screen
        gm.StartScene(false); //Put it on false to fade from Black, else the StartScene enable this.
        // Logs the directory that LevelExportTools reports for saves.
        Debug.Log("Launching Editor. Save directory is " + LevelExportTools.GetSavesDirectory());

        gm.SetCameraFade(1);
        gm.CameraFadeToWhite();

        pausedEditorInteraction = false;
        // toPlay marks a level opened only to be played. Start then initialises LevelState
        // differently, SwitchCameraMode returns at once, and Update presses Play by itself.
        bool toLoad = GetVRInfoContainer().toLoad;
        isOnlyPlayable = GetVRInfoContainer().toPlay;

        // Order matters here. PopulateInternal finds floor and the containers that PopulateWorld
        // and SummonItem need. SetLevelStateParameters sets SIZE_* before PopulateWorld builds the
        // matrix.
        PopulateInternal();
        SetLevelStateParameters();

        // The loading path takes the file name from userInfo and lets LevelExportTools load it.
        // The other path builds a fresh matrix and ground.
        if (toLoad) {
            //populate external must be here.
            saveFileName = GetVRInfoContainer().userInfo.filename;
            LoadLevel(GetVRInfoContainer().toPlay);
        } else {
            //Generate Ground when there is no file to load.
            PopulateWorld();
        }
        // Fits the navmesh volumes to the grid size that was just set.
        resizeNavMeshBB();
    }

    /// <summary>
    /// All getters on LevelState are declared here
    /// </summary>
    void Start() {
        // Picks the initial pointing mode from the last device used: the screen centre for a pad,
        // the mouse otherwise.
        if (gm.playerInput.LastInputType == BindingSourceType.DeviceBindingSource) {
            usingPad = true;
        } else {
            usingPad = false;
        }

        // The two branches pass different flags to LevelState.Init for play-only levels and for
        // edited levels.
        if (isOnlyPlayable) {
            MonoSingleton<LevelState>.instance.Init(false, false, false);
            
        } else {
            MonoSingleton<LevelState>.instance.Init(true, true, false);
        }

        // A moon is created from the prefab at a fixed pose only when PopulateInternal found none
        // in the scene.
        if (moon == null) {
            moon = Instantiate(moonPrefab, new Vector3(90.0f, 75.0f, -35.0f),
                Quaternion.Euler(new Vector3(50f, 0f, 15f))) as GameObject;
        }
        // Ensures the moon has a Light and a PointLightScript, then registers that light in
        // levelLights.
        Light light = moon.gameObject.transform.GetOrAddComponent<Light>();

        moon.gameObject.transform.GetOrAddComponent<PointLightScript>();

        gm.levelState.levelLights.Add(light);

        // force = true makes the LOCKED setup run even though camera_mode already starts as
        // LOCKED.
        SwitchCameraMode(CAMERA_MODE.LOCKED, true);

        // Deselects any item. If -1 equals the current category position the category is cleared;
        // otherwise database.GetCategory(-1) decides the new one. UpdateToolUI closes the item
        // panel when the position is -1.
        SelectTool(-1);

        // Clears the editor flag that Awake set, for levels that are only played.
        if (isOnlyPlayable) {
            gm.levelState.isLevelEditor = false;
        }
    }

    /// <summary>
    /// All the population logic is declared in this method
    /// </summary>
    void PopulateInternal() {
        #region MASK_TAGGER
        // Each named layer contributes one bit, 1 << index. For example, layer 8 adds 256 to the
        // mask.
        mainRayLayer = (1 << LayerMask.NameToLayer("_col_physical")) |
                        (1 << LayerMask.NameToLayer("_col_physical_anticasting")) |
                        (1 << LayerMask.NameToLayer("_col_physical_casting")) |
                        (1 << LayerMask.NameToLayer("_col_physical_noclimb")) |
                        (1 << LayerMask.NameToLayer("Water"));

        noLogicSpaceRayLayer = (1 << LayerMask.NameToLayer("_col_trigger_player"));
        #endregion
        #region UI_INIT
        // Each UI reference falls back to a lookup by scene object name when it is not set in the
        // inspector.
        if (itemPanel == null) {
            itemPanel = GameObject.Find("ItemPanel");
        }
        if (headerPanel == null) {
            headerPanel = GameObject.Find("HeaderPanel");
        }
        if (settingsPanel == null) {
            settingsPanel = GameObject.Find("SettingsPanel");
        }
        if (menuPanel == null) {
            menuPanel = GameObject.Find("MenuPanel");
        }
        if (LoadingImage == null) {
            LoadingImage = GameObject.Find("LoadingImage");
        }
        if (enemiesManager == null) {
            // GetOrAddComponent reuses an existing VR_EnemiesManager on this object before adding
            // a new one.
            enemiesManager = transform.GetOrAddComponent<VR_EnemiesManager>();
        }
        #endregion

        #region VR_MATRIX
        //Set the parent containers
        containers = transform.FindChild("Containers");
        //One folder is created for each category of the database

        for (int i = 0; i < database.Data.Count; i++) {
            // Creates one empty child per category, named after it. Child i therefore matches
            // category position i, which SummonItem relies on through containers.GetChild(...).
            GameObject container = new GameObject(database.Data[i].name);
            container.transform.parent = containers;
        }
        #endregion

        #region TOOLTIP
        if (toolTip == null) {
            GameObject tp = GameObject.Find("Tooltip");
            if (tp != null) {
                toolTip = tp.GetComponent<Text>();
            }
        }
        #endregion

        // Both lists are replaced by empty ones, so entries set in the inspector are dropped.
        // Props add themselves later through AddToHideInGame and AddToDisableInGame.
        toHideInGame = new List<GameObject>();
        toDisableInGame = new List<GameObject>();

        // Takes the EventSystem component from the object that GameManager reports.
        eventSystem = MonoSingleton<GameManager>.instance.GetEventSystem().GetComponent<EventSystem>();
        //Set the VR Camera
        vrCamera = Camera.main.gameObject;
        // Adds a new TouchCamera each time this method runs. UpdateFloor and UpdateCamRotAndZoom
        // then fetch it from the camera.
        vrCamera.AddComponent<TouchCamera>();


        //Set the Moon
        if (moon == null) {
            moon = GameObject.Find("MoonVR");
        }

        //Set the floor
        if (floor == null) {
            floor = GameObject.Find("VR_Floor");
        }

        // Shared text overlay used by DrawShapeProjector and the overlay text methods. It starts
        // hidden.
        textOverlay = GameObject.Find("VR_TextOverlay");
        textOverlay.SetActive(false);

        // Both projectors are looked up under the "VR_Projectors" child when they are not
        // assigned. The placement projector starts hidden until ShowLevelEdition or an Input*
        // method turns it on.
        GameObject projectors = transform.FindChild("VR_Projectors").gameObject;
        #region VR_PROJECTOR
        if (vrProjector == null) {
            vrProjector = projectors.transform.FindChild("VR_Projector").gameObject.GetComponent<Projector>();
        }
        vrProjector.gameObject.SetActive(false);
        #endregion
        #region VR_GRID_PROJECTOR
        //Grid
        if (vrGridProjector == null) {
            vrGridProjector = projectors.transform.FindChild("VR_GridProjector").gameObject.GetComponent<Projector>();
        }
        #endregion

        #region RELATIONS_INIT
        if (relationsManager == null) {
            relationsManager = transform.GetOrAddComponent<VR_RelationsManager_2>();
        }
        #endregion

        // Sets the snap rotation timer's target to the cooldown before any rotation input is read.
        snapRotationTimer.SetTarget(snapRotationCoolDown);
    }

    /// <summary>
    /// With a preset size, the ground object gets the shape and size enum values as ints. Otherwise
    /// it gets the custom size vector from VRInfoContainer.
    /// </summary>
    public void setGround() {
        if (GetVRInfoContainer().isCustomSize == false) {
            groundTerrain.GetComponent<VRGroundGetter>().SetShape((int)GetVRInfoContainer().vr_shape);
            groundTerrain.GetComponent<VRGroundGetter>().SetDimension((int)GetVRInfoContainer().vr_size);
        } else {
            groundTerrain.GetComponent<VRGroundGetter>().SetCustomGround(GetVRInfoContainer().customSize);
        }
    }

    /// <summary>
    /// Al population of entities regarding the VR_Editor
    /// </summary>
    void PopulateWorld(bool populate = true, bool ground = true) {

        //Init the ground elements
        //Init the cube matrix

        cube_matrix = new TILE_INFO[SIZE_X, SIZE_Y, SIZE_Z];

        //Init all the objects with the corresponding numbers
        for (int i = 0; i < SIZE_X; i++) {
            // Walks every (x, y, z) index of the grid that was just allocated.
            for (int j = 0; j < SIZE_Y; j++) {
                for (int k = 0; k < SIZE_Z; k++) {
                    // Every cell gets its own TILE_INFO, so later code can index the matrix
                    // without null checks. At 35×10×75 this makes 26,250 cells.
                    cube_matrix[i, j, k] = new TILE_INFO(i, j, k);
                }
            }
        }


        // Fills row 0 with one shared "Ground" item that points at groundTerrain. canBuildOnTop
        // lets CheckFreeSpace and ShapeIncrease accept row 1 above it.
        if (populate) {
            if (ground) {
                setGround();
            }

            //Generate ground. The ground will change automatically by the shape size.
            VRItem groundItem = new VRItem("Ground");
            groundItem.canBuildOnTop = true;
            for (int i = 0; i < SIZE_X; i++) {
                for (int k = 0; k < SIZE_Z; k++) {
                    SetTileItem(i, 0, k, groundItem, groundTerrain);
                }
            }
        }
        // Runs even when populate is false, so the floor and camera bounds follow the new SIZE_*
        // values.
        UpdateFloor();
    }

    /// <summary>
    /// Takes the grid size from the [shape, size] table or from the custom vector and truncates
    /// each component to int; for example (35.0, 10.0, 75.0) becomes 35, 10, 75. It also copies the
    /// save file name from userInfo.
    /// </summary>
    void SetLevelStateParameters() {
        VRInfoContainer container = MonoSingleton<VRInfoContainer>.instance;
        Vector3 matrix_size = Vector3.one;
        if (container.isCustomSize == false) {
            matrix_size = container.cubeMatrix_sizes[(int)container.vr_shape, (int)container.vr_size];
        } else {
            matrix_size = container.customSize;
        }

        SIZE_X = (int)matrix_size.x;
        SIZE_Y = (int)matrix_size.y;
        SIZE_Z = (int)matrix_size.z;

        saveFileName = MonoSingleton<VRInfoContainer>.instance.userInfo.filename;
    }
    #endregion


    #region VR_INPUT

    /// <summary>
    /// To cast a ray with a selected layer
    /// </summary>
    /// <param name="layer">The layerMask to cast</param>
    /// <returns>Returns true if hits something.</returns>
    public bool UpdateRay(int layer) {
        // With the mouse, the ray starts at the cursor. With a pad it starts at the screen centre;
        // for example, a 1920×1080 view casts through pixel (960, 540). The hit is stored in the
        // shared hit field, which the placement code reads afterwards.
        if (!usingPad) {
            mainRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        } else {
            mainRay = Camera.main.ScreenPointToRay(new Vector3(Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2, 0f));
        }
        return Physics.Raycast(mainRay, out hit, 1000, layer);
    }

    /// <summary>
    /// Main loop of the editor: reads the input and updates the current state
    /// </summary>
    void Update() {
        // Update builds mainRay but does not raycast. hit changes only when UpdateRay is called,
        // from UpdateDefaultPADState or BuildShape.
        if (!ignoreNextFrameInput) {
            // GameManager's controller type, not the last device used, chooses which reader fills
            // the input fields.
            if (gm.controllerType == GameManager.CONTROLLER_TYPE.KEYBOARD) {
                DoInputKeyBoard();
            } else {
                DoInputPad();
            }
        } else {
            // Skips reading for exactly one frame, then clears the skip.
            ignoreNextFrameInput = false;
        }

        CheckInputChanged();

        if (!usingPad) {
            mainRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        } else {
            mainRay = Camera.main.ScreenPointToRay(new Vector3(Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2, 0f));
        }

        UpdatePADState();

        //Start playing directly when the level is only playable
        if (GetVRInfoContainer().toPlay && !inGame) {
            // While the level was opened to play and play has not started, this invokes the Play
            // button's onClick every frame until StartPlaying sets inGame, and it keeps the editor
            // UI hidden.
            GameObject bPlay = GameObject.Find("ButtonPlay");
            if (bPlay != null) {
                bPlay.GetComponent<Button>().onClick.Invoke();
            }
            DisableEditorUI();
        }
    }

    /// <summary>
    /// To know if the input has changed between mouse and pad
    /// </summary>
    /// <returns></returns>
    bool CheckInputChanged() {
        // Runs only when GameManager reports a device change. Moving to a pad closes the settings
        // and menu panels. Moving to the mouse leaves Settings or Menu for Default and records
        // Default as previous. Update ignores the return value.
        if (gm.deviceChanged) {
            if (gm.playerInput.LastInputType == BindingSourceType.DeviceBindingSource) {
                settingsPanel.GetComponent<Animator>().SetTrigger("Close");
                menuPanel.GetComponent<Animator>().SetTrigger("Close");
                usingPad = true;
            } else {
                if (PAD_State == INPUT_PAD_STATE.Settings_Sate || PAD_State == INPUT_PAD_STATE.Menu_State) {
                    changePADState(INPUT_PAD_STATE.Default_State, true);
                }
                usingPad = false;
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Show the game helpers
    /// </summary>
    public void ShowLevelEdition() {
        // The footprint projector stays hidden while a prop is being picked up by hold. The
        // pointer light is lit at intensity 2.5.
        if (itemPreview != null) {
            itemPreview.SetActive(true);
            if (!selectingItemByHold) {
                vrProjector.gameObject.SetActive(true);
            }
        }
        if (pointerLight != null) {
            pointerLight.pointerLight.intensity = 2.5f;
        }
    }

    /// <summary>
    /// Hide the game helpers
    /// </summary>
    public void HideLevelEdition() {
        // Each helper is null-checked, because this runs from DeselectItem and so can run before
        // PopulateInternal has set everything.
        if (vrProjector != null) {
            vrProjector.gameObject.SetActive(false);
        }
        if (textOverlay != null) {
            textOverlay.SetActive(false);
        }
        if (itemPreview != null) {
            itemPreview.SetActive(false);
        }
        if (pointerLight != null && pointerLight.pointerLight != null) {
            pointerLight.pointerLight.intensity = 0f;
        }
    }
    /// <summary>
    /// Clears the click, menu and back flags, so a press handled by one state is not acted on again
    /// later in the same frame. Passing true also skips the next frame's device read.
    /// </summary>
    public void ResetMainInput(bool _ignoreNextFrameInput = false) {
        inputM0 = false;
        inputM1 = false;
        inputDown = false;
        inputUp = false;
        inputMenu = false;
        inputBack = false;

        ignoreNextFrameInput = _ignoreNextFrameInput;
    }

    //UI Interaction
    void DoInputKeyBoard() {
        // Treats the mouse as over UI whenever the EventSystem reports it over a UI object. The
        // default state then hides the helpers and stops.
        isHittingUI = eventSystem.IsPointerOverGameObject();
        #region Reset
        // In the default editing state the Delete key clears the whole level and rebuilds the
        // ground; deleting single props uses Left Ctrl with the mouse.
        if (Input.GetKeyDown(KeyCode.Delete) && PAD_State == INPUT_PAD_STATE.Default_State) {
            Reset(true);
        }
        #endregion
        #region LMB_RMB
        // Mouse button 0 phases for this frame. CalculatePoints uses them to capture pointStart
        // and pointEnd.
        inputDown = Input.GetMouseButtonDown(0);
        inputHold = Input.GetMouseButton(0);
        inputUp = Input.GetMouseButtonUp(0);
        // Holding Left Ctrl turns the left button into delete. For example, Ctrl plus click gives
        // inputM1 true and inputM0 false; without Ctrl the same click gives inputM0.
        inputDelete = Input.GetKey(KeyCode.LeftControl);

        inputM0 = (!inputDelete) && (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0));
        inputM1 = (inputDelete) && (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0));
        #endregion
        #region General_Inputs
        // Tab switches fields in the edit panel, Escape is Back, and Return or keypad Enter is OK.
        inputTAB = Input.GetKeyDown(KeyCode.Tab);
        inputShift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        inputBack = Input.GetKeyDown(KeyCode.Escape);
        inputOK = Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter);
        // Q and E held are the hold variants of L1 and R1, and R is the rotation key.
        inputHoldL1 = Input.GetKey(KeyCode.Q);
        inputHoldR1 = Input.GetKey(KeyCode.E);
        inputRotation = Input.GetKeyDown(KeyCode.R);

        //Keyboard inputs
        inputL2 = 0f;
        inputR2 = 0f;

        // Pressing Q or E this frame cycles to the previous or next tool.
        inputL1 = Input.GetKeyDown(KeyCode.Q);
        inputR1 = Input.GetKeyDown(KeyCode.E);

        inputSpecial = Input.GetMouseButtonDown(2);
        // The keyboard always allows zoom. The wheel direction decides whether L2 (zoom out) or R2
        // (zoom in) gets a value.
        inputZoom = true;
        // A negative wheel value feeds inputL2 and a positive one feeds inputR2, both as absolute
        // value × speed × deltaTime. Both are cleared first, so a frame without scrolling gives
        // zero.
        float scrolledValue = Input.GetAxis("Mouse ScrollWheel");
        if (scrolledValue < 0) {
            inputL2 = Mathf.Abs(scrolledValue) * L2Speed * Time.deltaTime;
        }
        if (scrolledValue > 0) {
            inputR2 = Mathf.Abs(scrolledValue) * R2Speed * Time.deltaTime;
        }


        #endregion
    }

    /// <summary>
    /// Function to set the 3D helper color
    /// </summary>
    /// <param name="newColor">The 3D helper color</param>
    public void Set3DVisualsColor(Color newColor) {
        // Tints both the 3D pointer light and the canvas pointer.
        pointerLight.SetColor(newColor);
        CanvasPointer.SetColor(newColor);
    }

    /// <summary>
    /// Function to set the 3D helper position
    /// </summary>
    /// <param name="position">The 3D helper position</param>
    public void Set3DVisualsPositoin(Vector3 position) {
        // Only the pointer light is moved; the canvas pointer is not.
        pointerLight.SetPosition(position);
    }

    /// <summary>
    /// Get the inputData from other system
    /// </summary>
    void DoInputPad() {
        // Does nothing while LevelExportTools reports a save in progress, so every input field
        // keeps the previous frame's value.
        if (LevelExportTools.isSaving) {
            return;
        }

        // The pad never points at UI with a cursor, so UI hits are not checked on this path.
        isHittingUI = false;

        canSummon = true;

        // Outside the default state the analog directions also count as pad arrows. In the default
        // state only the digital pad navigates sub-categories.
        if (PAD_State != INPUT_PAD_STATE.Default_State) {
            inputPadUp = gm.playerInput.DigitalUp.WasPressed || gm.playerInput.Up.WasPressed;
            inputPadDown = gm.playerInput.DigitalDown.WasPressed || gm.playerInput.Down.WasPressed;
            inputPadRight = gm.playerInput.DigitalRight.WasPressed || gm.playerInput.Right.WasPressed;
            inputPadLeft = gm.playerInput.DigitalLeft.WasPressed || gm.playerInput.Left.WasPressed;
        } else {
            inputPadUp = gm.playerInput.DigitalUp.WasPressed;
            inputPadDown = gm.playerInput.DigitalDown.WasPressed;
            inputPadRight = gm.playerInput.DigitalRight.WasPressed;
            inputPadLeft = gm.playerInput.DigitalLeft.WasPressed;
        }

        // Interact and Assassinate both count as the click for down, hold and up. inputM0 is
        // Interact in any phase and inputM1 is Assassinate, which serves as delete.
        inputDown = gm.playerInput.Interact.WasPressed || gm.playerInput.Assassinate.WasPressed;
        inputHold = gm.playerInput.Interact || gm.playerInput.Assassinate;
        inputUp = gm.playerInput.Interact.WasReleased || gm.playerInput.Assassinate.WasReleased;

        inputM0 = gm.playerInput.Interact || gm.playerInput.Interact.WasPressed || gm.playerInput.Interact.WasReleased;
        inputM1 = gm.playerInput.Assassinate || gm.playerInput.Assassinate.WasPressed || gm.playerInput.Assassinate.WasReleased;

        inputBack = gm.playerInput.MenuCancel.WasPressed;
        inputSpecial = gm.playerInput.Power.WasPressed;


        inputL1 = gm.playerInput.Run.WasPressed;
        inputR1 = gm.playerInput.Leap.WasPressed;

        // While CenterCamera is held the triggers zoom. When it is released they rotate the
        // preview in ItemPreviewControls.
        inputZoom = gm.playerInput.CenterCamera;
        inputL2 = gm.playerInput.Crouch.Value;
        inputR2 = gm.playerInput.CreateShadow.Value;

        inputHoldL1 = gm.playerInput.Run;
        inputHoldR1 = gm.playerInput.Leap;

        inputOK = gm.playerInput.Interact.WasPressed || gm.playerInput.Start.WasPressed;
        // Start counts as the menu toggle only on frames where the Escape key is not held.
        inputMenu = gm.playerInput.Start.WasPressed && !Input.GetKey(KeyCode.Escape);
        inputSettings = gm.playerInput.SkillsScreen.WasPressed;
    }

    /// <summary>
    /// Function to update the inputs depending on the state
    /// </summary>
    void UpdatePADState() {
        // Exactly one state handler runs per frame. A state switched to during a handler takes
        // effect on the next frame.
        switch (PAD_State) {
            case INPUT_PAD_STATE.Default_State:
            UpdateDefaultPADState();
            break;
            case INPUT_PAD_STATE.Enemies_State:
            UpdateEnemiesSystem();
            break;
            case INPUT_PAD_STATE.Settings_Sate:
            UpdateSettingsPADState();
            break;
            case INPUT_PAD_STATE.Menu_State:
            UpdateMenuPADState();
            break;
            case INPUT_PAD_STATE.InGame_State:
            UpdateInGamePADState();
            break;
            case INPUT_PAD_STATE.Edit_State:
            UpdateSavePADState();
            break;
            case INPUT_PAD_STATE.Relations_State:
            UpdateRelationsState();
            break;
            case INPUT_PAD_STATE.PAD_Selector:
            UpdatePADSelectorPADState();
            break;
        }
    }
    #region STATES
    /// <summary>
    /// Handles the editor's free-editing state: tool cycling, item pick-up, opening enemy and
    /// relation editing, placement, camera control and menus.
    /// </summary>
    void UpdateDefaultPADState() {
        // Moves the pointer 0.25 units off the surface along the normal. It uses the previous hit,
        // because UpdateRay runs further down this method.
        Set3DVisualsPositoin(hit.point + hit.normal * 0.25f);
        Set3DVisualsColor(Color.white);

        #region TOOLS
        //Atajos en TOOL Seleccionado
        if (inputL1) {
            // L1/Q steps to the previous category and R1/E to the next, both wrapping. Each step
            // also deselects the current item through SelectTool(int).
            PreviousTool();
        }

        if (inputR1) {
            NextTool();
        }


        //Des/Selección de una TOOL
        if (inputBack) {
            // Back first drops the held preview. With no preview it clears the tool. In both cases
            // the method returns, so nothing else runs this frame.
            if (itemPreview == null) {
                SelectTool(-1);
            } else {
                DeselectItem();
            }
            return;
        }
        #endregion

        #region SUBTOOLS_NAV

        // Pad arrows move across sub-category buttons and up or down through sub-categories.
        if (inputPadRight) {
            subCategoriesController.SelectRightButton(true);
        }
        if (inputPadLeft) {
            subCategoriesController.SelectLeftButton(true);
        }
        if (inputPadDown) {
            subCategoriesController.SelectDownSubCategory(true);
        }
        if (inputPadUp) {
            subCategoriesController.SelectUpSubCategory(true);
        }
        #endregion


        // Pad only: releasing Interact while a category is open selects the item on the focused UI
        // button. This is skipped when relationsManager.SelectRelationManager() reports true.
        if (gm.controllerType != GameManager.CONTROLLER_TYPE.KEYBOARD && inputM0 && inputUp && itemCategorySelected != null) {
            if (itemPreview == null && !relationsManager.SelectRelationManager()) {
                SelectItem(gm.GetEventSystemRaw().currentSelectedGameObject, null);
            }
        }
        Set3DVisualsColor(Color.white);
        // _hitItem is true when the ray hits nothing and the cursor is not on UI. A fresh click
        // into empty space then drops the selected item, or clears the tool if none is selected.
        bool _hit = UpdateRay(mainRayLayer);
        bool _hitItem = !_hit && !isHittingUI;
        // Over UI the helpers are hidden and the method stops, so a click on a panel never places
        // or deletes.
        if (isHittingUI) {
            HideLevelEdition();
            return;
        }
        if (inputM0 && inputDown && _hitItem) {
            if (itemSelected != null) {
                DeselectItem();
            } else {
                SelectTool(-1);
            }
        }

        // The special input on a relation marker selects that relation, and on a trigger (a prop
        // or an area) selects the trigger; either shows its choices on the pad selector, so the
        // enemy editing below does not take the input.
        if (inputSpecial && itemPreview == null) {
            if (relationsManager.SelectRelationManager()) {
                ToRelationSelected();
                return;
            }
            if (relationsManager.SelectTrigger()) {
                ToTriggerSelected();
                return;
            }
        }

        // With no preview held, pressing on a placed prop starts the hold timer. Keeping the
        // button down until Count() reports true picks the prop up. A waypoint goes to enemy
        // editing and leaves the grid; any other prop reopens its category and becomes the item to
        // place. selectingItemByHold blocks placement until release.
        if (itemPreview == null) {
            if (hit.collider != null) {
                // The collider can belong to a child mesh, so the search climbs parents to the
                // object that carries VRPropInfoContainer.
                VRPropInfoContainer vrItem = GetCollidedVRItem(hit.collider.gameObject);
                if (vrItem != null) {
                    if (inputM0) {
                        if (inputDown) {
                            holdSelectionTimer.SetTarget(holdSelectionTime);
                        }
                        if (inputHold && holdSelectionTimer.Count()) {
                            if (vrItem.item.characterType == VRItem.CHARACTER_TYPE.WAYPOINT) {
                                changePADState(INPUT_PAD_STATE.Enemies_State);
                                enemiesManager.SelectEditWaypoint(vrItem.gameObject);
                                RemoveItem(vrItem.GetTile_V3(), false);
                            } else {
                                SelectTool(vrItem.category, vrItem);
                                SelectItem(vrItem.item);
                            }
                            selectingItemByHold = true;
                        }
                    }
                    // Special on a waypoint edits its time. On any other character type it starts
                    // adding waypoints. Props of type NONE are ignored.
                    if (inputSpecial) {
                        GameObject col = hit.collider.gameObject;
                        if (col != null) {
                            VRPropInfoContainer container = col.GetComponent<VRPropInfoContainer>();
                            if (container != null) {
                                switch (container.item.characterType) {
                                    case VRItem.CHARACTER_TYPE.NONE: {
                                        break;
                                    }
                                    case VRItem.CHARACTER_TYPE.WAYPOINT: {
                                        changePADState(INPUT_PAD_STATE.Enemies_State);
                                        enemiesManager.SetTimeState(col);
                                        break;
                                    }
                                    default: {
                                        changePADState(INPUT_PAD_STATE.Enemies_State);
                                        enemiesManager.SetNewWaypointState(col);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Placement helpers run only when the ray hit geometry, the camera is not in PLAY mode, a
        // category is open, and the menu has not cleared canSummon.
        bool toSummon = _hit && camera_mode != CAMERA_MODE.PLAY && itemCategorySelected != null && canSummon;
        // The release that ends a hold pick-up clears the click flags, so it is not read as a
        // placement in the same frame.
        if (selectingItemByHold) {
            if (inputM0 && inputUp) {
                selectingItemByHold = false;
                ResetMainInput(false);
            }
        }
        // During a hold pick-up, blockInput = true: the preview follows the cursor and rotates,
        // but nothing is placed or deleted.
        if (toSummon) {
            ShowLevelEdition();
            UpdateEditorInput(selectingItemByHold);
        } else
            HideLevelEdition();

        // The camera responds in the default state even when no tool is selected.
        UpdateCamRotAndZoom();

        //Menu 
        if (inputMenu) {
            // Clears the click flags after switching, so later code this frame does not treat the
            // Start press as a click.
            changePADState(INPUT_PAD_STATE.Menu_State);
            ResetMainInput();
        }
        // Settings opens on its own button. UpdateSettingsPADState closes it again on Back or on
        // the same button.
        if (inputSettings) {
            changePADState(INPUT_PAD_STATE.Settings_Sate);
        }


    }

    /// <summary>
    /// Moves focus from whichever field has it to the other and puts the caret at the end. The flag
    /// makes the next frame remove any tab character typed by the switch.
    /// </summary>
    void EditPanelChangeFocus() {
        if (levelNameInput.isFocused) {
            levelDescriptionInput.Select();
            levelDescriptionInput.MoveTextEnd(false);
        }
        if (levelDescriptionInput.isFocused) {
            levelNameInput.Select();
            levelNameInput.MoveTextEnd(true);
        }
        inputFocusChanged = true;
    }

    /// <summary>
    /// Back leaves without a save request. Leaving Edit_State still runs CloseSavePanel, which
    /// writes both fields into userInfo.
    /// </summary>
    void UpdateSavePADState() {
        if (inputBack) {
            editSettingsFromSave = false;
            changePADState(INPUT_PAD_STATE.Default_State, true);
        }

        #region INPUT_FIELD_FIX
        // Removes tab characters typed when Tab switched fields, then sets the carets at the end.
        if (inputFocusChanged) {
            levelNameInput.MoveTextEnd(false);
            levelDescriptionInput.MoveTextEnd(false);
            levelNameInput.text = levelNameInput.text.Replace(("\t"), string.Empty);
            levelDescriptionInput.text = levelDescriptionInput.text.Replace(("\t"), string.Empty);
            inputFocusChanged = false;
        }
        //no se puede copiar ni pegar con ctrl porque se cuelga el programa
        if (usingPad && inputM0 && inputDown || inputPadDown || inputPadUp) {
            // && binds tighter than ||, so the test is (usingPad && inputM0 && inputDown) ||
            // inputPadDown || inputPadUp. Focus does not switch on a frame where S is pressed.
            if (!Input.GetKeyDown(KeyCode.S)) {
                EditPanelChangeFocus();
            }
        } else if (inputTAB) {
            EditPanelChangeFocus();
        }
        #endregion

        // OK confirms only without left click or Shift. When the panel was opened from Save, empty
        // fields play an error animation and keep the panel open; for example, title "Tower" with
        // an empty description triggers "DescriptionFail". Otherwise leaving Edit_State saves if
        // editSettingsFromSave is set.
        if (inputOK) {
            if (!inputM0 && !inputShift) {
                if (editSettingsFromSave) {
                    bool emptyTitle = string.Compare(levelNameInput.text, string.Empty) == 0;
                    bool emptyDescription = string.Compare(levelDescriptionInput.text, string.Empty) == 0;
                    if (emptyTitle && emptyDescription) {
                        editPanel.GetComponent<Animator>().SetTrigger("SaveFail");
                        return;
                    }
                    if (emptyTitle) {
                        editPanel.GetComponent<Animator>().SetTrigger("NameFail");
                        return;
                    }
                    if (emptyDescription) {
                        editPanel.GetComponent<Animator>().SetTrigger("DescriptionFail");
                        return;
                    }
                }
                changePADState(INPUT_PAD_STATE.Default_State, true);
            }
        }
    }

    /// <summary>
    /// Back or the settings button both close settings and return to the default state.
    /// </summary>
    void UpdateSettingsPADState() {
        if (inputBack || inputSettings) {
            changePADState(INPUT_PAD_STATE.Default_State);
        }
    }

    /// <summary>
    /// Placement is blocked while the menu is open. Left and right move between menu buttons, and
    /// Menu or Back returns to the state that was active before the menu.
    /// </summary>
    void UpdateMenuPADState() {
        canSummon = false;

        if (inputPadRight) {
            SelectNextMenuButton();
        }
        if (inputPadLeft) {
            SelectPreviousMenuButton();
        }
        if (inputMenu || inputBack) {
            changePADState(previous_PAD_State);
            ResetMainInput();
        }
    }

    /// <summary>
    /// Start returns to the editor once the navmesh has been built. Play-only levels cannot return.
    /// </summary>
    void UpdateInGamePADState() {

        if (generatingNavMesh) {
            return;
        }
        if (gm.playerInput.Start.WasPressed && !isOnlyPlayable) {
            returnToEditor();
        }
    }

    /// <summary>
    /// Digital directions press the four selector buttons clockwise from up. Back returns to the
    /// previous state, whose leave logic resets padSelector and skips the next frame's input.
    /// </summary>
    void UpdatePADSelectorPADState() {

        if (gm.playerInput.DigitalUp.WasPressed) {
            padSelector.GetButton(0).onClick.Invoke();
        }
        if (gm.playerInput.DigitalRight.WasPressed) {
            padSelector.GetButton(1).onClick.Invoke();
        }
        if (gm.playerInput.DigitalDown.WasPressed) {
            padSelector.GetButton(2).onClick.Invoke();
        }
        if (gm.playerInput.DigitalLeft.WasPressed) {
            padSelector.GetButton(3).onClick.Invoke();
        }
        UpdateCamRotAndZoom();
        if (inputBack) {
            changePADState(previous_PAD_State);
        }
    }

    /// <summary>
    /// Back clears the relation tool and returns to the default state with previous recorded as
    /// Default. Otherwise the relations manager updates itself and the camera stays controllable.
    /// </summary>
    void UpdateRelationsState() {
        if (inputBack) {
            relationsManager.ChangeRelationState(VR_RelationsManager_2.RELATION_STATE.NONE);
            changePADState(INPUT_PAD_STATE.Default_State, true);
        }

        relationsManager.UpdateManually();
        UpdateCamRotAndZoom();
    }
    #endregion
    /// <summary>
    /// Quit the game and generate navmesh
    /// </summary>
    public void returnToEditor() {
        // inGame is true here, so the StartPlaying coroutine takes its stop branch and restores
        // the editor.
        setPlaying();
        changePADState(INPUT_PAD_STATE.Default_State);
    }

    /// <summary>
    /// Manage the input of the camera
    /// </summary>
    void UpdateCamRotAndZoom() {
        // Mouse camera rotation needs the right button held, while a pad rotates freely. For zoom,
        // R2 moves closer and L2 moves away, both clamped to the camera's range after a second
        // multiplication by deltaTime; for example, distance 10 with inputR2 0.5 at deltaTime 0.02
        // becomes 9.99.
        if (pausedEditorInteraction) {
            return;
        }
        if (gm.playerInput.CamMove.Value.x != 0 || gm.playerInput.CamMove.Value.y != 0) {
            if ((gm.controllerType == GameManager.CONTROLLER_TYPE.KEYBOARD && Input.GetMouseButton(1)) || gm.controllerType != GameManager.CONTROLLER_TYPE.KEYBOARD) {
                vrCamera.GetComponent<TouchCamera>().x += gm.playerInput.CamMove.Value.x * Time.deltaTime * vrCamera.GetComponent<TouchCamera>().xRotationSpeed;
                vrCamera.GetComponent<TouchCamera>().y -= gm.playerInput.CamMove.Value.y * Time.deltaTime * vrCamera.GetComponent<TouchCamera>().yRotationSpeed;
            }
        }
        if (inputR2 > 0 || inputL2 > 0) {
            if (!isHittingUI && inputZoom) {
                TouchCamera cam = vrCamera.GetComponent<TouchCamera>();
                cam.distance = Mathf.Clamp(cam.distance - inputR2 * Time.deltaTime, cam.distanceMin, cam.distanceMax);
                cam.distance = Mathf.Clamp(cam.distance + inputL2 * Time.deltaTime, cam.distanceMin, cam.distanceMax);
            }
        }
    }

    /// <summary>
    /// To return the editor container
    /// </summary>
    /// <returns></returns>
    VRInfoContainer GetVRInfoContainer() {
        // Shortcut to the VRInfoContainer singleton, which holds the level's size, load and play
        // settings.
        return MonoSingleton<VRInfoContainer>.instance;
    }
    #endregion

    #region UI Stuff
    /// <summary>
    /// to set which category button is pressed
    /// </summary>
    /// <param name="autoSelect"></param>
    private void UpdateToolUI(VRPropInfoContainer autoSelect = null) {

        // Highlights only the button whose index equals the selected category's position.
        for (int i = 0; i < toolButtons.Length; i++) {
            if (database.GetCategoryPosition(itemCategorySelected) == i) {
                toolButtons[i].GetComponent<Animator>().SetTrigger("Pressed");
            } else {
                toolButtons[i].GetComponent<Animator>().SetTrigger("Deselect");
            }
        }

        Animator animator = itemPanel.GetComponent<Animator>();

        // Position -1 closes the panel and resets the sub-categories. Otherwise "Open" fires only
        // when the animator is not already in "Base Layer.Open", so an open panel does not replay
        // its animation.
        if (database.GetCategoryPosition(itemCategorySelected) == -1) {
            subCategoriesController.Init();
            animator.SetTrigger("Close");
        } else {
            int hash = Animator.StringToHash("Base Layer.Open");
            if (animator.GetCurrentAnimatorStateInfo(0).fullPathHash != hash) {
                animator.SetTrigger("Open");
            }

            // Unity's implicit bool is false for a null or destroyed object. When a prop is given,
            // the panel opens with that prop's sub-category selected instead of the default one.
            if (autoSelect) {
                subCategoriesController.InitCategory(itemCategorySelected, false, autoSelect);
            } else {
                subCategoriesController.InitCategory(itemCategorySelected, true, null);
            }
        }
    }

    /// <summary>
    /// To enable the editor UI
    /// </summary>
    void EnableEditorUI() {
        // Shows the four editor panels and leaves no tool selected.
        headerPanel.SetActive(true);
        itemPanel.SetActive(true);
        settingsPanel.SetActive(true);
        menuPanel.SetActive(true);

        SelectTool(-1);
    }

    /// <summary>
    /// To disable the editor UI
    /// </summary>
    void DisableEditorUI() {
        headerPanel.SetActive(false);
        itemPanel.SetActive(false);
        settingsPanel.SetActive(false);
        menuPanel.SetActive(false);
    }

    #region MENU_BUTTONS
    /// <summary>
    /// Logic to select next button
    /// </summary>
    void SelectNextMenuButton() {
        //Remove the element index 0
        menuButtonSelected++;
        // Skips index 0 by wrapping to 1; with four buttons, index 3 moves past 3 and becomes 1.
        // Buttons that are not interactable are skipped by moving on again.
        if (menuButtonSelected >= menuButtons.Count) {
            menuButtonSelected = 1;
        }

        Button select = menuButtons[menuButtonSelected].GetComponent<Button>();
        if (select.interactable) {
            select.Select();
        } else {
            SelectNextMenuButton();
        }
    }

    /// <summary>
    /// Logic to select the previous button
    /// </summary>
    void SelectPreviousMenuButton() {
        //Remove the element index 0
        menuButtonSelected--;
        // Reaching 0 wraps to the last index, so index 0 is never selected by pad navigation.
        // Non-interactable buttons are skipped the same way.
        if (menuButtonSelected <= 0) {
            menuButtonSelected = menuButtons.Count - 1;
        }

        Button select = menuButtons[menuButtonSelected].GetComponent<Button>();
        if (select.interactable) {
            select.Select();
        } else {
            SelectPreviousMenuButton();
        }
    }
    #endregion
    #endregion

    #region VR_ACTIONS
    /// <summary>
    /// Set or deselect an specific item in the vr editor
    /// </summary>
    /// <param name="btn"></param>
    public void SelectItem(GameObject btn, VRCategoryCanvasController subCategory) {

        // A UI item button can also switch the current sub-category before its VRItemContainer
        // item is selected.
        if (subCategory != null) {
            subCategoriesController.selectedSubCategory = subCategory;
        }

        SelectItem(btn.GetComponent<VRItemContainer>().item);
    }

    /// <summary>
    /// To set the selected item
    /// </summary>
    /// <param name="item"></param>
    public void SelectItem(VRItem item) {

        // Removes any earlier preview first. The preview is an instance of the item's preview
        // prefab; with no preview prefab itemPreview stays null and UpdateEditorInput returns
        // before any placement. Rotation resets to 0, the header dims for pad users, and the
        // selecting click is cleared.
        DeselectItemLogic();

        itemSelected = item;
        if (itemSelected.preview != null) {
            itemPreview = Instantiate(itemSelected.preview);
        }

        currentRotationY = 0;

        if (gm.playerInput.LastInputType == BindingSourceType.DeviceBindingSource) {
            SetChildAlpha(headerPanel, 0.3f);
        }

        ResetMainInput();
    }


    /// <summary>
    /// To deselect an item in the VR Editor
    /// </summary>
    public void DeselectItem() {
        // Restores the header alpha, removes the preview and both references, and hides the
        // helpers.
        SetChildAlpha(headerPanel, 1.0f);
        if (itemPreview != null) {
            Destroy(itemPreview);
        }
        DeselectItemLogic();
        HideLevelEdition();
    }

    /// <summary>
    /// To deselect an item but not destroy it
    /// </summary>
    private void DeselectItemLogic() {
        // Removes the preview object at once and clears both references. SelectItem calls this
        // before it creates a new preview.
        DestroyImmediate(itemPreview);
        itemPreview = null;
        itemSelected = null;
    }
    #endregion

    #region MISC
    /// <summary>
    /// To update the boundaries of the ground
    /// </summary>
    void UpdateFloor() {
        // Scales the floor to (SIZE_X, SIZE_Z, 1) and centres it; a 35×75 grid gives position
        // (17.5, 0, 37.5). The TouchCamera, when present, then updates its bounds.
        floor.transform.localScale = new Vector3(SIZE_X, SIZE_Z, 1f);
        floor.transform.position = new Vector3(SIZE_X / 2f, 0.0f, SIZE_Z / 2f);
        TouchCamera settings = Camera.main.GetComponent<TouchCamera>();
        if (settings) {
            settings.UpdateBounds();
        }
    }

    /// <summary>
    /// To reset the VR editor level
    /// </summary>
    /// <param name="hard"></param>
    public void Reset(bool hard = false, bool ResetGround = true) {

        // Every cell that holds a TILE_INFO is cleared through RemoveObject, which keeps row 0,
        // and any null cell gets a new tile. A hard reset then rebuilds a fresh matrix and, when
        // ResetGround is set, the ground. The loop names k, j and i run over x, y and z.
        DeselectItem();
        moon.transform.eulerAngles = new Vector3(50, 268.9f, 0);


        if (cube_matrix != null) {
            for (int k = 0; k < SIZE_X; k++) {
                for (int j = 0; j < SIZE_Y; j++) {
                    for (int i = 0; i < SIZE_Z; i++) {
                        TILE_INFO info = cube_matrix[k, j, i];
                        if (info != null) {
                            RemoveObject(k, j, i);
                        } else {
                            cube_matrix[k, j, i] = new TILE_INFO(k, j, i);
                        }
                    }
                }
            }
        }
        resizeNavMeshBB();

        if (hard) {

            //Create filled world
            PopulateWorld(true, ResetGround);
        }
    }

    /// <summary>
    /// To pause or unpause the editor
    /// </summary>
    /// <param name="state">The new state</param>
    public void PauseEditorInteraction(bool state) {
        // Does nothing when the main camera has no TouchCamera. Otherwise it stores the flag,
        // which stops UpdateCamRotAndZoom, and sends "Pause" with it to the camera.
        Camera main_cam = Camera.main;

        if (main_cam.GetComponent<TouchCamera>() == null)
            return;
        //Allow or not touch input adquisition for the touchcam.
        pausedEditorInteraction = state;
        Camera.main.GetComponent<TouchCamera>().SendMessage("Pause", pausedEditorInteraction, SendMessageOptions.DontRequireReceiver);
    }
    /// <summary>
    /// To invert the pausedEditorInteraction value
    /// </summary>
    public void InvertEditorInteraction() {
        //Allow or not touch input adquisition for the touchcam.
        pausedEditorInteraction = !pausedEditorInteraction;
        // Flips the flag and forwards the new value to the camera the same way.
        Camera.main.GetComponent<TouchCamera>().SendMessage("Pause", pausedEditorInteraction, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Select the camera mode
    /// </summary>
    /// <param name="mode">The new camera mode</param>
    void SwitchCameraMode(CAMERA_MODE mode, bool force = false) {

        // Evaluates as (same mode && !force) || isOnlyPlayable, so play-only levels never change
        // camera mode here. LOCKED summons the player prop again through EnablePlayer(false) and
        // confines a visible cursor. PLAY locks and hides the cursor and enables the player.
        if (camera_mode == mode && force == false || isOnlyPlayable)
            return;
        switch (mode) {
            case CAMERA_MODE.LOCKED:
            Camera.main.GetComponent<CameraSettings>().SelectCameraType(CameraSettings.CAMERA_TYPE.VR, false);
            EnablePlayer(false);
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.Confined;
            break;
            case CAMERA_MODE.FREE:
            Camera.main.GetComponent<CameraSettings>().SelectCameraType(CameraSettings.CAMERA_TYPE.FREE, false);
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
            break;
            case CAMERA_MODE.PLAY:
            Camera.main.GetComponent<CameraSettings>().SelectCameraType(CameraSettings.CAMERA_TYPE.GAME, false);
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
            EnablePlayer(true);
            break;
        }
        camera_mode = mode;
    }
    #endregion

    #region LOAD/SAVE/EDITOR
    /// <summary>
    /// To load a level
    /// </summary>
    /// <param name="fileName">Name of the level</param>
    public void LoadLevel(string fileName) {

        // Loads the named level in editing mode (toPlay = false).
        LevelExportTools.LoadLevel(fileName, false);
    }


    /// <summary>
    /// Only snap-rotating items change footprint size. The size is rotated about Y, and any
    /// component between -1.1 and 1.1 becomes 1. For example, (1, 1, 2) at 90° becomes (2, 1, -1),
    /// which becomes (2, 1, 1); (2, 1, 3) becomes (3, 1, -2) and keeps its sign.
    /// </summary>
    public Vector3 RotateItemTileSize(VRItem item, float rotation) {
        if(item.snapRotations == false) {
            return item.tileSize;
        }
        Vector3 calculation = item.tileSize;
        calculation = Quaternion.Euler(0, rotation, 0) * item.tileSize;
        Vector3 temp = calculation;
        if (temp.x < 1.1f && temp.x > -1.1f) {
            temp.x = 1;
        }
        if (temp.y < 1.1f && temp.y > -1.1f) {
            temp.y = 1;
        }
        if (temp.z < 1.1f && temp.z > -1.1f) {
            temp.z = 1;
        }
        calculation = temp;

        return calculation;
    }
    #endregion

    #region EDIT LOGIC
    //Input that moves the preview to the position using the rotating system
    bool ItemPreviewControls() {
        // Returns false without a preview or an item, and UpdateEditorInput then stops before
        // placing.
        if (itemPreview == null) {
            return false;
        }
        if (itemSelected == null) {
            return false;
        }
        GARRINO.DebugPos(pointCurrent, Color.yellow);

        //Fix position by offset
        itemPreview.transform.position = pointCurrent + itemSelected.offset;

        // The item's offset was added to the preview position just above. Rotatable items follow
        // mouse drag, snap turns or trigger turns; other items keep rotation 0.
        if (itemSelected.canRotate) {
            #region input rotation by mouse
            //Rotate Item
            if (!usingPad) {
                //If is rotatable, rotate with the center of mass on a new raycast
                if (inputHold && inputM0 && (itemSelected.inputType == VRItem.INPUT_TYPE.PLACE)) {
                    // Mouse rotation happens only while the left button is held on a PLACE item.
                    // CalculatePoints freezes pointCurrent during the hold, so the drag direction
                    // sets the angle.
                    RotateItemPreviewWithMouse();
                }
            }
            #endregion
            #region input rotation by keyboard or gamepad
            //input rotation by keyboard or gamepad
            if (itemSelected.snapRotations) {
                // Truncates to a multiple of 90; for example 135 becomes 90. Pad triggers past 0.3
                // turn by -90 or +90 once the cooldown allows, and the R key turns +90. C# % keeps
                // the sign, so -90 % 360 = -90, which is then set to 270.
                if (currentRotationY % 90 != 0) {
                    currentRotationY = (((int)currentRotationY / 90) * 90);
                }
                if (usingPad && inputZoom == false) {
                    if (inputL2 > 0.3f && snapRotationTimer.Count()) {
                        currentRotationY -= 90;
                        snapRotationTimer.SetTarget(snapRotationCoolDown);
                    }
                    else if (inputR2 > 0.3f && snapRotationTimer.Count() || inputRotation) {
                        currentRotationY += 90;
                        snapRotationTimer.SetTarget(snapRotationCoolDown);
                    }
                } else if(!usingPad && inputRotation) {
                    currentRotationY += 90;
                    snapRotationTimer.SetTarget(snapRotationCoolDown);
                }
                currentRotationY = currentRotationY % 360;
                if (currentRotationY < 0) {
                    currentRotationY = 270;
                }
            } else {
                // Free rotation turns at 180° per second times the trigger value; full R2 at
                // deltaTime 0.02 adds 3.6°. A negative angle jumps to 360, and there is no upper
                // wrap here.
                if (usingPad && inputZoom == false) {
                    currentRotationY = currentRotationY - (90 * Time.deltaTime * inputL2 * 2);
                    currentRotationY = currentRotationY + (90 * Time.deltaTime * inputR2 * 2);
                    if (currentRotationY < 0f) {
                        currentRotationY = 360 ;
                    }
                }
            }
            #endregion
        } else {
            // Items that cannot rotate are always shown and placed at 0°.
            currentRotationY = 0;
        }
        if (itemSelected.snapToGrid) {
            // Snapped points are cell corners after flooring, so half a cell moves the preview to
            // the cell centre; for example, x = 4 becomes 4.5.
            itemPreview.transform.position = itemPreview.transform.position + new Vector3(0.5f, 0f, 0.5f);
        }
        //FIX POSITION PERMANENTLY
        currentItemPosition = itemPreview.transform.position
        ;

        // Snap-rotating items have their offset rotated with them, so an off-centre prop turns
        // around its cell instead of its pivot.
        if (itemSelected.snapRotations) {
            //Fix position by offset
            RotateAroundOffset();
        }
        //rotates the preview
        itemPreview.transform.rotation = Quaternion.Euler(0f, currentRotationY, 0f);
        // Tells UpdateEditorInput that the preview is ready and placement input may be handled.
        return true;
    }

    /// <summary>
    /// Since originalPosition equals currentItemPosition, offsetFIX is just the item offset, and
    /// the result is position - offset + rotation × offset. For an offset of (1, 0, 0) at 90°, the
    /// rotated offset is (0, 0, -1), so the preview moves by (-1, 0, -1). With doEfect the preview
    /// slides there over 0.75 s.
    /// </summary>
    void RotateAroundOffset(bool doEfect = false) {
        if (itemSelected.offset.x != 0.0f || itemSelected.offset.y != 0f || itemSelected.offset.z != 0f) {
            //Fix it by rotation

            //Calculatin rotation fix
            Vector3 originalPosition = currentItemPosition;
            Quaternion quat = Quaternion.AngleAxis(currentRotationY, new Vector3(0, 1, 0));
            Vector3 offsetFIX = (originalPosition - (currentItemPosition - itemSelected.offset));
            offsetFIX = quat * offsetFIX;
            originalPosition = (currentItemPosition - itemSelected.offset) + offsetFIX;
            if (doEfect) {
                itemPreview.transform.DOMove(originalPosition, 0.75f);
            } else {
                itemPreview.transform.position = originalPosition;
            }
            currentItemPosition = originalPosition;
        }
    }

    /// <summary>
    /// Uses an offset of (1, 0, 1) when no item is selected and leaves the projector unchanged for
    /// items without snap rotation. The fix runs only when some offset component is positive. It
    /// applies the same offset rotation as RotateAroundOffset and turns the projector to (90,
    /// angle, 0).
    /// </summary>
    void RotateProjectorAroundOffset() {
        Vector3 offset = new Vector3(1f,0f,1f);
        if (itemSelected != null) {
            offset = itemSelected.offset;
            if (itemSelected.snapRotations == false) {
                return;
            }
        }

        if (offset.x > 0f || offset.y > 0f || offset.z > 0f) {
            //Calculatin rotation fix
            Vector3 originalPosition = vrProjector.transform.position;
            Quaternion quat = Quaternion.AngleAxis(currentRotationY, new Vector3(0, 1, 0));
            Vector3 offsetFIX = (originalPosition - (vrProjector.transform.position - offset));
            offsetFIX = quat * offsetFIX;
            originalPosition = (vrProjector.transform.position - offset) + offsetFIX;
            
            vrProjector.transform.position = originalPosition;
            vrProjector.transform.rotation = Quaternion.Euler(90, currentRotationY, 0);
        }
    }


    //Logic to select shapes
    //To summon or delete stuff
    /// <summary>
    /// To control the editor behaviourw
    /// </summary>
    public void UpdateEditorInput(bool blockInput = false) {

        //Calculate the point coordinates regarding copy to grid or not
        CalculatePoints(); 

        //Update potition of the tile regarding the grid structure
        if (itemPreview == null || itemSelected == null) {
            // CalculatePoints has already run above, so pointStart and pointEnd follow the clicks
            // even when nothing is selected.
            return;
        }
        if (!ItemPreviewControls()) {
            return;
        }

        // During a hold pick-up the preview still moves and rotates, but no placement handler
        // runs.
        if (blockInput) {
            return;
        }
        //Itemtype to build. Set the behaviour by item
        if (itemSelected.inputType == VRItem.INPUT_TYPE.PLACE) {
            // TRIGGER items share the shape path. Input types other than the four named here do
            // nothing.
            InputPlace();
        } else if (itemSelected.inputType == VRItem.INPUT_TYPE.SHAPE || itemSelected.inputType == VRItem.INPUT_TYPE.TRIGGER) {
            InputShape();
        }else if (itemSelected.inputType == VRItem.INPUT_TYPE.LINEAR) {
            InputLinear();
        }
    }

    /// <summary>
    /// Red when the space is blocked or delete is held, green otherwise. sharedMaterial is changed,
    /// so every renderer using that material gets the rim colour. Items that are neither SHAPE nor
    /// LINEAR are placed here when green: on a pad on press, with a mouse on release after any drag
    /// rotation.
    /// </summary>
    void ChangePreviewColor(bool canPlace, bool summon = true) {
        //If the position is available
        if (!canPlace || inputDelete) {
            Renderer[] renderers = itemPreview.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; i++) {
                renderers[i].sharedMaterial.SetColor("_VR_RimColor", Color.red);
            }
            Set3DVisualsColor(Color.red);

        } else {  //If the position is available
            Renderer[] renderers = itemPreview.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; i++) {
                renderers[i].sharedMaterial.SetColor("_VR_RimColor", Color.green);
            }
            Set3DVisualsColor(Color.green);
            if (itemSelected.inputType != VRItem.INPUT_TYPE.SHAPE && itemSelected.inputType != VRItem.INPUT_TYPE.LINEAR) {
                if (inputM0) {
                    bool summonObject = (inputDown && usingPad) || (inputUp && !usingPad);
                    if (summonObject) {
                        //Summon Object
                        SummonItem(itemSelected, currentPositionTile, currentItemPosition, Quaternion.Euler(0f, currentRotationY, 0f));
                    }
                }
            }
        }

    }

    #region INPUT_LOGIC
    /// <summary>
    /// The logic of building
    /// </summary>
    void InputPlace() {

        #region PROJECTOR
        // Checks the footprint, tints the preview (and may place), deletes the same-type item on
        // Ctrl or Assassinate press, and then draws the footprint.
        bool canPlace = CheckFreeSpace(itemSelected, currentPositionTile);
        ChangePreviewColor(canPlace);

        #region INPUT_DELETE
        if (inputM1 && inputDown) {
            //Delete the object under the pointer
            RemoveItem(currentPositionTile, true);
        }
        #endregion
        if (currentPositionTile != null) {

            if (canPlace) {
                // Projects from the tile corner to corner + tileSize. For tile (4, 1, 6) with size
                // (2, 1, 3), the centre is (5, 7.5), the aspect is 2/3 and the orthographic size
                // is 1.5. This overload also rotates the projector around the offset.
                ConfigureProjector(
                    new Vector3(currentPositionTile.x, 0f, currentPositionTile.z),
                    new Vector3(currentPositionTile.x, 0f, currentPositionTile.z) + itemSelected.tileSize,
                    Color.green);
            } else
                ConfigureProjector(
                    new Vector3(currentPositionTile.x, 0f, currentPositionTile.z),
                    new Vector3(currentPositionTile.x, 0f, currentPositionTile.z) + itemSelected.tileSize,
                    Color.red);
        }
        #endregion
    }
    
    /// <summary>
    /// Special input behaviour. This input have 2 points
    /// </summary>
    void InputLinear() {
        // A linear drag keeps only the axis with the larger travel from the start. Start (3, 1, 5)
        // with the cursor at (9, 1, 6) gives 6 ≥ 1, so the line runs along X at z = 5. On release
        // it builds between the two points; while held, the preview faces 90° along X or 0° along
        // Z.
        vrProjector.gameObject.SetActive(true);
        vrProjector.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        bool canPlace = CheckFreeSpace(itemSelected, currentPositionTile);
        ChangePreviewColor(canPlace);

        int originX = (int)pointStart.x;
        int originZ = (int)pointStart.z;
        int endX = (int)pointEnd.x;
        int endZ = (int)pointEnd.z;
        int height = (int)pointStart.y;

        //Adjust the building by the gridSize.
        originX -= gridSize / 2; //size 1 normal; size 3 go left and up
        // Integer division widens both ends by gridSize / 2. Size 1 changes nothing, and size 3
        // adds one cell on each side.
        endX += gridSize / 2;
        originZ -= gridSize / 2;
        endZ += gridSize / 2;
        // An even size would be one cell too wide, so the far end is pulled back by one. Size 2 on
        // cell 4 gives origin 3 and end 5, then end 4, which is two cells.
        if (gridSize % 2 == 0) {
            endX -= 1;
            endZ -= 1;
        }
        bool vertical = (System.Math.Abs(originX - pointCurrent.x) >= System.Math.Abs(originZ - pointCurrent.z));
        if (vertical) {
            endZ = originZ;
        } else {
            endX = originX;
        }
        if (inputUp) {
            BuildShape(originX, endX, originZ, endZ, height);
        } else if (inputHold){
            if (vertical) {
                currentRotationY = 90;
            } else {
                currentRotationY = 0;
            }
        }

        if (vertical) {
            DrawShapeProjector((int)pointStart.x, (int)pointCurrent.x, (int)pointStart.z, (int)pointStart.z);
        } else {
            DrawShapeProjector((int)pointStart.x, (int)pointStart.x, (int)pointStart.z, (int)pointCurrent.z);            
        }
    }

    //Create a dinamic bound box for modular effects
    [Obsolete("Call public void CheckModularNeighbour(TILE_INFO tile, int iteration = 0) ")]
    void CheckModularNeighbour(int originX, int endX, int originZ, int endZ, int y) {
        // Visits every cell of the inclusive rectangle at height y, whichever way round the
        // corners are given, and reshapes each one.
        if (originX <= endX) {
            for (int i = originX; i <= endX; i++) {
                if (originZ <= endZ) {
                    for (int k = originZ; k <= endZ; k++) {
                        CheckModularNeighbour(cube_matrix[i, y, k]);
                    }
                } else {
                    for (int k = endZ; k <= originZ; k++) {
                        CheckModularNeighbour(cube_matrix[i, y, k]);
                    }
                }
            }
        } else {
            for (int i = endX; i <= originX; i++) {
                if (originZ <= endZ) {
                    for (int k = originZ; k <= endZ; k++) {
                        CheckModularNeighbour(cube_matrix[i, y, k]);
                    }
                } else {
                    for (int k = endZ; k <= originZ; k++) {
                        CheckModularNeighbour(cube_matrix[i, y, k]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Updates the shape and rotation of a modular wall and its neighbours
    /// </summary>
    /// <param name="tile"></param>
    /// <param name="iteration"></param>
    public void CheckModularNeighbour(TILE_INFO tile, int iteration = 0) {
        // Iteration 0 reshapes the tile and calls its neighbours with 1. Those reshape themselves
        // and call their own neighbours with 2, which return at once, so one change reaches at
        // most one ring of neighbours.
        if (iteration >= 2) {
            return;
        }
        if (tile == null) {
            return;
        }
        //Search X
        bool isVRItem = tile.gObject != null;
        // z + 1 is "up", z - 1 "down", x + 1 "right" and x - 1 "left". GetTile returns null for
        // cells outside the grid.
        TILE_INFO tile_0_0_1 = GetTile(tile.x, tile.y, tile.z + 1); //0,0,1
        TILE_INFO tile_0_0_n1 = GetTile(tile.x, tile.y, tile.z - 1); //0,0,-1
        TILE_INFO tile_1_0_0 = GetTile(tile.x + 1, tile.y, tile.z); //1,0,0
        TILE_INFO tile_n1_0_0 = GetTile(tile.x - 1, tile.y, tile.z); //-1,0,0

        if (isVRItem) {
            //Si el muro no es modular me salgo de la función
            if (tile.vrItem.modular == false) {
                return;
            }

            // A neighbour counts only when it is modular, holds the currently selected item, and
            // was placed on the same base row (tileY). itemSelected must be non-null here, because
            // its id is read.
            int neighboursNum = 0;
            bool up = false, down = false, left = false, right = false, rHeight = false;
            // The tile is reshaped only when it holds the selected item itself (isSelectedItem).
            // Other tiles still pass the recursion on to their neighbours.
            bool isSelectedItem = tile.vrItem.id == itemSelected.id;
            if (tile_0_0_1 != null) {
                if (tile_0_0_1.gObject != null && tile_0_0_1.vrItem != null) {
                    up = (tile_0_0_1.vrItem.modular && tile_0_0_1.vrItem.id == itemSelected.id && GetPropInfo(tile_0_0_1.gObject).tileY == GetPropInfo(tile.gObject).tileY);
                    if (up) {
                        neighboursNum++;
                    }
                }
            }
            if (tile_0_0_n1 != null) {
                if (tile_0_0_n1.gObject != null && tile_0_0_n1.vrItem != null) {
                    down = (tile_0_0_n1.vrItem.modular && tile_0_0_n1.vrItem.id == itemSelected.id && GetPropInfo(tile_0_0_n1.gObject).tileY == GetPropInfo(tile.gObject).tileY);
                    if (down) {
                        neighboursNum++;
                    }
                }
            }
            if (tile_1_0_0 != null) {
                if (tile_1_0_0.gObject != null && tile_1_0_0.vrItem != null) {
                    right = (tile_1_0_0.vrItem.modular && tile_1_0_0.vrItem.id == itemSelected.id && GetPropInfo(tile_1_0_0.gObject).tileY == GetPropInfo(tile.gObject).tileY);
                    if (right) {
                        neighboursNum++;
                    }
                    // Marks a corner when the X-side cell holds any item while exactly one of up
                    // or down matched. For example, up plus right gives a count of 2 with the
                    // corner set, which makes an L.
                    if (up ^ down) {
                        rHeight = true;
                    }
                }
            }
            if (tile_n1_0_0 != null) {
                if (tile_n1_0_0.gObject != null && tile_n1_0_0.vrItem != null) {
                    left = (tile_n1_0_0.vrItem.modular && tile_n1_0_0.vrItem.id == itemSelected.id && GetPropInfo(tile_n1_0_0.gObject).tileY == GetPropInfo(tile.gObject).tileY);
                    if (left) {
                        neighboursNum++;
                    }
                    if (up ^ down) {
                        rHeight = true;
                    }
                }
            }
            // Four matches make an X piece. Three make a T turned toward the missing side: 180°
            // without right, 0° without left, 90° without up and 270° without down.
            if(neighboursNum == 4 && isSelectedItem) {
                tile.gObject.GetComponent<VR_WallGetter>().ShowXWall();
            }

            if(neighboursNum == 3 && isSelectedItem) {
                tile.gObject.GetComponent<VR_WallGetter>().ShowTWall();
                if (right == false) {
                    tile.gObject.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
                if (left == false) {
                    tile.gObject.transform.rotation = Quaternion.Euler(0, 0, 0);
                }
                if (up == false) {
                    tile.gObject.transform.rotation = Quaternion.Euler(0, 90, 0);
                }
                if (down == false) {
                    tile.gObject.transform.rotation = Quaternion.Euler(0, 270, 0);
                }
            }

            if(neighboursNum == 2 && isSelectedItem) {
                if(rHeight && isSelectedItem) {
                    tile.gObject.GetComponent<VR_WallGetter>().ShowLWall();
                    if (up) {
                        if (left) {
                            tile.gObject.transform.rotation = Quaternion.Euler(0f, 180, 0);
                        }
                        if (right) {
                            tile.gObject.transform.rotation = Quaternion.Euler(0f, 270, 0);
                        }
                    }
                    if (down) {
                        if (left) {
                            tile.gObject.transform.rotation = Quaternion.Euler(0f, 90, 0);
                        }
                        if (right) {
                            tile.gObject.transform.rotation = Quaternion.Euler(0f, 0, 0);
                        }
                    }
                } else if (isSelectedItem) {
                    tile.gObject.GetComponent<VR_WallGetter>().ShowIWall();

                    if (up && down) {
                        tile.gObject.transform.rotation = Quaternion.Euler(0, 0, 0);
                    }
                    if (left && right) {
                        tile.gObject.transform.rotation = Quaternion.Euler(0, 90, 0);
                    }
                }

            }

            if (neighboursNum == 1 && isSelectedItem) {
                tile.gObject.GetComponent<VR_WallGetter>().ShowIWall();
                if (up || down) {
                    tile.gObject.transform.rotation = Quaternion.Euler(0, 0, 0);
                }
                if (left || right) {
                    tile.gObject.transform.rotation = Quaternion.Euler(0, 90, 0);
                }
            }
        }
        // Recursion follows neighbours that hold the selected item, including those on another
        // base row.
        if (tile_0_0_1 != null) {
            if (tile_0_0_1.vrItem != null && tile_0_0_1.vrItem.id == itemSelected.id) {
                CheckModularNeighbour(tile_0_0_1, iteration + 1);
            }
        }
        if (tile_0_0_n1 != null) {
            if (tile_0_0_n1.vrItem != null && tile_0_0_n1.vrItem.id == itemSelected.id) {
                CheckModularNeighbour(tile_0_0_n1, iteration + 1);
            }
        }
        if (tile_1_0_0 != null) {
            if (tile_1_0_0.vrItem != null && tile_1_0_0.vrItem.id == itemSelected.id) {
                CheckModularNeighbour(tile_1_0_0, iteration + 1);
            }
        }
        if (tile_n1_0_0 != null) {
            if (tile_n1_0_0.vrItem != null && tile_n1_0_0.vrItem.id == itemSelected.id) {
                CheckModularNeighbour(tile_n1_0_0, iteration + 1);
            }
        }
    }
    /// <summary>
    /// The logic behaviour of the Shape Input
    /// </summary>
    void InputShape() {

        // Orders both corners so origin ≤ end, then widens the box by gridSize; start (7, 1, 2)
        // and end (3, 1, 5) give X 3..7 and Z 2..5. Items whose inputType is TRIGGER get only the
        // preview tint here.
        vrProjector.gameObject.SetActive(true);
        vrProjector.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        #region PROJECTOR
        //TILE POSITION

        bool canPlace = CheckFreeSpace(itemSelected, currentPositionTile);
        ChangePreviewColor(canPlace);
        #endregion
        #region SHAPE_LOGIC

        int originX, originZ, endX, endZ;
        if (pointStart.x <= pointEnd.x) {
            originX = (int)pointStart.x;
            endX = (int)pointEnd.x;
        } else {
            originX = (int)pointEnd.x;
            endX = (int)pointStart.x;
        }

        if (pointStart.z <= pointEnd.z) {
            originZ = (int)pointStart.z;
            endZ = (int)pointEnd.z;
        } else {
            originZ = (int)pointEnd.z;
            endZ = (int)pointStart.z;
        }
        // Height comes from the press point. The release point sets only the X and Z extent.
        int height = (int)pointStart.y;

        //Adjust the building by the gridSize.
        originX -= gridSize / 2; //size 1 normal; size 3 go left and up
        endX += gridSize / 2;
        originZ -= gridSize / 2;
        endZ += gridSize / 2;
        if (gridSize % 2 == 0) {
            endX -= 1;
            endZ -= 1;
        }

        if (itemSelected.inputType != VRItem.INPUT_TYPE.TRIGGER) {
            if (inputUp) {
                BuildShape(originX, endX, originZ, endZ, height);
            } else {
                DrawShapeProjector((int)pointStart.x, (int)pointCurrent.x, (int)pointStart.z, (int)pointCurrent.z);
            }
        }
        #endregion
    }
    
    /// <summary>
    /// Logic to build a shape
    /// </summary>
    /// <param name="originX"></param>
    /// <param name="endX"></param>
    /// <param name="originZ"></param>
    /// <param name="endZ"></param>
    /// <param name="mainY"></param>
    void BuildShape(int originX, int endX, int originZ, int endZ, int mainY = 1) {

        // Area triggers use the rectangle as a volume. Left creates it; delete casts against the
        // trigger layer and removes the area that was hit. No tiles are built either way.
        if (itemSelected.triggerType == VRItem.TRIGGER_TYPE.AREA) {
            if (inputM0) {
                relationsManager.areaManager.CreateTriggerArea(originX, endX, originZ, endZ, mainY, true);
            } else if(inputM1) {
                if (UpdateRay(noLogicSpaceRayLayer)) {
                    GameObject col = hit.collider.gameObject;
                    if (col != null) {
                        VRTrigger_Area area = col.GetComponent<VRTrigger_Area>();
                        if (area != null) {
                            relationsManager.areaManager.DeleteTriggerArea(area.id);
                        }
                    }
                }
            }
            return;
        }

        // InputLinear passes corners in drag order, so origin can exceed end. The descending loops
        // cover that case with the same bounds included.
        if (originX <= endX) {
            for (int i = originX; i <= endX; i++) {
                if (originZ <= endZ) {
                    for (int k = originZ; k <= endZ; k++) {
                        if (inputM0) {
                            // Each call stacks one more item. gridHeight 3 on bare ground places
                            // at y = 1, then climbs to 2, then to 3, provided the item allows
                            // building on top.
                            for (int j = 0; j < gridHeight; j++) {
                                ShapeIncrease(i, (int)pointStart.y, k, itemSelected, itemPreview);
                            }
                        } else {
                            // Deletion starts each column at row 0, and each call removes the top
                            // matching item.
                            for (int j = 0; j < gridHeight; j++) {
                                ShapeDecrease(i, 0, k);
                            }
                        }
                    }
                } else {
                    for (int k = originZ; k >= endZ; k--) {
                        if (inputM0) {
                            for (int j = 0; j < gridHeight; j++) {
                                ShapeIncrease(i, (int)pointStart.y, k, itemSelected, itemPreview);
                            }
                        } else {
                            for (int j = 0; j < gridHeight; j++) {
                                ShapeDecrease(i, 0, k);
                            }
                        }
                    }
                }
            }
        } else {
            for (int i = originX; i >= endX; i--) {
                if (originZ <= endZ) {
                    for (int k = originZ; k <= endZ; k++) {
                        if (inputM0) {
                            for (int j = 0; j < gridHeight; j++) {
                                ShapeIncrease(i, (int)pointStart.y, k, itemSelected, itemPreview);
                            }
                        } else {
                            for (int j = 0; j < gridHeight; j++) {
                                ShapeDecrease(i, 0, k);
                            }
                        }
                    }
                } else {
                    for (int k = originZ; k >= endZ; k--) {
                        if (inputM0) {
                            for (int j = 0; j < gridHeight; j++) {
                                ShapeIncrease(i, (int)pointStart.y, k, itemSelected, itemPreview);
                            }
                        } else {
                            for (int j = 0; j < gridHeight; j++) {
                                ShapeDecrease(i, 0, k);
                            }
                        }
                    }
                }
            }
        }
        // Hides the size label and greys the projector once the build has run.
        if (textOverlay.activeInHierarchy) {
            textOverlay.SetActive(false);
        }
        vrProjector.material.color = Color.grey;
    }

    /// <summary>
    /// The footprint comes from itemSelected at the current rotation, or from forceItem at 0° when
    /// nothing is selected; the item argument is used only for matching. Returns the first
    /// footprint cell holding that exact VRItem instance, or null.
    /// </summary>
    public TILE_INFO CheckSameObject(VRItem item, TILE_INFO targetTile, VRItem forceItem = null) {
        //get all positions depending on the tile x y z
        if (targetTile == null || item == null) {
            return null;
        }

        List<Vector3> tiles = null;
        if (itemSelected == null) {
            if (forceItem != null) {
                tiles = forceItem.GetTilesPositions(targetTile.GetTilePos(), 0f);
            }
        } else {
            tiles = itemSelected.GetTilesPositions(targetTile.GetTilePos(), currentRotationY);
        }
        if (tiles == null) {
            Debug.LogError("Error, no se ha podido obtener el vector de tiles relativos del objeto deseado.");
        }
        List<TILE_INFO> footprintTiles = GetTilesFromList(tiles);

        foreach (TILE_INFO t in footprintTiles) {
            if (t != null && t.vrItem != null && t.vrItem == item) {
                return t;
            }
        }
        return null;
    }


    /// <summary>
    /// Function to detect if the space is available or not
    /// </summary>
    /// <param name="item">The VRItem to place</param>
    /// <param name="targetTile">The main tile of the item to place</param>
    /// <returns>Returns trues if the space is available</returns>
    public bool CheckFreeSpace(VRItem item, TILE_INFO targetTile) {
        // Every footprint cell at the current rotation must be inside the grid and empty. Cells in
        // the target row also need support unless the item can float: the cell below must hold a
        // buildable-on-top item, except when the cell below is in row 0.
        if (targetTile == null) {
            //no esta ni dentro del array
            return false;
        }

        List<Vector3> tiles = item.GetTilesPositions(targetTile.GetTilePos(), currentRotationY);
        foreach (Vector3 v in tiles) {
            //Check if the building is outside of the ground bounds
            if (v.x <0f || v.z < 0f) {
                return false;
            }    
            if (!CheckBounds((int)v.x, (int)v.y, (int)v.z)) {
                return false;
            }
            TILE_INFO info = GetTile((int)v.x, (int)v.y, (int)v.z);
            if (info == null) {
                //no esta ni dentro del array
                return false;
            }
            //TILE is occupied
            if (info.gObject) {
                return false;
            }

            //The item can't be builded on the air in unity editor
            if ((int)v.y == targetTile.y && item.canBuildOnAir == false && (int)v.y !=0) {

                TILE_INFO tileBelow = GetTile((int)v.x, (int)v.y - 1, (int)v.z);

                if (tileBelow.y != 0) {
                    if (tileBelow == null) {
                        //no esta ni dentro del array
                        return false;
                    }

                    if (tileBelow.vrItem == null) {
                        return false;
                    }
                    if (tileBelow.vrItem.canBuildOnTop == false) {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// To select the tool to work
    /// </summary>
    /// <param name="tool">The category to select</param>
    public void SelectTool(VRItemCategory tool, VRPropInfoContainer autoSelect = null) {
        // Selects the category directly, without deselecting the current item. A given prop is
        // passed on so its sub-category opens.
        itemCategorySelected = tool;
        UpdateToolUI(autoSelect);
    }
    /// <summary>
    /// To select the tool by id
    /// </summary>
    /// <param name="toolID">Int containing the id</param>
    public void SelectTool(int toolID) {
        // Choosing the category that is already active turns it off; pressing tool 2 twice selects
        // it and then clears it. Any held item is dropped first.
        DeselectItem();
        if (toolID == database.GetCategoryPosition(itemCategorySelected)) {
            itemCategorySelected = null;
        } else {
            itemCategorySelected = database.GetCategory(toolID);
        }
        UpdateToolUI();
    }
    /// <summary>
    /// To select the previous tool
    /// </summary>
    public void PreviousTool() {
        // Wraps below 0 to the last category. A current position of -1 gives -2, which also wraps
        // to the last one.
        int count = database.Data.Count;
        int id = database.GetCategoryPosition(itemCategorySelected) - 1;
        if (id < 0) {
            id = count - 1;
        }

        SelectTool(id);
    }
    /// <summary>
    /// To select the next tool
    /// </summary>
    public void NextTool() {
        // Wraps past the end to 0. A current position of -1 gives 0, the first category.
        int count = database.Data.Count;
        int id = database.GetCategoryPosition(itemCategorySelected) + 1;
        if (id >= count) {
            id = 0;
        }

        SelectTool(id);
    }

    /// <summary>
    /// For PLACE items the point freezes while the button is held and on the release frame, so a
    /// drag rotates around a fixed cell and the release places there. A hold pick-up lifts the
    /// freeze. Frozen frames also skip the press and release capture below.
    /// </summary>
    public void CalculatePoints() {

        GARRINO.DebugPos(pointCurrent, Color.blue);

        if (itemSelected != null) {
            if (inputHold || inputM0 && inputUp) {
                if (itemSelected.inputType == VRItem.INPUT_TYPE.PLACE && selectingItemByHold == false) {
                    return;
                }
            }
        }

        // The point moves 0.25 units out along the surface normal, or into the hit surface when
        // deleting with offsetNormalsOnDelete, so it lands in the intended cell.
        pointCurrent = hit.point;
        if (itemSelected != null) {
            //normal offset to create walls

            Vector3 finalOffset = Vector3.zero;
            if (itemSelected.offsetNormals) {
                finalOffset = (hit.normal) * 0.25f;// Potition point where hit the object and the normal
            }
            if (itemSelected.offsetNormalsOnDelete) {
                if (inputM1) {
                    finalOffset = -(hit.normal) * 0.25f;// Potition point where hit the object and the normal
                }
            }
            pointCurrent = hit.point + finalOffset;
            // Flooring gives cell indices. The extra 0.1 on Y keeps a hit at y = 0.99995 in cell 1
            // instead of 0.
            if (itemSelected.snapToGrid) {
                pointCurrent.x = Mathf.FloorToInt(pointCurrent.x);
                pointCurrent.y = Mathf.FloorToInt(pointCurrent.y + 0.1f);
                pointCurrent.z = Mathf.FloorToInt(pointCurrent.z);
            }
        }

        #region Constraints
        // Clamps the point inside the grid on each axis; with SIZE_X 35, x = 35.2 becomes 34.
        if (pointCurrent.x < 0) {
            pointCurrent.x = 0;
        } else if (pointCurrent.x >= SIZE_X) {
            pointCurrent.x = SIZE_X - 1;
        }

        if (pointCurrent.y < 0) {
            pointCurrent.y = 0;
        } else if (pointCurrent.y >= SIZE_Y) {
            pointCurrent.y = SIZE_Y - 1;
        }

        if (pointCurrent.z < 0) {
            pointCurrent.z = 0;
        } else if (pointCurrent.z >= SIZE_Z) {
            pointCurrent.z = SIZE_Z - 1;
        }
        #endregion
        currentPositionTile = GetTile(pointCurrent);

        // Keeps the phases exclusive within the frame: release stores pointEnd and clears down and
        // hold, hold clears up, and press stores pointStart and clears up and hold. Later code
        // this frame sees these cleared flags.
        if (inputUp) {
            pointEnd = pointCurrent;
            inputDown = false;
            inputHold = false;
        }
        if (inputHold) {
            inputUp = false;
        }
        if (inputDown) {
            pointStart = pointCurrent;
            inputUp = false;
            inputHold = false;
        }
    }

    /// <summary>
    /// get the current point
    /// </summary>
    /// <returns></returns>
    public Vector3 GetPointCurrent() {
        return pointCurrent;
    }
    #endregion SHAPES
    #endregion

    #region INSTANTIATION
    /// <summary>
    /// Function to init the aragami behaviour in game
    /// </summary>
    /// <param name="item"></param>
    /// <param name="targetTile"></param>
    /// <param name="position"></param>
    /// <param name="rotation"></param>
    /// <param name="g"></param>
    public void InitAragami(VRItem item, TILE_INFO targetTile, Vector3 position, Quaternion rotation, GameObject g) {

        // Removes every other player prop, stores this one's pose, tile and id, and marks it
        // summoned. It then creates or moves the spawn object and replaces all checkpoints with
        // one that respawns there.
        DeleteAragamis(g);
        playerInfo.position = position;
        playerInfo.rotation = rotation;
        playerInfo.tile_i = targetTile.x;
        playerInfo.tile_j = targetTile.y;
        playerInfo.tile_k = targetTile.z;
        playerInfo.vr_id = item.id;


        playerInfo.summoned = true;

        MonoSingleton<LevelState>.instance.playerOriginalPosition = position;
        MonoSingleton<LevelState>.instance.playerOriginalRotation = rotation;

        if (playerInfo.spawnPoint == null) {
            GameObject respawnP2 = new GameObject();
            respawnP2.name = "PlayerSpawn2P";
            playerInfo.spawnPoint = respawnP2;
            playerInfo.spawnPoint.transform.rotation = playerInfo.rotation;
            playerInfo.spawnPoint.transform.position = playerInfo.position;
        } else {
            playerInfo.spawnPoint.transform.rotation = playerInfo.rotation;
            playerInfo.spawnPoint.transform.position = playerInfo.position;
        }

        gm.levelState.checkpoints.Clear();
        Checkpoint _checkpoint = new Checkpoint();
        _checkpoint.respawnP1 = playerInfo.spawnPoint.transform;
        gm.levelState.checkpoints.Add(_checkpoint);
    }

    public GameObject SummonItem(VRItem item, TILE_INFO targetTile, Vector3 position, Quaternion rotation, bool doEffect = true, VRItemCategory cat = null, VRSubCategory subCat = null) {

        // Marks terrain change before the null checks. The prop's VRPropInfoContainer keeps its
        // tile, rotation, item and category; removal, pick-up and re-summoning read them from
        // there.
        if (!modified) {
            modified = item.modifiesTerrain;
        }

        if (item == null) {
            Debug.LogError("Item is null!");
            return null;
        }
        if (item.prefab == null) {
            Debug.LogError("Item Prefab is null!");
            return null;
        }
        if (targetTile == null) {
            Debug.LogError("TargetTile is null!");
            return null;
        }
        GameObject result = null;
        VRPropInfoContainer toSend = null;
        result = Instantiate(item.prefab, position, rotation) as GameObject;
        toSend = result.transform.GetOrAddComponent<VRPropInfoContainer>();
        toSend.itemRotation = rotation;
        toSend.tileX = targetTile.x;
        toSend.tileY = targetTile.y;
        toSend.tileZ = targetTile.z;
        toSend.VRItemId = item.id;
        toSend.triggerType = item.triggerType;
        toSend.category = (cat == null) ? itemCategorySelected : cat;
        toSend.subCategory = (subCat == null) ? subCategorySelected : subCat;
        toSend.item = item;

        // Writes the item and object into every footprint cell, using the Y angle of the given
        // rotation.
        SetTileItemPivot(targetTile.x, targetTile.y, targetTile.z, item, result, rotation.eulerAngles.y);

        #region Set Name
        // Naming the object prefab_x_y_z matters: AragamiChecker recognises the player prop by its
        // "Aragami_" prefix.
        result.name = item.prefab.name + "_" + targetTile.x + "_" + targetTile.y + "_" + targetTile.z;
        #endregion
        #region Set Container
        if (result.transform.parent == null) {
            // Parents by the position of itemCategorySelected, not by cat. EnablePlayer sets
            // itemCategorySelected to "Characters" around its call.
            Transform t = containers.GetChild(database.GetCategoryPosition(itemCategorySelected));
            result.transform.parent = t;
        }
        #endregion
        #region Init Enemies
        if(result != null) {
            // Warriors get their enemy logic. A player prop becomes the only player and resets the
            // spawn checkpoint.
            switch (item.characterType) {
                case VRItem.CHARACTER_TYPE.WARRIOR: {
                    enemiesManager.InitEnemyLogics(result);
                    break;
                }
                case VRItem.CHARACTER_TYPE.ARAGAMI: {
                    InitAragami(item, targetTile, position, rotation, result);
                    break;
                }
            }
        }
        #endregion
        #region Set Efect
        // Loading paths can pass doEffect = false to place props without animation.
        if (doEffect) {
            ApplyItemSummonEffect(item, result);
        }
        #endregion

        #region Set Script
        // Only GETITEM and KILLENEMY props get a trigger component here.
        switch (item.triggerType) {
            case VRItem.TRIGGER_TYPE.GETITEM: {
                result.transform.GetOrAddComponent<VRTrigger_GetItem>();
                break;
            }
            case VRItem.TRIGGER_TYPE.KILLENEMY: {
                result.transform.GetOrAddComponent<VRTrigger_KillEnemy>();
                break;
            }
        }
        #endregion
        return result;
    }

    /// <summary>
    /// GROW starts at 0.8 scale and one unit low, then rises and scales to 1 over a random 0.5 to 3
    /// s. FALL starts five units up and bounces down over 0.5 to 1.5 s. Each prop gets its own
    /// duration, so props placed together finish at different times.
    /// </summary>
    void ApplyItemSummonEffect(VRItem item, GameObject g) {
        if(item.summonEffect == VRItem.SUMMON_EFFECT.GROW) {
            g.transform.localScale = (Vector3.one * 0.8f);
            g.transform.Translate(0f, -1f, 0f);
            float time = UnityEngine.Random.Range(0.5f, 3f);
            g.transform.DOMoveY(g.transform.position.y + 1f, time).SetEase(Ease.InOutCubic);
            g.transform.DOScale(1f, time);
        } else if (item.summonEffect == VRItem.SUMMON_EFFECT.FALL) {
            g.transform.Translate(0f, 5f, 0f);
            float time = UnityEngine.Random.Range(0.5f, 1.5f);
            g.transform.DOMoveY(g.transform.position.y - 5f, time).SetEase(Ease.OutBounce);
        }
    }

    public void SetTileItemPivot(int x, int y, int z, VRItem item, GameObject g, float rotation) {
        // The footprint is computed at the given angle, and every cell in it points at the same
        // object.
        List<Vector3> tiles = item.GetTilesPositions(new Vector3(x, y, z), rotation);
        for (int i = 0; i < tiles.Count; i++) {
            Vector3 v = tiles[i];
            SetTileItem((int)v.x, (int)v.y, (int)v.z, item, g);
        }
    }

    /// <summary>
    /// Performs no bounds check; callers must pass valid indices. The cell's earlier object is
    /// overwritten, not destroyed.
    /// </summary>
    public void SetTileItem(int x, int y, int z, VRItem item, GameObject g) {
        cube_matrix[x, y, z].vrItem = item;
        cube_matrix[x, y, z].gObject = g;
    }
        
    /// <summary>
    /// Climbs parents until an object with VRPropInfoContainer is found. It returns null at the
    /// root.
    /// </summary>
    private VRPropInfoContainer GetCollidedVRItem(GameObject collided) {
        if (collided == null) {
            return null;
        }
        VRPropInfoContainer result = GetPropInfo(collided);
        if (result == null) {
            Transform parent = collided.transform.parent;
            if (parent != null) {
                return GetCollidedVRItem(parent.gameObject);
            }
        }
        return result;
    }

    private VRPropInfoContainer GetPropInfo(GameObject gObject) {

        if (gObject == null) {
            return null;
        }
        return gObject.GetComponent<VRPropInfoContainer>();
    }


    /// <summary>
    /// To check and element with the same name
    /// </summary>
    /// <param name="transform"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    GameObject GetConcreteChild(Transform transform, string name) {
        // Checks the direct child of that name first, then searches each child's subtree
        // depth-first.
        Transform tr = transform.FindChild(name);
        if (tr != null) {
            return tr.gameObject;
        }
        for (int i = 0; i < transform.childCount; i++) {
            GameObject concrete = GetConcreteChild(transform.GetChild(i), name);
            if (concrete != null) {
                return concrete;
            }
        }
        return null;
    }
    #endregion INSTANTIATION

    #region GENERAL_LOGIC

    #region PROJECTOR
    /// <summary>
    /// While dragging, the label shows the span plus gridSize in the drag direction: origin 3 to
    /// end 7 with gridSize 1 gives 4 + 1 = 5. Mathf.Sign(0) is 1, so a zero span shows 1, and a
    /// reversed drag shows a negative count. When not held, the projector outlines one gridSize
    /// cell at the cursor.
    /// </summary>
    void DrawShapeProjector(int originX, int endX, int originZ, int endZ) {
        Vector3 positionPointer = Vector3.zero;
        if (inputHold) {
            int centerX = endX - originX;
            int centerZ = endZ - originZ;
            int calculatedX = centerX + ((gridSize * (int)(Mathf.Sign(centerX))));
            int calculatedZ = centerZ + ((gridSize * (int)(Mathf.Sign(centerZ))));


            positionPointer = new Vector3((originX + endX) / 2f,
                0f,
                (originZ + endZ) / 2f);

            // The label is centred on the box, turned toward the camera, then laid flat (x = 90)
            // and turned half around so it reads from above.
            if (!textOverlay.activeInHierarchy) {
                textOverlay.SetActive(true);
            }
            textOverlay.GetComponent<TextMesh>().text = "X:" + calculatedX + " Z:" + calculatedZ;
            textOverlay.transform.position = (positionPointer) + new Vector3(0f, 0.1f, 0f);
            textOverlay.transform.LookAt(Camera.main.transform, new Vector3(0f, 1f, 0f));

            Vector3 angles = textOverlay.transform.eulerAngles;
            angles.x = 90;
            angles.y -= 180;
            angles.z = 0;
            textOverlay.transform.eulerAngles = angles;
            // The +0.5 moves the projector from cell corners to cell centres. Its height is kept.
            vrProjector.transform.position = new Vector3(
                positionPointer.x + 0.5f,
                vrProjector.transform.position.y,
                positionPointer.z + 0.5f);

            vrProjector.aspectRatio = Mathf.Abs((float)calculatedX / (float)calculatedZ);
            vrProjector.orthographicSize = calculatedZ / 2f;


            // Green while building with the left button, red while deleting.
            if (inputM0) {
                vrProjector.material.color = Color.green;
            } else if (inputM1) {
                vrProjector.material.color = Color.red;
            }
        } else {
            positionPointer = new Vector3(pointCurrent.x, positionPointer.y, pointCurrent.z);

            vrProjector.transform.position = new Vector3(
                positionPointer.x + 0.5f,
                vrProjector.transform.position.y,
                positionPointer.z + 0.5f);

            vrProjector.aspectRatio = Mathf.Abs((float)gridSize / (float)gridSize);
            vrProjector.orthographicSize = gridSize / 2f;
        }
    }

    /// <summary>
    /// To configure the details of the vr projector
    /// </summary>
    /// <param name="init">Init point</param>
    /// <param name="final">Final point</param>
    /// <param name="color">Preview color</param>
    public void ConfigureProjector(Vector3 init, Vector3 final, Color color, bool rotate = true) {
        // Centres on the midpoint in X and Z and keeps the projector height. The aspect is width
        // over depth and the orthographic size is half the depth. With rotate set, the offset
        // rotation fix then applies.
        vrProjector.gameObject.SetActive(true);
        Vector3 newPosition = new Vector3(
            ((final.x + init.x) / 2f),
            0f,
            ((final.z + init.z) / 2f));

        vrProjector.transform.position = new Vector3(
            newPosition.x,
            vrProjector.transform.position.y,
            newPosition.z);

        if (rotate) {
            RotateProjectorAroundOffset();
        }

        vrProjector.aspectRatio = Mathf.Abs((final.x - init.x) / (final.z - init.z));
        vrProjector.orthographicSize = (final.z - init.z) / 2f;
        vrProjector.material.color = color;
    }

    /// <summary>
    /// To configure the datails of the vr projector
    /// </summary>
    /// <param name="position">The position of the main point</param>
    /// <param name="aspectRatio">The final aspect ratio</param>
    /// <param name="size">The final size of the projector</param>
    /// <param name="color">The preview color</param>
    public void ConfigureProjector(Vector3 position, float aspectRatio, float size, Color color) {

        // Sets the values directly. It neither activates nor rotates the projector.
        vrProjector.transform.position = new Vector3(
            position.x,
            vrProjector.transform.position.y,
            position.z);

        vrProjector.aspectRatio = aspectRatio;
        vrProjector.orthographicSize = size;
        vrProjector.material.color = color;
    }
    #endregion

    #region PLAYER_RELATED
    /// <summary>
    /// Fix origin on play by the Aragami system
    /// </summary>
    void setPlayerPositionRotation() {
        // Copies the stored player pose into LevelState before play restarts from the checkpoint.
        MonoSingleton<LevelState>.instance.playerOriginalPosition = playerInfo.position;
        MonoSingleton<LevelState>.instance.playerOriginalRotation = playerInfo.rotation;
    }
    #endregion

    #region X_PAD
    /// <summary>
    /// Lets UI events pass the enum as an int in declaration order, from 0 = Default_State to 7 =
    /// PAD_Selector.
    /// </summary>
    public void changePADState(int state) {
        changePADState( (INPUT_PAD_STATE)state);
    }

    /// <summary>
    /// Menu buttons accept clicks only while the menu is open.
    /// </summary>
    public void OpenMenu() {
        menuPanel.GetComponent<Animator>().SetTrigger("Open");
        menuButtonsCanvasGroup.interactable = true;
    }

    public void CloseMenu() {
        menuPanel.GetComponent<Animator>().SetTrigger("Close");
        menuButtonsCanvasGroup.interactable = false;
    }

    /// <summary>
    /// Mouse-only toggle. The canvas group's interactable flag serves as the open flag.
    /// </summary>
    public void SwapMenu() {
        if (usingPad) {
            return;
        }
        if (menuButtonsCanvasGroup.interactable == false) {
            OpenMenu();
            menuButtonsCanvasGroup.interactable = true;
        } else {
            CloseMenu();
        }
    }

    /// <summary>
    /// To control the changing and the logic of changing states
    /// </summary>
    /// <param name="state"></param>
    public void changePADState(INPUT_PAD_STATE state, bool fakeInDefault = false) {
        // Switching to the current state is ignored. Leave logic runs for the old state and enter
        // logic for the new one, then previous is recorded and the new state set. Leaving Default
        // drops the held item, and the menu selects button 1 when opened and button 0 when closed.
        if (state == PAD_State) {
            return;
        }

        #region LOGIC_OUT
        if (PAD_State == INPUT_PAD_STATE.Default_State) {
            DeselectItem();
        }
        if (state == INPUT_PAD_STATE.Default_State) {
            PauseEditorInteraction(false);
        }
        if (state == INPUT_PAD_STATE.Menu_State) {
            PauseEditorInteraction(true);
            OpenMenu();
            menuButtonSelected = 1;
            menuButtons[menuButtonSelected].GetComponent<Button>().Select();
        }
        if (PAD_State == INPUT_PAD_STATE.Menu_State) {
            PauseEditorInteraction(false);
            CloseMenu();
            menuButtonSelected = 0;
            menuButtons[menuButtonSelected].GetComponent<Button>().Select();
        }
        // Settings focuses its first slider, closes the item panel and dims the header. Leaving
        // reopens the item panel only when a category is selected.
        if (state == INPUT_PAD_STATE.Settings_Sate) {
            PauseEditorInteraction(true);
            settingsPanel.GetComponent<Animator>().SetTrigger("Open");
            itemPanel.GetComponent<Animator>().SetTrigger("Close");
            SetChildAlpha(headerPanel, 0.3f);
            settingsElements[0].GetComponent<Slider>().Select();
        }
        if (PAD_State == INPUT_PAD_STATE.Settings_Sate) {
            PauseEditorInteraction(false);
            settingsPanel.GetComponent<Animator>().SetTrigger("Close");
            if (itemCategorySelected != null) {
                itemPanel.GetComponent<Animator>().SetTrigger("Open");
            }
            SetChildAlpha(headerPanel, 1.0f);
        }

        // Play freezes camera panning with spanSpeed 0. Returning sets it back to 0.015.
        if (state == INPUT_PAD_STATE.InGame_State) {
            PauseEditorInteraction(true);
            vrCamera.GetComponent<TouchCamera>().spanSpeed = 0f;
        }
        if (PAD_State == INPUT_PAD_STATE.InGame_State) {
            PauseEditorInteraction(false);
            vrCamera.GetComponent<TouchCamera>().spanSpeed = 0.015f;
        }
        // The edit panel loads userInfo on entry. On exit it copies the fields back and saves when
        // it was opened from Save.
        if (state == INPUT_PAD_STATE.Edit_State) {
            OpenSavePanel();
            PauseEditorInteraction(true);
        }
        if (PAD_State == INPUT_PAD_STATE.Edit_State) {
            CloseSavePanel();
            if (editSettingsFromSave) {
                SaveLevel();
            }
            PauseEditorInteraction(false);
        }
        // Leaving the selector skips the next frame's input and resets the selector. Leaving enemy
        // editing resets the enemies manager.
        if (PAD_State == INPUT_PAD_STATE.PAD_Selector) {
            ResetMainInput(true);
            PauseEditorInteraction(false);
            padSelector.Init();
        }
        if(PAD_State == INPUT_PAD_STATE.Enemies_State) {
            enemiesManager.Reset();
        }

        // The leave logic above has already run for the real state. Only the recorded previous
        // becomes Default, so a later Back from Menu or Selector returns to Default.
        if (fakeInDefault) {
            PAD_State = INPUT_PAD_STATE.Default_State;
        }

        previous_PAD_State = PAD_State;
        #endregion
        #region LOGIC_IN
        PAD_State = state;
        #endregion
    }
    #endregion    

    /// <summary>
    /// go to the editor menus
    /// </summary>
    public void GoToTitleScreen() {
        // Goes to the same menus scene as GoToMissionMenu.
        GoToMissionMenu();
    }

    public void GoToMissionMenu() {
        // Clears the level editor flag before loading "Lvl_Editor_Menus".
        gm.levelState.isLevelEditor = false;
        GARRINOSceneManager.instance.LoadScene("Lvl_Editor_Menus");
    }



    /// <summary>
    /// Logic to set Alpha to a list of sprites on the lateral buttons
    /// </summary>
    /// <param name="go"></param>
    /// <param name="a"></param>
    void SetChildAlpha(GameObject go, float a) {

        // Applies to each direct child. SetAlpha goes deeper only through objects that have an
        // Image, so a child without one stops the walk for its whole subtree.
        if(go!=null)
        for (int i = 0; i < go.transform.childCount; i++) {            
            GameObject childObject = go.transform.GetChild(i).gameObject;
            SetAlpha(childObject, a);
        }
    }

    /// <summary>
    /// Logic to set up alpha on a sprite
    /// </summary>
    /// <param name="go">Game Object container</param>
    /// <param name="a">Alpha</param>
    void SetAlpha(GameObject go, float a) {
        // Keeps the RGB values and replaces only the alpha, then recurses into the children.
        Image img = go.GetComponent<Image>();
        if (img == null) {
            return;
        }
        img.color = new Color(img.color.r, img.color.g, img.color.b, a);
        for (int i = 0; i < go.transform.childCount; i++) {
            GameObject childObject = go.transform.GetChild(i).gameObject;
            SetAlpha(childObject, a);
        }

    }
    #region RESIZE
    /// <summary>
    /// To resize the array on X dimension
    /// </summary>
    /// <param name="arr">The array</param>
    /// <param name="newSizes">x,y,z dimensions</param>
    /// <returns>Returns the array modified</returns>
    static Array ResizeArray(Array arr, int[] newSizes) {
        // Logs on a rank mismatch but still copies. ConstrainedCopy works by flat index, so a cell
        // keeps its position only when the inner dimensions are unchanged.
        if (newSizes.Length != arr.Rank)
            Debug.LogError("arr must have the same number of dimensions " +
                            "as there are elements in newSizes" + newSizes);

        var resized = Array.CreateInstance(arr.GetType().GetElementType(), newSizes);
        int length = arr.Length <= resized.Length ? arr.Length : resized.Length;
        Array.ConstrainedCopy(arr, 0, resized, 0, length);
        return resized;
    }
    /// <summary>
    /// To resize the array on X dimension
    /// </summary>
    /// <typeparam name="T">The array generic type</typeparam>
    /// <param name="original">Original array</param>
    /// <param name="output">Resized array</param>
    /// <param name="xSize">X dimension</param>
    /// <param name="ySize">Y dimension</param>
    /// <param name="zSize">Z dimension</param>
    void ResizeArray<T>(T[,,] original, ref T[,,] output, int xSize, int ySize, int zSize) {

        // Copies the box common to both arrays by index; 35×10×75 into 40×10×70 copies 35×10×70.
        // output must already be allocated at least that large.
        int xLength = Math.Min(xSize, original.GetLength(0));
        int yLength = Math.Min(ySize, original.GetLength(1));
        int zLength = Math.Min(zSize, original.GetLength(2));

        for (int x = 0; x < xLength; x++)
            for (int y = 0; y < yLength; y++)
                for (int z = 0; z < zLength; z++)

                    output[x, y, z] = original[x, y, z];

    }
    /// <summary>
    /// Resize the Level by data!
    /// </summary>
    /// <param name="x2">The new greater X value</param>
    /// <param name="y2">The new greater Y value</param>
    /// <param name="z2">The new greater Z value</param>
    public void ResizeLevel(int x2, int y2, int z2, bool resetGround = false) {
        // Returns at once when the size is unchanged. Otherwise it removes objects in cells
        // outside the new bounds, builds a new matrix, keeps the overlapping tiles and their
        // objects, then updates SIZE_* and the floor. RemoveObject skips row 0.
        if (x2 == SIZE_X && y2 == SIZE_Y && z2 == SIZE_Z) {
            return;
        }

        #region Remove Greater Values
        if (x2 < SIZE_X) {
            for (int i = x2; i < SIZE_X; i++) {
                for (int j = 0; j < SIZE_Y; j++) {
                    for (int k = 0; k < SIZE_Z; k++) {
                        RemoveObject(i, j, k);
                    }
                }
            }
        }
        if (y2 < SIZE_Y) {
            for (int i = 0; i < SIZE_X; i++) {
                for (int j = y2; j < SIZE_Y; j++) {
                    for (int k = 0; k < SIZE_Z; k++) {
                        RemoveObject(i, j, k);
                    }
                }
            }
        }
        if (z2 < SIZE_Z) {
            for (int i = 0; i < SIZE_X; i++) {
                for (int j = 0; j < SIZE_Y; j++) {
                    for (int k = z2; k < SIZE_Z; k++) {
                        RemoveObject(i, j, k);
                    }
                }
            }
        }
        #endregion
        #region Resize Matrix
        TILE_INFO[,,] resized = new TILE_INFO[x2, y2, z2];
        for (int i = 0; i < x2; i++) {
            for (int j = 0; j < y2; j++) {
                for (int k = 0; k < z2; k++) {
                    resized[i, j, k] = new TILE_INFO(i, j, k);
                }
            }
        }
        // The overlapping TILE_INFO references are copied as they are, so the props in them keep
        // their cells.
        ResizeArray(cube_matrix, ref resized, x2, y2, z2);
        cube_matrix = resized;
        #endregion
        #region Populate Unmodified
        // Cells past the old size on each axis get fresh tiles.
        if (x2 > SIZE_X) {
            for (int i = SIZE_X; i < x2; i++) {
                for (int j = 0; j < y2; j++) {
                    for (int k = 0; k < z2; k++) {
                        cube_matrix[i, j, k] = new TILE_INFO(i, j, k);
                    }
                }
            }
        }
        if (y2 > SIZE_Y) {
            for (int i = 0; i < x2; i++) {
                for (int j = SIZE_Y; j < y2; j++) {
                    for (int k = 0; k < z2; k++) {
                        cube_matrix[i, j, k] = new TILE_INFO(i, j, k);
                    }
                }
            }
        }
        if (z2 > SIZE_Z) {
            for (int i = 0; i < x2; i++) {
                for (int j = 0; j < y2; j++) {
                    for (int k = SIZE_Z; k < z2; k++) {
                        cube_matrix[i, j, k] = new TILE_INFO(i, j, k);
                    }
                }
            }
        }
        #endregion
        // Updated only here, because the removal and growth loops above must compare against the
        // old sizes. With resetGround, PopulateWorld then builds another new matrix and ground.
        SIZE_X = x2;
        SIZE_Y = y2;
        SIZE_Z = z2;
        //POPULATE Ground
        if (resetGround) {
            PopulateWorld();
        }

        #region Miscelaneous
        UpdateFloor();

        resizeNavMeshBB();

        #endregion
    }
    #endregion

    /// <summary>
    /// bound limit system
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="z"></param>
    /// <returns></returns>
    private bool CheckBounds(int x, int y, int z) {
        // A cell is valid when each index is in [0, SIZE) and the matrix holds a tile there. With
        // SIZE_X 35, x = 34 passes and x = 35 fails.
        if (x < 0) {
            return false;
        }
        if (x >= SIZE_X) {
            return false;
        }
        if (y < 0) {
            return false;
        }
        if (y >= SIZE_Y) {
            return false;
        }
        if (z < 0) {
            return false;
        }
        if (z >= SIZE_Z) {
            return false;
        }
        if (cube_matrix[x, y, z] == null) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Logic to build a shape
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="z"></param>
    void ShapeIncrease(int x, int y, int z, VRItem item, GameObject g = null) {
        // Drops through empty cells to the first cell above an occupied one; row 0's ground stops
        // the drop at y = 1. It places there if the footprint is free, or climbs over a
        // buildable-on-top occupant; from y = 3 over bare ground it tries 2, then places at 1. It
        // summons itemSelected at the cell centre (x + 0.5, y, z + 0.5).
        if (item == null) {
            return;
        }

        if (!CheckBounds(x, y, z)) {
            return;
        }
        //grounding system to build above elements
        if (y - 1 >= 0 && cube_matrix[x, y - 1, z].gObject == null) {
            ShapeIncrease(x, y - 1, z, item, g);
            return;
        }


        if (cube_matrix[x, y, z].gObject == null) {
            if (CheckFreeSpace(item, GetTile(x, y, z))) {
                SummonItem(itemSelected, GetTile(x, y, z), new Vector3(x + 0.5f, y, z + 0.5f), Quaternion.Euler(0f, currentRotationY, 0f));
                if (itemSelected.modular) {
                    CheckModularNeighbour(GetTile(x,y,z));
                }

            }
            return;
        } else {
            if (cube_matrix[x, y, z].vrItem.canBuildOnTop) {
                ShapeIncrease(x, y + 1, z, item, g);
            }
            return;
        }
    }

    /// <summary>
    /// Logic to delete a shape
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="z"></param>
    void ShapeDecrease(int x, int y, int z) {
        // BuildShape starts this at row 0, whose cells hold the ground item, so vrItem is set
        // there. The first loop climbs to the lowest cell holding the selected item, stopping
        // below an empty cell. The second loop climbs through consecutive cells holding the
        // selected item to the top one.
        if (!CheckBounds(x, y, z)) {
            return;
        }

        TILE_INFO current = cube_matrix[x, y, z];
        TILE_INFO next = current;
        bool deleted = false;
        while (current.vrItem.id != itemSelected.id) {
            next = cube_matrix[x, current.y + 1, z];
            if (next.gObject == null) {
                break;
            }
            current = next;
        }

        //We need to find the top object with the same id
        deleted = false;
        //if next y is < Size Y && next.Gobject != null
        while (!deleted) {
            // Above the top row there is nothing: an empty tile stands in for it.
            next = (current.y + 1) < SIZE_Y ? cube_matrix[x, current.y + 1, z] : new TILE_INFO(x, current.y + 1, z);
            if (next.gObject != null) {
                if (next.vrItem.id == itemSelected.id) {
                    current = cube_matrix[x, current.y + 1, z];
                } else {
                    deleted = true;
                }
            } else {
                deleted = true;
            }
        }

        // Items that cannot carry others are removed from the top cell. Stackable items are
        // removed when nothing is above, or when the item above began on a lower row than next.y.
        // An item placed directly on top keeps the cell. RemoveItem ignores row 0, so ground
        // stays.
        if (current.vrItem != null) {
            if (!itemSelected.canBuildOnTop) {
                RemoveItem(current, true);
            } else {
                //si el siguiente tile esta vacio, ese tile no debe poder borrarse (borramos el item de debajo)
                if (next.gObject == null) {
                    RemoveItem(current, true);
                    //Al borrar ultima columna, se queda sin actualizar él mismo como modular, dejanmdo paredes
                    //sin cambiar su estructura
                    return;
                } else if (next.y > GetPropInfo(next.gObject).tileY) {
                    RemoveItem(current, true);
                }
            }
            if (itemSelected.modular) {
                CheckModularNeighbour(current);
            }
        }
    }

    /// <summary>
    /// Get the rotation between two Vector3, to make an snapping system for custom angles
    /// </summary>
    /// <param name="origin">The original point</param>
    /// <param name="destiny">The final point</param>
    /// <returns>Returns the rotated angle</returns>
    public float GetRotationBetweenTwoPoints(Vector3 origin, Vector3 destiny) {
        // Returns -1 when the points are closer than 0.5 units. Otherwise it returns the angle
        // around Y from forward to origin - destiny in 0 to 360; -90 becomes 270.
        if (Vector3.Distance(origin, destiny) < .5f) {
            return -1;
        }
        float angle = (GARRINO.AngleAroundAxis(Vector3.forward, origin - destiny, Vector3.up));

        if (angle < 0) {
            angle = 360 - Math.Abs(angle);
        }

        return angle;
    }

    /// <summary>
    /// Logic to control the rotation of an item preview
    /// </summary>
    void RotateItemPreviewWithMouse() {
        // pointCurrent stays on the pressed cell while the moving hit point sets the direction. A
        // -1 keeps the current angle. Snap items round to quarters: 100° becomes 90, 340° becomes
        // 0. Each call writes the angle to the log.
        Vector3 offset;
        if (itemSelected.snapToGrid) {
            offset = new Vector3(0.5f, 0f, 0.5f);
        } else {
            offset = new Vector3(0f, 0f, 0f);
        }
        float FinalAngle = GetRotationBetweenTwoPoints(hit.point, pointCurrent + offset);
        if (FinalAngle == -1) {
            FinalAngle = currentRotationY;
        }
        if (itemSelected.snapRotations) {
            if (FinalAngle >= 335 || FinalAngle < 45) {
                FinalAngle = 0;
            } if (FinalAngle >= 45 && FinalAngle < 135) {
                FinalAngle = 90;
            } if (FinalAngle >= 135 && FinalAngle < 225) {
                FinalAngle = 180;
            }
            if (FinalAngle >= 225 && FinalAngle < 335) {
                FinalAngle = 270;
            }
        }

        Debug.Log("FinalAngle: " + FinalAngle);
        currentRotationY = FinalAngle;
    }

    /// <summary>
    /// Logic to rotate with the mouse (obsolete)
    /// </summary>
    /// <param name="tile">The current tile to rotate</param>
    void RotateWithMouse(TILE_INFO tile) {

        // Aims the tile's object at the hit point and does nothing when it is closer than 1 unit.
        float distance = Vector3.Distance(hit.point, tile.gObject.transform.position);
        if (distance < 1.0f) {
            return;
        }
        Quaternion newRotation = Quaternion.LookRotation(hit.point - tile.gObject.transform.position, Vector3.up);
        newRotation.x = 0.0f;
        newRotation.z = 0.0f;
        if (tile.vrItem.snapRotations) {
            newRotation.y = 90 * (newRotation.y / 90);
        }
        tile.gObject.transform.rotation = newRotation;
    }

    /// <summary>
    /// Public method to PlaceVRCube obsolete method
    /// </summary>
    /// <param name="x">The object X position</param>
    /// <param name="y">The object Y position</param>
    /// <param name="z">The object Z position</param>
    /// <returns>Returns null</returns>
    public GameObject PlaceVRCube(float x, float y, float z) {
        // Truncates each coordinate toward zero and forwards to the int overload.
        return PlaceVRCube((int)x, (int)y, (int)z);
    }

    /// <summary>
    /// To remove any Object using a Vector3 as its position on the matrix
    /// </summary>
    /// <param name="pos"></param>
    public void RemoveObject(Vector3 pos) {

        // Each coordinate is truncated toward zero before the lookup.
        RemoveObject((int)pos.x, (int)pos.y, (int)pos.z);
    }

    /// <summary>
    /// Public method to remove the object in the selected coordinates
    /// </summary>
    /// <param name="x">The X coordinates to remove</param>
    /// <param name="y">The Y coordinates to remove</param>
    /// <param name="z">The Z coordinates to remove</param>
    public void RemoveObject(int x, int y, int z) {
        // Clears only this cell and its object, without the same-type footprint search.
        RemoveItem(GetTile(x, y, z), false);        
    }

    /// <summary>
    /// to remove Item using a Vector3 vector
    /// </summary>
    /// <param name="tile"></param>
    /// <param name="sameTypeAsSelected"></param>
    public void RemoveItem(Vector3 tile, bool sameTypeAsSelected, VRItem forceItem = null) {
        // Looks the cell up from a vector and forwards to the tile overload.
        TILE_INFO tileInfo = GetTile(tile);
        RemoveItem(tileInfo, sameTypeAsSelected, forceItem);
    }

    /// <summary>
    /// To remove an item with position in matrix
    /// </summary>
    /// <param name="targetTile">The target to remove</param>
    /// <param name="sameTypeAsSelected">To remove or not other items selected</param>
    public void RemoveItem(TILE_INFO targetTile, bool sameTypeAsSelected, VRItem forceItem = null) {

        // Row 0 is never cleared, which protects the ground.
        if (targetTile.y == 0) {
            return;
        }

        if (targetTile.vrItem != null && !modified) {
            modified = targetTile.vrItem.modifiesTerrain;
        }

        // This branch runs deletion bookkeeping and clears only this cell; other cells of a
        // multi-cell footprint are not cleared here. The other branch finds the selected or forced
        // item inside this cell's footprint and clears every cell of that object's footprint,
        // using its stored tile and rotation.
        if (sameTypeAsSelected == false) {
            DeletionChecker(targetTile.gObject);
            targetTile.Init();
        } else {

            TILE_INFO mainObject = null;
            if (itemSelected != null) {
                mainObject = CheckSameObject(itemSelected, targetTile);
            } else if (forceItem != null) {
                mainObject = CheckSameObject(forceItem, targetTile, forceItem);
            }
            if (mainObject != null) {
                DeletionChecker(mainObject.gObject);
                VRPropInfoContainer container = GetPropInfo(mainObject.gObject);
                List<Vector3> tiles = mainObject.vrItem.GetTilesPositions(container.GetTile_V3(), container.itemRotation.eulerAngles.y);
                List<TILE_INFO> tilesToDelete = GetTilesFromList(tiles);
                foreach (TILE_INFO t in tilesToDelete) {
                    t.Init();
                }
            }
        }
    }

    #region TILE_RELATED

    /// <summary>
    /// To get a tile by integers
    /// </summary>
    /// <param name="x">The X value</param>
    /// <param name="y">The Y value</param>
    /// <param name="z">The Z value</param>
    /// <returns>Return a TILE if success</returns>
    public TILE_INFO GetTile(int x, int y, int z) {

        // Returns null for any index outside the grid or for an empty matrix slot.
        if (!CheckBounds(x, y, z)) {
            return null;
        }
        return cube_matrix[x, y, z];
    }

    /// <summary>
    /// To get a tile by floating numbers
    /// </summary>
    /// <param name="x">The X value</param>
    /// <param name="y">The Y value</param>
    /// <param name="z">The Z value</param>
    /// <returns>Return a TILE if success</returns>
    public TILE_INFO GetTile(float x, float y, float z) {
        // Truncation toward zero maps -0.5 to cell 0, so small negative coordinates land in the
        // first cell.
        return GetTile((int)Math.Truncate(x), (int)Math.Truncate(y), (int)Math.Truncate(z));
    }

    /// <summary>
    /// To get a tile by Vector3
    /// </summary>
    /// <param name="v">The vector argument</param>
    /// <returns>Return the TILE if success</returns>
    public TILE_INFO GetTile(Vector3 v) {
        // Same truncation as above; callers such as GetTilesFromList pass footprint vectors.
        return GetTile((int)Math.Truncate(v.x), (int)Math.Truncate(v.y), (int)Math.Truncate(v.z));
    }

    /// <summary>
    /// Return the main cube matrix
    /// </summary>
    /// <returns>Returns a 3D array of TILES</returns>
    public TILE_INFO[,,] GetCubeMatrix() {
        return cube_matrix;
    }

    /// <summary>
    /// Obtain a List of tiles from a List of Vector3
    /// </summary>
    /// <param name="vec3List">The vec3 list</param>
    /// <returns>List of TILEs</returns>
    public List<TILE_INFO> GetTilesFromList(List<Vector3> vec3List) {
        // Cells outside the grid are skipped. The method returns null, not an empty list, when
        // none remain, so callers must check for null.
        List<TILE_INFO> result = new List<TILE_INFO>();

        foreach (Vector3 vec in vec3List) {
            TILE_INFO t = GetTile(vec);
            if (GetTile(vec) != null) {
                result.Add(t);
            }
        }

        if (result.Count > 0) {
            return result;
        }
        return null;
    }

    #endregion TILE_RELATED
    #region OVERLAY_METHODS
    /// <summary>
    /// Logic to write a 2D Canvas using a 3D mesh outside the world
    /// </summary>
    /// <param name="_text">The text to write</param>
    public void setOverlayText(string _text, Vector3 position, int fontSize = 64) {
        // Sets size and text, raises the label 0.1 above the point, turns it to the camera, then
        // lays it flat and turns it half around.
        if (!textOverlay.activeInHierarchy) {
            textOverlay.SetActive(true);
        }
        textOverlay.GetComponent<TextMesh>().fontSize = fontSize;
        textOverlay.GetComponent<TextMesh>().text = _text;
        textOverlay.transform.position = (position) + new Vector3(0f, 0.1f, 0f);

        textOverlay.transform.LookAt(Camera.main.transform, new Vector3(0f, 1f, 0f));
        Vector3 angles = textOverlay.transform.eulerAngles;
        angles.x = 90;
        angles.y -= 180;
        angles.z = 0;
        textOverlay.transform.eulerAngles = angles;
    }

    /// <summary>
    /// Logic to hide the overlay text
    /// </summary>
    public void hideOverlaytext() {
        // Hides the label until the next setOverlayText or shape drag.
        textOverlay.SetActive(false);
    }
    /// <summary>
    /// Logic to actualize the values
    /// </summary>
    /// <param name="_text"></param>
    public void actualizeOverlayTextString(string _text, int size) {
        // Changes the text and size without moving or showing the label.
        textOverlay.GetComponent<TextMesh>().fontSize = size;
        textOverlay.GetComponent<TextMesh>().text = _text;
    }

    #endregion OVERLAY_METHODS

    /// <summary>
    /// Centres each "ExecNavMesh" object on the grid at a tenth of its size; 35×10×75 gives
    /// position (17.5, 5, 37.5) and scale (3.5, 1, 7.5).
    /// </summary>
    private void resizeNavMeshBB() {
        //Update NavMesh here by modifiyng size bounds! There's a public class
        GameObject[] gObjects = GameObject.FindGameObjectsWithTag("ExecNavMesh");
        foreach (GameObject g in gObjects) {
            g.transform.position = new Vector3(SIZE_X / 2f, SIZE_Y / 2f, SIZE_Z / 2f);
            g.transform.localScale = new Vector3(SIZE_X / 10f, SIZE_Y / 10f, SIZE_Z / 10f);
        }
    }

    #region NavMesh
    /// <summary>
    /// Raises the flag, waits one frame, and rebuilds only when terrain was modified. For each rig
    /// it unregisters the graph, steps contour creation once per frame with a 10 ms main-thread
    /// sleep, and registers the graph again. When it runs to the end, it clears modified and the
    /// flag and hides the loading image.
    /// </summary>
    public static IEnumerator GenerateNavMesh() {
        MonoSingleton<VRManager>.instance.generatingNavMesh = true;
        yield return null;
        if (MonoSingleton<VRManager>.instance.modified) {
            GameObject[] nav_meshes = GameObject.FindGameObjectsWithTag("ExecNavMesh");
            if (nav_meshes.Length == 0) {
                yield break;
            }
            foreach (GameObject nm in nav_meshes) {
                RAIN.Navigation.NavMesh.NavMeshRig rig = nm.GetComponent<RAIN.Navigation.NavMesh.NavMeshRig>();
                RAIN.Navigation.NavMesh.NavMesh mesh = (RAIN.Navigation.NavMesh.NavMesh)rig.NavMesh;
                mesh.UnregisterNavigationGraph();
                mesh.StartCreatingContours(1);
                while (mesh.Creating) {
                    mesh.CreateContours();
                    System.Threading.Thread.Sleep(10);
                    yield return null;
                }
                mesh.RegisterNavigationGraph();
            }
        }
        MonoSingleton<VRManager>.instance.modified = false;
        MonoSingleton<VRManager>.instance.generatingNavMesh = false;
        MonoSingleton<VRManager>.instance.LoadingImage.SetActive(false);
        yield return null;
    }
    #endregion

    /// <summary>
    /// StartPlaying passes false because it has already built the navmesh. Enemies are woken either
    /// way.
    /// </summary>
    private void AwakeIA(bool genNavMesh = true) {
        if (genNavMesh) {
            StartCoroutine(VRManager.GenerateNavMesh());
        }
        enemiesManager.AwakeAllEnemies();
    }

    /// <summary>
    /// Disables the MeshRenderer and LineRenderer on the object and on every descendant. Objects
    /// stay active. It returns false only for null.
    /// </summary>
    private bool HideObject(GameObject toHide) {
        if (toHide == null) {
            Debug.LogError("Trying to hide null object.");
            return false;
        }
        MeshRenderer mRend = toHide.GetComponent<MeshRenderer>();
        if (mRend != null) {
            mRend.enabled = false;
        }

        if (toHide.transform.childCount > 0) {
            for(int i= 0; i< toHide.transform.childCount; i++) {
                HideObject(toHide.transform.GetChild(i).gameObject);
            }
        }
        LineRenderer lineRend = toHide.GetComponent<LineRenderer>();
        if(lineRend != null) {
            lineRend.enabled = false;
        }


        return true;
    }

    /// <summary>
    /// Entries that are null are dropped from the list.
    /// </summary>
    private void HideSomeObjects() {
        for (int i = 0; i < toHideInGame.Count; i++) {
            if (!HideObject(toHideInGame[i])) {
                toHideInGame.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Re-enables the same renderers that HideObject turned off, through the whole hierarchy.
    /// </summary>
    private bool ShowObject(GameObject toHide) {
        if (toHide == null) {
            Debug.LogError("Trying to show null object.");
            return false;
        }
        MeshRenderer mRend = toHide.GetComponent<MeshRenderer>();
        if (mRend != null) {
            mRend.enabled = true;
        }

        if (toHide.transform.childCount > 0) {
            for (int i = 0; i < toHide.transform.childCount; i++) {
                ShowObject(toHide.transform.GetChild(i).gameObject);
            }
        }
        LineRenderer lineRend = toHide.GetComponent<LineRenderer>();
        if (lineRend != null) {
            lineRend.enabled = true;
        }
        return true;
    }

    /// <summary>
    /// Duplicates are ignored, so one prop is hidden once.
    /// </summary>
    public void AddToHideInGame(GameObject gObejct) {
        if (!toHideInGame.Contains(gObejct)) {
            toHideInGame.Add(gObejct);
        }
    }

    private void ShowSomeObjects() {
        for (int i = 0; i < toHideInGame.Count; i++) {
            if (!ShowObject(toHideInGame[i])) {
                toHideInGame.RemoveAt(i);
            }
        }
    }

    #region GAME_STATUS
    /// <summary>
    /// Tolerates a missing list and a null object.
    /// </summary>
    public void RemoveFromToHideInGame(GameObject gObject) {
        if (toHideInGame == null) {
            return;
        }
        if (gObject != null) {
            toHideInGame.Remove(gObject);
        }
    }

    /// <summary>
    /// Unlike hiding, this deactivates the objects, so their scripts stop until play ends.
    /// </summary>
    private void DisableAllObjects() {
        for (int i = 0; i < toDisableInGame.Count; i++) {
            toDisableInGame[i].SetActive(false);
        }
    }

    private void EnableAllObjects() {
        for (int i = 0; i < toDisableInGame.Count; i++) {
            toDisableInGame[i].SetActive(true);
        }
    }

    /// <summary>
    /// Duplicates are ignored.
    /// </summary>
    public void AddToDisableInGame(GameObject gObejct) {
        if (!toDisableInGame.Contains(gObejct)) {
            toDisableInGame.Add(gObejct);
        }
    }

    public void RemoveFromToDisableInGame(GameObject gObject) {
        if (gObject != null) {
            toDisableInGame.Remove(gObject);
        }
    }
    #endregion

    #region EDITOR_EVENTS
    public void Exit() {
        GoToMissionMenu();
    }

    public void NewLevel() {

    }

    /// <summary>
    /// Loads the file named by saveFileName. toPlay opens it only to play.
    /// </summary>
    public void LoadLevel(bool toPlay = false) {
        LevelExportTools.LoadLevel(saveFileName, toPlay);
    }

    //Config System
    /// <summary>
    /// To init all the editor interactions to save the file.
    /// </summary>
    public void EditSettingsButton() {
        // Opens the edit panel without a save request, so confirming only stores the text.
        editSettingsFromSave = false;
        changePADState(INPUT_PAD_STATE.Edit_State);
    }

    //Config System
    /// <summary>
    /// To save the level
    /// </summary>
    public void SaveButton() {

        // When the title or the description is empty, the edit panel opens first and confirming it
        // saves. Otherwise the level is saved at once.
        if (string.Compare(string.Empty, MonoSingleton<VRInfoContainer>.instance.userInfo.title) == 0 || string.Compare(string.Empty, MonoSingleton<VRInfoContainer>.instance.userInfo.description) == 0) {
            editSettingsFromSave = true;
            changePADState(INPUT_PAD_STATE.Edit_State);
        } else {
            SaveLevel();
        }
    }

    /// <summary>
    /// To open the save panel for logging data
    /// </summary>
    public void OpenSavePanel() {
        // Focuses the name field and fills both fields from userInfo before the panel opens.
        levelNameInput.Select();
        levelNameInput.text = MonoSingleton<VRInfoContainer>.instance.userInfo.title;
        levelDescriptionInput.text = MonoSingleton<VRInfoContainer>.instance.userInfo.description;
        editPanel.GetComponent<Animator>().SetTrigger("Open");
    }

    /// <summary>
    /// To close the save panel after logging data
    /// </summary>
    public void CloseSavePanel() {
        // The name field becomes both the file name and the title, so renaming the level changes
        // the save file name.
        MonoSingleton<VRInfoContainer>.instance.userInfo.filename = levelNameInput.text;
        MonoSingleton<VRInfoContainer>.instance.userInfo.title = levelNameInput.text;
        MonoSingleton<VRInfoContainer>.instance.userInfo.description = levelDescriptionInput.text;
        editPanel.GetComponent<Animator>().SetTrigger("Close");
    }

    /// <summary>
    /// To export the level to the saves folder
    /// </summary>
    public void SaveLevel() {

        // Passes the new and the previous file names to the export coroutine. The last name is
        // updated right after the coroutine starts, not after it finishes.
        StartCoroutine(LevelExportTools.SaveLevel2(MonoSingleton<VRInfoContainer>.instance.userInfo.filename,
            MonoSingleton<VRInfoContainer>.instance.userInfo.lastFilename, false));

        MonoSingleton<VRInfoContainer>.instance.userInfo.lastFilename = MonoSingleton<VRInfoContainer>.instance.userInfo.filename;

    }

    /// <summary>
    /// To publish the level directly
    /// </summary>
    public void PublishLevelButton() {

        // Exports under the file name plus "_PV", with no previous name and the final flag set.
        StartCoroutine(LevelExportTools.SaveLevel2(MonoSingleton<VRInfoContainer>.instance.userInfo.filename + "_PV", string.Empty, true));
    }


    public void PublishToWorkshop() {

    }

    public void PlaytestLevel() {

    }

    /// <summary>
    /// Set the main level parameters
    /// </summary>
    public void SetLevelParameters() {
        // Creates the scene data if it is missing, then copies the file name, title and
        // description into LevelState for play.
        LevelState level_state = MonoSingleton<LevelState>.instance;
        if (level_state.currentSceneData == null) {
            level_state.currentSceneData = new MySceneData();
        }
        level_state.currentSceneData.sceneName = MonoSingleton<VRInfoContainer>.instance.userInfo.filename;
        level_state.currentSceneData.name = MonoSingleton<VRInfoContainer>.instance.userInfo.title;
        level_state.currentSceneData.description = MonoSingleton<VRInfoContainer>.instance.userInfo.description;
        level_state.currentLevelStats.levelName = MonoSingleton<VRInfoContainer>.instance.userInfo.title;
    }

    #endregion

    #region CHECKING_STATUS
    /// <summary>
    /// Method exec each frame to check if can play yet
    /// </summary>
    public void checkCanPlay() {
        // Enables Play only while a player prop is placed. It is skipped during play.
        if (inGame) {
            return;
        }
        GameObject bPlay = GameObject.Find("ButtonPlay");
        bPlay.GetComponent<Button>().interactable = playerInfo.summoned;
    }

    /// <summary>
    /// Publish needs an END_LEVEL action among the relations and a placed player. Without the
    /// action the button is disabled.
    /// </summary>
    public void CheckCanPublish() {
        GameObject bPublish = GameObject.Find("ButtonPublish");
        objectivesCounter = 0;
        for (int i = 0; i < relationsManager.actions.Count; i++) {
            if(relationsManager.actions[i].GetActionType_Enum() == VRAction.ACTION_TYPE.END_LEVEL) {
                bPublish.GetComponent<Button>().interactable = playerInfo.summoned;
                return;
            }
        }
        bPublish.GetComponent<Button>().interactable = false;
    }
    #endregion

    #region TRY_PLAY
    /// <summary>
    /// To enable or disable the player in the vr editor
    /// </summary>
    /// <param name="enable"></param>
    void EnablePlayer(bool enable) {

        // First removes every player prop and the live player. With no player placed it stops
        // there. Enabling switches to the game camera. Disabling restores the VR camera and places
        // the player prop again at its stored tile and pose, under Characters/Players, with no
        // effect.
        DeleteAragamis(null);

        if (!playerInfo.summoned) {
            return;
        }
        //in game
        if (enable) {
            vrCamera.GetComponent<CameraSettings>().SelectCameraType(CameraSettings.CAMERA_TYPE.GAME, false);
        } else {
            vrCamera.GetComponent<CameraSettings>().cameraController = null;
            vrCamera.GetComponent<CameraSettings>().SelectCameraType(CameraSettings.CAMERA_TYPE.VR, false);
            itemCategorySelected = database.GetCategory("Characters");
            SummonItem(database.GetAragami(),
                cube_matrix[playerInfo.tile_i, playerInfo.tile_j, playerInfo.tile_k],
                playerInfo.position, playerInfo.rotation, false, itemCategorySelected, itemCategorySelected.GetSubCategory("Players"));
            itemCategorySelected = null;
        }
    }

    /// <summary>
    /// Used inside the editor, to play and stop playing
    /// </summary>
    /// <returns></returns>
    public IEnumerator StartPlaying() {
        // The first call starts play: it clears the tool, shows loading, hides the editor UI,
        // builds the navmesh and waits, spawns the player, wakes the enemies and relations, and
        // hides the marked objects. The next call reverses this and restores the editor.
        if (!inGame) {
            inGame = true;
            SelectTool(-1);
            yield return null;
            #region InitPlayer
            //Init Player
            LoadingImage.SetActive(true);
            DisableEditorUI();
            yield return null;

            LoadingImage.GetComponent<VRLoadingImage>().Restart();

            //Just in case.
            StartCoroutine(VRManager.GenerateNavMesh());
            yield return null;
            while (generatingNavMesh) {
                yield return null;
            }

            EnablePlayer(true);

            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;


            gm.InitScene();
            AwakeIA(false);

            relationsManager.Init();
            HideSomeObjects();
            DisableAllObjects();
            #endregion

        } else {
            #region RemovePlayer
            PauseEditorInteraction(true);
            setPlayerPositionRotation();
            // Restarts from the single checkpoint that InitAragami set at the player spawn.
            MonoSingleton<LevelState>.instance.RestartFromLastCheckpoint(true, true, 1.5f);
            inGame = false;
            gm.levelState.currentSceneData.isGameScene = false;
            EnablePlayer(false);
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.Confined;
            resetGame();

            #region ShowButtons
            EnableEditorUI();
            enemiesManager.SleepAllEnemies();
            ShowSomeObjects();
            EnableAllObjects();
            yield return null;

            #endregion
            #endregion
        }

        yield return null;
    }

    public void setPlaying() {
        // Entry point for UI buttons. Each call toggles between editing and playing.
        StartCoroutine(StartPlaying());
    }
    #endregion

    #endregion

    #region INTERNALS
    void DeleteAragamis(GameObject g) {

        // Player props are looked for under the container at child index 5. Every ARAGAMI prop
        // except g is destroyed; Destroy is deferred to the end of the frame, so childCount and
        // the indices stay stable during the loop. A live player is destroyed along with its leap
        // preview and the "ShadowOrbAudio" object.
        Transform aragamis = containers.GetChild(5);
        for (int i = 0; i < aragamis.childCount; i++) {
            GameObject aragami = aragamis.GetChild(i).gameObject;
            VRPropInfoContainer prop = aragami.GetComponent<VRPropInfoContainer>();
            if (prop.item.characterType != VRItem.CHARACTER_TYPE.ARAGAMI) continue;
            if (g != aragami) {
                UnityEngine.Object.Destroy(aragamis.GetChild(i).gameObject);
            }
        }
        GameObject playerVRO = gm.GetPlayer();
        if (playerVRO != null) {    //destroy audio shadow orb
            GameObject shadowOrb = GameObject.Find("ShadowOrbAudio");
            if (shadowOrb != null) {
                GameObject.Destroy(shadowOrb);
            }
            Destroy(playerVRO.GetComponent<ShadowSystemsController>().leapPreview.gameObject);
            Destroy(playerVRO);
        }
    }

    /// <summary>
    /// Resets the trigger state held by the relations manager after play.
    /// </summary>
    public void resetGame() {
        relationsManager.ResetTriggers();
    }

    /// <summary>
    /// Bookkeeping to run before a prop's object is destroyed. It covers the player flag, enemies
    /// and their waypoints, triggers and action references, and the hide and disable lists. Every
    /// check tolerates null.
    /// </summary>
    public void DeletionChecker(GameObject gObject) {
        AragamiChecker(gObject);
        WarriorChecker(gObject);
        ActionTriggerChecker(gObject);
        RemoveFromToHideInGame(gObject);
        RemoveFromToDisableInGame(gObject);
    }

    #region AI_CHECK
    private void AragamiChecker(GameObject gObject) {
        if (gObject != null) {
            // The player prop is matched by its object name, "Aragami_x_y_z" (see SummonItem).
            if (gObject.name.StartsWith("Aragami_")) {
                // Marks the player as gone, which disables Play, and removes the spawn object at
                // once.
                playerInfo.summoned = false;
                UnityEngine.Object.DestroyImmediate(playerInfo.spawnPoint);
            }
        }
    }
    /// <summary>
    /// Deleting an enemy also clears each child waypoint's cell through RemoveItem, which runs this
    /// bookkeeping for the waypoint too.
    /// </summary>
    private void WarriorChecker(GameObject gObject) {
        if (gObject != null) {
            EnemyInstantiator enemy = gObject.GetComponent<EnemyInstantiator>();
            if (enemy != null) {
                enemy.AssignedEnemyDeletion();
                //When delete an enemy, you also delete the waypoints
                RemoveFromToDisableInGame(enemy.gameObject);
                VRAutoWP[] waypoints = enemy.transform.GetComponentsInChildren<VRAutoWP>();
                for (int i = 0; i < waypoints.Length; i++) {
                    GameObject currentWP = waypoints[i].gameObject;
                    RemoveItem(currentWP.GetComponent<VRPropInfoContainer>().GetTile_V3(), false);
                    waypoints[i] = null;
                }
                waypoints = null;
            }

        }
    }
    /// <summary>
    /// A trigger is unregistered from the relations manager, and each action reference on the
    /// object is told it was removed.
    /// </summary>
    private void ActionTriggerChecker(GameObject gObject) {
        if (gObject != null) {
            VRTrigger vrTrigger = gObject.GetComponent<VRTrigger>();
            if (vrTrigger != null) {
                relationsManager.DeleteTrigger(vrTrigger);
            }
            VRReference_Action[] references = gObject.GetComponents<VRReference_Action>();
            for (int i = 0; i < references.Length; i++) {
                if (references[i] != null) {
                    references[i].NotifyRemoved();
                }
            }
        }
    }

    #endregion
    #region ENEMIES
    /// <summary>
    /// Back returns to Default, and Menu opens the menu with Default recorded as previous. Each
    /// flag is cleared so later code this frame does not act on it again.
    /// </summary>
    void UpdateEnemiesSystem() {
        if (inputBack) {
            changePADState(INPUT_PAD_STATE.Default_State, true);
            inputBack = false;
        }
        if(inputMenu) {
            changePADState(INPUT_PAD_STATE.Menu_State, true);
            inputMenu = false;
        }

        enemiesManager.UpdateManually();
        UpdateCamRotAndZoom();
    }
    #endregion
    #region RELATIONS    

    /// <summary>
    /// Enters relation editing first, then sets the relation sub-state. Back in that state clears
    /// it.
    /// </summary>
    public void ToRelationState(VR_RelationsManager_2.RELATION_STATE relationState = VR_RelationsManager_2.RELATION_STATE.ACTION_STATE) {
        changePADState(INPUT_PAD_STATE.Relations_State);
        relationsManager.ChangeRelationState(relationState);
    }
    /// <summary>
    /// Subtitle and timer actions open their own selector pages. Every other action opens the
    /// relation manager page.
    /// </summary>
    void ToRelationSelected() {        
        if(relationsManager.currentRelationManager.action.GetActionType_Enum() == VRAction.ACTION_TYPE.SUBTITLE) {
            changePADState(INPUT_PAD_STATE.PAD_Selector);
            padSelector.SubtitleSelected();
        }else if (relationsManager.currentRelationManager.action.GetActionType_Enum() == VRAction.ACTION_TYPE.TIMER) {
            changePADState(INPUT_PAD_STATE.PAD_Selector);
            padSelector.TimerSelected();
        }else
        ToRelationManagerSelected();
    }
    void ToRelationManagerSelected() {
        changePADState(INPUT_PAD_STATE.PAD_Selector);
        padSelector.RelationManagerSelected();
    }
    /// <summary>
    /// Pauses the camera, fills the selector with the new-action choices, and enters it with
    /// Default recorded as previous.
    /// </summary>
    public void ToCreateNewAction() {
        PauseEditorInteraction(true);
        //give 3 options, new relation new inner subtitle, an empty new one.
        padSelector.CreateNewAction();
        changePADState(INPUT_PAD_STATE.PAD_Selector, true);
    }
    void ToTriggerSelected() {
        // A trigger without a prop container is treated as an area. Kill-enemy triggers pass their
        // prop's tile to the selector.
        VRPropInfoContainer container = relationsManager.currentTrigger.GetComponent<VRPropInfoContainer>();
        VRItem.TRIGGER_TYPE type = VRItem.TRIGGER_TYPE.AREA;
        if (container != null) {
            type = container.triggerType;
        }
        switch (type) {
            case VRItem.TRIGGER_TYPE.KILLENEMY: {
                padSelector.WarriorSpecialSelected(GetTile(container.GetTile_V3()));
                break;
            }
            case VRItem.TRIGGER_TYPE.GETITEM: {
                padSelector.ScrollSpecialSelected();
                break;
            }
            case VRItem.TRIGGER_TYPE.AREA: {
                padSelector.AreaSpecialSelected();
                break;
            }
        }

        changePADState(INPUT_PAD_STATE.PAD_Selector, true);
    }
    #endregion

    #region UNUSED
    /// <summary>
    /// HUD information
    /// </summary>
    void OnGUI() {

        // Draws up to three debug labels, 20 px tall, stacked at y = 10, 30 and 50.
        int width = 20;
        if (itemCategorySelected != null) {
            GUI.Label(new Rect(10, 10, 300, width), "CurrentCategory: " + itemCategorySelected.name);
        }
        if (subCategorySelected != null) {
            GUI.Label(new Rect(10, 10 + width, 300, width), "CurrentSubCategory: " + subCategorySelected.name);
        }
        if (itemSelected != null) {
            GUI.Label(new Rect(10, 10 + (width * 2), 300, width), "CurrentItem: " + itemSelected.name);
        }
    }
    #endregion
    #endregion

}
