/*
 * Runs the mission-editor menu: a row of selection buttons opens one of three panels (template
 * settings, own saved missions, published missions), and Update routes input to the handler for
 * the current menu_state. Each panel's exit method returns to the selection buttons and queues a
 * reselect of one of them. Template and custom-size buttons write shape and size into
 * VRInfoContainer before LoadLevelEditor, and mission buttons go through LoadSpecificMission. Both
 * entry paths reset VRInfoContainer, start loading "LevelEditor2" and set loadingScene, which
 * makes Update ignore all further input.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.IO;
using System.Linq;

public class CanvasMissionsConroller : MonoBehaviour
{
    // menu
    enum EDITOR_MENU_STATE
    {
        MenuButtons,
        Settings,
        OwnMissions,
        PublishedMissions
    }
    /// <summary>
    /// Starts as MenuButtons, the enum's default value, so Update handles the selection buttons
    /// until a panel is opened.
    /// </summary>
    private EDITOR_MENU_STATE menu_state;
    public List<GameObject> menuButtons;
    /// <summary>
    /// Index into menuButtons that gets reselected. Each exit method sets its own value so focus
    /// lands on a particular selection button.
    /// </summary>
    private int menuButtonSelected;
    /// <summary>
    /// One-shot flag: set on a mouse press or by an exit method, and consumed by the next
    /// MenuButtons Update, which reselects menuButtons[menuButtonSelected].
    /// </summary>
    private bool auxiliarToSelect;
    private bool loadingScene;
    // own missions local / community / workshop
    private GameManager gm;
    public GameObject OwnMissionsContainer;
    public GameObject CommunityMissionsContainer;
    public GameObject MissionButtonPrefab;
    /// <summary>
    /// Shared by the own and community panels. FillMissionPanelFromDirectory destroys and rebuilds
    /// it, so it only ever holds the buttons of the panel opened last, newest file first.
    /// </summary>
    private List<GameObject> missionsButtons;
    /// <summary>
    /// Index into missionsButtons. Both panel loaders reset it to 0, and the Up/Down handlers wrap
    /// it within 0..Count-1.
    /// </summary>
    private int missionSelected;
    // Panels
    [Header("Panels")]
    public GameObject SelectionButtons;
    public GameObject CommunityMissionsPanel;
    public GameObject OwnMissionsPanel;
    public GameObject SettingsPanel;
    // templates
    [Header("Templates")]
    public Button RectangleSmall;
    public Button RectangleMedium;
    public Button RectangleBig;
    public Button SquareSmall;
    public Button SquareMedium;
    public Button SquareBig;
    // CustomSize
    [Header("CustomSize")]
    public Button CustomSize;
    public Slider sizeX;
    public Slider sizeY;
    public Slider sizeZ;

    void Awake()
    {
    }
    void Start()
    {
        gm = MonoSingleton<GameManager>.instance;
        loadingScene = false;
        // Falls back to the children of the scene object "Selection Buttons", in hierarchy order,
        // when the list was not assigned.
        if (menuButtons == null)
        {
            menuButtons = new List<GameObject>();
            Transform buttons = GameObject.Find("Selection Buttons").transform;
            for (int i = 0; i < buttons.childCount; i++)
            {
                menuButtons.Add(buttons.GetChild(i).gameObject);
            }
        }
        // missions buttons
        if (missionsButtons == null)
        {
            missionsButtons = new List<GameObject>();
        }
        // Gives the first menu button initial focus so keyboard or gamepad navigation has a
        // starting point.
        menuButtons[0].GetComponent<Button>().Select();

        // hide the game canvases while in the missions menu
        if (GameObject.Find("CanvasGame") != null)
            GameObject.Find("CanvasGame").SetActive(false);
        if (GameObject.Find("CanvasGlobal") != null)
            GameObject.Find("CanvasGlobal").SetActive(false);

        // Each template button passes a fixed shape index and size index to VRInfoContainer and
        // clears isCustomSize before opening the editor.
        SquareSmall.GetComponent<Button>().onClick.AddListener(() =>
        {
            MonoSingleton<VRInfoContainer>.instance.SetShape(0);
            MonoSingleton<VRInfoContainer>.instance.SetSize(0);
            MonoSingleton<VRInfoContainer>.instance.isCustomSize = false;
            LoadLevelEditor();
        });

        SquareMedium.GetComponent<Button>().onClick.AddListener(() =>
        {
            MonoSingleton<VRInfoContainer>.instance.SetShape(0);
            MonoSingleton<VRInfoContainer>.instance.SetSize(1);
            MonoSingleton<VRInfoContainer>.instance.isCustomSize = false;
            LoadLevelEditor();
        });

        SquareBig.GetComponent<Button>().onClick.AddListener(() =>
        {
            MonoSingleton<VRInfoContainer>.instance.SetShape(0);
            MonoSingleton<VRInfoContainer>.instance.SetSize(2);
            MonoSingleton<VRInfoContainer>.instance.isCustomSize = false;
            LoadLevelEditor();
        });

        RectangleSmall.GetComponent<Button>().onClick.AddListener(() =>
        {
            MonoSingleton<VRInfoContainer>.instance.SetShape(1);
            MonoSingleton<VRInfoContainer>.instance.SetSize(0);
            MonoSingleton<VRInfoContainer>.instance.isCustomSize = false;
            LoadLevelEditor();
        });

        RectangleMedium.GetComponent<Button>().onClick.AddListener(() =>
        {
            MonoSingleton<VRInfoContainer>.instance.SetShape(1);
            MonoSingleton<VRInfoContainer>.instance.SetSize(1);
            MonoSingleton<VRInfoContainer>.instance.isCustomSize = false;
            LoadLevelEditor();
        });

        RectangleBig.GetComponent<Button>().onClick.AddListener(() =>
        {
            MonoSingleton<VRInfoContainer>.instance.SetShape(1);
            MonoSingleton<VRInfoContainer>.instance.SetSize(2);
            MonoSingleton<VRInfoContainer>.instance.isCustomSize = false;
            LoadLevelEditor();
        });

        CustomSize.GetComponent<Button>().onClick.AddListener(() =>
        {
            float x = 10;
            float y = 10;
            float z = 30;

            // The slider values are truncated to whole numbers, so these assignments replace the
            // starting values above; a slider at 12.7 gives 12.
            x = (int)sizeX.value;
            y = (int)sizeY.value;
            z = (int)sizeZ.value;

            MonoSingleton<VRInfoContainer>.instance.customSize.x = x;
            MonoSingleton<VRInfoContainer>.instance.customSize.y = y;
            MonoSingleton<VRInfoContainer>.instance.customSize.z = z;
            MonoSingleton<VRInfoContainer>.instance.isCustomSize = true;

            // Shape 2 and size 4 go with isCustomSize = true; no template button uses these
            // indices.
            MonoSingleton<VRInfoContainer>.instance.SetShape(2);
            MonoSingleton<VRInfoContainer>.instance.SetSize(4);
            LoadLevelEditor();
        });
    }

    // Update is called once per frame
    void Update()
    {
        // Once a scene load has started, no menu input is handled, so a second press cannot start
        // another load.
        if (loadingScene == true)
        {
            return;
        }

        // debug controller
        if (Input.GetKey(KeyCode.G))
            return;
        if (Input.GetKey(KeyCode.F))
            return;

        switch (menu_state)
        {
            case EDITOR_MENU_STATE.MenuButtons:
                // A mouse press in this state queues a reselect of the remembered button so the
                // menu still has a selected button for keyboard or gamepad navigation.
                if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
                {
                    auxiliarToSelect = true;
                }

                if (auxiliarToSelect == true)
                {
                    menuButtons[menuButtonSelected].GetComponent<Button>().Select();
                    auxiliarToSelect = false;
                }
                break;
            case EDITOR_MENU_STATE.Settings:
                UpdateSettings();
                break;
            case EDITOR_MENU_STATE.OwnMissions:
                UpdateOwnMission();
                break;
            case EDITOR_MENU_STATE.PublishedMissions:
                UpdateCommunityMission();
                break;
            default:
                break;
        }
    }

    private void UpdateSettings()
    {
        // if i'm typing on the Text we don't want anything to keep going
        if (Input.GetKeyDown(KeyCode.Space)
            || Input.GetKeyDown(KeyCode.Insert)
            || Input.GetKeyDown(KeyCode.Escape)
        )
        {
            return;
        }

        // Start opens the editor with whatever shape and size VRInfoContainer holds at that
        // moment.
        if (gm.playerInput.Start.WasPressed)
        {
            LoadLevelEditor();
        }

        if (gm.playerInput.MenuCancel.WasPressed)
        {
            SettingsExit();
        }
    }

    // from the missions editor settings to the missions selection
    public void SettingsExit()
    {
        SettingsPanel.SetActive(false);

        menu_state = EDITOR_MENU_STATE.MenuButtons;
        SelectionButtons.SetActive(true);
        // Reselecting is deferred to Update through auxiliarToSelect instead of calling Select
        // here.
        menuButtonSelected = 2;
        auxiliarToSelect = true;
    }

    // from missions editor selection to actual editor
    public void LoadLevelEditor()
    {
        // VRInfoContainer is reset and then given an empty title and description, author "Unknown"
        // and the GRAVEYARD environment before the editor scene loads.
        MonoSingleton<VRInfoContainer>.instance.Start();

        MonoSingleton<VRInfoContainer>.instance.userInfo.title = string.Empty;
        MonoSingleton<VRInfoContainer>.instance.userInfo.author = "Unknown";
        MonoSingleton<VRInfoContainer>.instance.userInfo.description = string.Empty;
        MonoSingleton<VRInfoContainer>.instance.vr_enviroment = VRInfoContainer.VR_ENVIROMENT.GRAVEYARD;

        MonoSingleton<GARRINOSceneManager>.instance.LoadScene("LevelEditor2", false, false, 0.5f, false, false);
        loadingScene = true;
    }

    private void UpdateOwnMission()
    {
        // back to the menu buttons
        if (gm.playerInput.MenuCancel.WasPressed)
        {
            // Exiting does not return, so the navigation code below still runs this frame against
            // the list that was just hidden.
            OwnMissionsExit();
        }


        if (missionsButtons.Count == 0)
        {
            return;
        }

        // change button selected
        if (gm.playerInput.DigitalDown.WasPressed || gm.playerInput.Down.WasPressed)
        {
            // Each row is 45 units tall (sep in FillMissionPanelFromDirectory), so moving the
            // container up by 45 keeps the selected row in the same place on screen. Wrapping past
            // the last row puts the container back at 0.
            RectTransform position = OwnMissionsContainer.GetComponent<RectTransform>();
            position.localPosition = new Vector3(position.localPosition.x, position.localPosition.y + 45, position.localPosition.z);
            missionSelected++;
            if (missionSelected >= missionsButtons.Count)
            {
                position.localPosition = new Vector3(position.localPosition.x, 0, position.localPosition.z);
                missionSelected = 0;
            }
            missionsButtons[missionSelected].GetComponent<Button>().Select();
        }

        // change button selected
        if (gm.playerInput.DigitalUp.WasPressed || gm.playerInput.Up.WasPressed)
        {
            RectTransform position = OwnMissionsContainer.GetComponent<RectTransform>();
            position.localPosition = new Vector3(position.localPosition.x, position.localPosition.y - 45, position.localPosition.z);

            missionSelected--;
            if (missionSelected < 0)
            {
                // Wrapping above the first row jumps to the last one, with an offset of 45 ×
                // (Count - 1), e.g. 180 with five missions.
                position.localPosition = new Vector3(position.localPosition.x, 45 * (missionsButtons.Count - 1), position.localPosition.z);
                missionSelected = missionsButtons.Count - 1;
            }
            missionsButtons[missionSelected].GetComponent<Button>().Select();
        }

        // delete
        if (gm.playerInput.Assassinate.WasPressed)
        {
            // Files are listed again in ascending creation time. The buttons were built newest
            // first, so row missionSelected matches filesort[Length - 1 - missionSelected]; with 4
            // files, row 0 deletes filesort[3], the newest.
            DirectoryInfo dir = new DirectoryInfo(LevelExportTools.GetSavesDirectory());
            FileInfo[] filesort = dir.GetFiles("*.json").OrderBy(f => f.CreationTime).ToArray();
            filesort[filesort.Length - 1 - missionSelected].Delete();

            // Rebuilding the panel also resets the selection and the scroll position to the top.
            LoadOwnMissions();
        }
    }

    public void OwnMissionsExit()
    {
        OwnMissionsPanel.SetActive(false);

        menu_state = EDITOR_MENU_STATE.MenuButtons;
        SelectionButtons.SetActive(true);
        menuButtonSelected = 1;
        auxiliarToSelect = true;
    }

    private void UpdateCommunityMission()
    {
        // back to the menu buttons
        if (gm.playerInput.MenuCancel.WasPressed)
        {
            CommunityMissionsExit();
        }

        if (missionsButtons.Count == 0)
        {
            return;
        }

        // change button selected
        if (gm.playerInput.DigitalDown.WasPressed || gm.playerInput.Down.WasPressed)
        {
            missionSelected++;
            if (missionSelected >= missionsButtons.Count)
            {
                missionSelected = 0;
            }
            missionsButtons[missionSelected].GetComponent<Button>().Select();
        }

        // change button selected
        if (gm.playerInput.DigitalUp.WasPressed || gm.playerInput.Up.WasPressed)
        {
            missionSelected--;
            if (missionSelected < 0)
            {
                missionSelected = missionsButtons.Count - 1;
            }
            missionsButtons[missionSelected].GetComponent<Button>().Select();
        }
    }

    public void CommunityMissionsExit()
    {
        CommunityMissionsPanel.SetActive(false);

        menu_state = EDITOR_MENU_STATE.MenuButtons;
        SelectionButtons.SetActive(true);
        // Each exit picks a different menuButtons index (settings 2, own 1, community 0) for the
        // reselect.
        menuButtonSelected = 0;
        auxiliarToSelect = true;
    }


    public void LoadLevelSettings()
    {
        SettingsPanel.SetActive(true);

        // The first template button takes focus so the settings panel can be navigated without a
        // mouse.
        SquareSmall.GetComponent<Button>().Select();

        menu_state = EDITOR_MENU_STATE.Settings;
        SelectionButtons.SetActive(false);
    }
    public void LoadOwnMissions()
    {
        menu_state = EDITOR_MENU_STATE.OwnMissions;
        missionSelected = 0;

        OwnMissionsPanel.SetActive(true);
        SelectionButtons.SetActive(false);

        // The container is scrolled back to the top to match missionSelected = 0.
        RectTransform panel = OwnMissionsContainer.GetComponent<RectTransform>();
        panel.localPosition = new Vector3(panel.localPosition.x, 0, panel.localPosition.z);
        FillMissionPanelFromDirectory(panel, LevelExportTools.GetSavesDirectory());
    }
    public void LoadCommunityMissions()
    {
        menu_state = EDITOR_MENU_STATE.PublishedMissions;
        missionSelected = 0;

        CommunityMissionsPanel.SetActive(true);
        SelectionButtons.SetActive(false);

        RectTransform panel = CommunityMissionsContainer.GetComponent<RectTransform>();
        // Passing true makes these buttons load missions with toPlay set; own missions use the
        // default false.
        FillMissionPanelFromDirectory(panel, LevelExportTools.GetPublishesDirectory(), true);
    }

    /// <summary>
    /// populates the different missions panels given a path
    /// </summary>
    /// <param name="panel"></param>
    /// <param name="path"></param>
    private void FillMissionPanelFromDirectory(RectTransform panel, string path, bool toPlay = false)
    {
        DirectoryInfo dir = new DirectoryInfo(path);
        // Ascending creation time; the loop below walks it backwards so the newest file becomes
        // row 0.
        FileInfo[] filesort = dir.GetFiles("*.json").OrderBy(f => f.CreationTime).ToArray();

        float width = 750;
        float sep = 45;

        // destroy old instances
        for (int j = 0; j < missionsButtons.Count; j++)
        {
            Destroy(missionsButtons[j]);
        }
        missionsButtons.Clear();

        int i;
        for (i = 0; i < filesort.Length; i++)
        {
            FileInfo file = filesort[filesort.Length - 1 - i];

            var go = Instantiate<GameObject>(MissionButtonPrefab);
            var rt = go.GetComponent<RectTransform>();

            // new mission button parent is the panel and apply size and position
            rt.SetParent(panel, false);
            // Row i spans from -45*i down to -45*(i+1) relative to the panel, 750 wide; row 2 gets
            // offsetMax (750, -90) and offsetMin (0, -135).
            float pos = -sep * i;
            rt.offsetMax = new Vector2(width, pos);
            rt.offsetMin = new Vector2(0, pos - sep);

            var text = go.transform.GetChild(0).gameObject;
            string missionName = file.Name;

            if (missionName.EndsWith(".json"))
                missionName = missionName.Replace(".json", string.Empty);

            text.GetComponent<Text>().text = missionName;
            go.GetComponent<Button>().onClick.AddListener(() =>
            {
                // The listener reads the label text at click time, so the mission it loads is
                // whatever the button's label shows.
                LoadSpecificMission(text.GetComponent<Text>().text, toPlay);
            });
            missionsButtons.Add(go);
        }

        // Selection is applied only when at least one mission file exists.
        if (missionsButtons != null 
            && missionsButtons.Count > 0)
            missionsButtons[missionSelected].GetComponent<Button>().Select();
    }

    public void LoadSpecificMission(string missionName, bool toPlay)
    {
        MonoSingleton<VRInfoContainer>.instance.Start();

        // filename and lastFilename both get the name without ".json", and toLoad tells
        // VRInfoContainer to load that mission after the scene changes.
        MonoSingleton<VRInfoContainer>.instance.userInfo.filename = missionName;
        MonoSingleton<VRInfoContainer>.instance.userInfo.lastFilename = missionName;
        MonoSingleton<VRInfoContainer>.instance.toLoad = true;
        MonoSingleton<VRInfoContainer>.instance.toPlay = toPlay;
        MonoSingleton<GARRINOSceneManager>.instance.LoadScene("LevelEditor2", false, false, 0.5f, false, false);
        loadingScene = true;
    }
}
