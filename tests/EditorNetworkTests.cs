using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using RAIN.Navigation.Waypoints;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Builds what the level editor's scene holds (the VRManager object with its containers and
/// projectors, the named UI and helper objects, the item database) behind the first scene's
/// GameManager, as the engine would load it.
/// </summary>
static class EditorScene
{
    public const int WallId = 1;
    public const int ScrollId = 20;
    public const int WarriorId = 30;
    public const int WaypointId = 31;
    public const int AragamiId = 50;
    public const string MissionsScene = "Lvl_Editor_Menus";

    static Action<Scene> build;

    static EditorScene()
    {
        PlayerLoopDriver.BuildScene += s => { if (build != null) build(s); };
    }


    /// <summary>
    /// A fresh run of the game: the first scene is built and runs its first frame.
    /// </summary>
    public static void FreshRun(string dir)
    {
        GameProcess.New();
        build = null;
        PlayerLoopDriver.SetDataFolders(dir, dir);
        Program.BuildFirstScene();
        PlayerLoopDriver.Frame();
    }


    /// <summary>
    /// The run goes on to the missions menu scene; it and the editor scene are built as their
    /// scene files hold them, with what every scene holds.
    /// </summary>
    public static CanvasMissionsConroller ToMissionsMenu(VRItemDatabase db)
    {
        PlayerLoopDriver.SetBuildScenes(Program.FirstScene, "LoadingScreen", MissionsScene, "LevelEditor2");
        MonoSingleton<GARRINOSceneManager>.instance.sceneDatabase.scenes.Add(new MySceneData { id = 2, sceneName = MissionsScene, isGameScene = false });
        GameManager gm = MonoSingleton<GameManager>.instance;
        build = s =>
        {
            // Only this run's loads: other tests' runs build their own scenes.
            if (!ReferenceEquals(UnityEngine.Object.FindObjectOfType<GameManager>(), gm))
            {
                return;
            }
            MenuSaveStart.BuildSceneBasics();
            if (s.name == MissionsScene) MissionsMenu.Build(); else Build(db);
        };
        MonoSingleton<GARRINOSceneManager>.instance.LoadScene(MissionsScene);
        GameProcess.Frames(40);
        return UnityEngine.Object.FindObjectOfType<CanvasMissionsConroller>();
    }

    /// <summary>The mouse goes to that point of the world for a frame, and its button clicks there.</summary>
    public static void Click(int button, Vector3 point)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(point);
        PlayerLoopDriver.Frame();
        Input.SetMouseButton(button, true);
        PlayerLoopDriver.Frame();
        Input.SetMouseButton(button, false);
        PlayerLoopDriver.Frame();
    }

    public static VRItemDatabase Database()
    {
        VRItemDatabase db = ScriptableObject.CreateInstance<VRItemDatabase>();
        string[] names = { "Terrain", "Props", "Triggers", "Enemies", "Lights", "Characters" };
        foreach (string n in names)
        {
            db.Data.Add(new VRItemCategory { name = n });
        }
        VRSubCategory walls = new VRSubCategory { name = "Walls" };
        walls.items.Add(new VRItem("Wall")
        {
            id = WallId, prefab = PlayerLoopDriver.CreatePrefab("Wall", typeof(BoxCollider)),
            snapToGrid = true, canBuildOnTop = true, modifiesTerrain = true, inputType = VRItem.INPUT_TYPE.SHAPE,
        });
        db.Data[0].subCategories.Add(walls);

        VRSubCategory scrolls = new VRSubCategory { name = "Scrolls" };
        scrolls.items.Add(new VRItem("Scroll")
        {
            id = ScrollId, prefab = PlayerLoopDriver.CreatePrefab("Scroll", typeof(BoxCollider)),
            snapToGrid = true, triggerType = VRItem.TRIGGER_TYPE.GETITEM,
        });
        db.Data[2].subCategories.Add(scrolls);

        VRSubCategory players = new VRSubCategory { name = "Players" };
        players.items.Add(new VRItem("Aragami")
        {
            id = AragamiId, prefab = PlayerLoopDriver.CreatePrefab("Aragami"),
            snapToGrid = true, characterType = VRItem.CHARACTER_TYPE.ARAGAMI,
        });
        db.Data[5].subCategories.Add(players);

        // A warrior stands on the first waypoint of its route; the route's other waypoints are
        // markers under it.
        GameObject enemy = PlayerLoopDriver.CreatePrefab("WarriorEnemy", typeof(Animator), typeof(CharacterController), typeof(EnemyController), typeof(EnemyDataScript));
        enemy.GetComponent<EnemyController>().boneHip = GameProcess.Child(enemy, "hip").transform;
        GameProcess.Child(enemy, "AI", typeof(RAIN.Core.AIRig));
        GameObject route = PlayerLoopDriver.CreatePrefab("Warrior", typeof(WaypointRig), typeof(WaypointExtension), typeof(EnemyInstantiator));
        route.GetComponent<WaypointRig>().WaypointSet.AddWaypoint(new Waypoint());
        route.GetComponent<WaypointExtension>().extras.Add(new WaypointExtension.Waypoint_Extras());
        route.GetComponent<EnemyInstantiator>().enemyPrefab = enemy;
        GameObject marker = PlayerLoopDriver.CreatePrefab("Waypoint", typeof(LineRenderer), typeof(VRAutoWP));
        marker.GetComponent<LineRenderer>().material = new Material((Shader)null);
        marker.GetComponent<VRAutoWP>().lineRendererPatrol = marker.GetComponent<LineRenderer>();
        VRSubCategory warriors = new VRSubCategory { name = "Warriors" };
        warriors.items.Add(new VRItem("Warrior") { id = WarriorId, prefab = route, snapToGrid = true, characterType = VRItem.CHARACTER_TYPE.WARRIOR });
        warriors.items.Add(new VRItem("Waypoint") { id = WaypointId, prefab = marker, snapToGrid = true, characterType = VRItem.CHARACTER_TYPE.WAYPOINT });
        db.Data[5].subCategories.Add(warriors);
        return db;
    }

    /// <summary>
    /// The editor scene. The menus scene's VRInfoContainer must already be set up.
    /// </summary>
    public static VRManager Build(VRItemDatabase db)
    {
        GameObject panels = new GameObject("CanvasVR", typeof(Canvas));
        GameProcess.Child(panels, "ItemPanel", typeof(Animator));
        GameProcess.Child(panels, "HeaderPanel", typeof(Image));
        GameProcess.Child(panels, "SettingsPanel", typeof(Animator));
        GameProcess.Child(panels, "MenuPanel", typeof(Animator));
        GameProcess.Child(panels, "LoadingImage", typeof(VRLoadingImage));
        GameProcess.Child(panels, "Tooltip", typeof(Text));
        GameProcess.Child(panels, "ButtonPlay", typeof(Image), typeof(Button));
        GameProcess.Child(panels, "ButtonPublish", typeof(Image), typeof(Button));
        GameObject pointer = GameProcess.Child(panels, "Pointer", typeof(Image), typeof(VRPointerSelector));
        GameObject objectives = new GameObject("ObjectiveManager");
        objectives.SetActive(false);
        objectives.AddComponent<ObjectiveManager>().objectiveDatabase = ScriptableObject.CreateInstance<ObjectiveDatabase>();
        objectives.SetActive(true);
        GameProcess.Child(new GameObject("Sky"), "MoonVR", typeof(Light));
        new GameObject("VR_Floor");
        new GameObject("VR_TextOverlay", typeof(TextMesh));
        GameObject ground = new GameObject("VRGround", typeof(VRGroundGetter));
        GameObject light = new GameObject("VRPointerLight", typeof(Light), typeof(VRPointerLight));
        Camera.main.gameObject.AddComponent<CameraSettings>();

        GameObject subs = new GameObject("SubCategories");
        subs.SetActive(false);
        VRSubCategoriesController subController = subs.AddComponent<VRSubCategoriesController>();
        subController.categoryName = GameProcess.Child(panels, "CategoryName", typeof(Text)).GetComponent<Text>();

        GameObject root = new GameObject("VRManager");
        root.SetActive(false);
        GameProcess.Child(root, "Containers");
        GameObject projectors = GameProcess.Child(root, "VR_Projectors");
        GameProcess.Child(projectors, "VR_Projector", typeof(Projector)).GetComponent<Projector>().material = new Material(Shader.Find("VR/Projector"));
        GameProcess.Child(projectors, "VR_GridProjector", typeof(Projector));
        VRManager vr = root.AddComponent<VRManager>();
        vr.database = db;
        vr.groundTerrain = ground;
        vr.subCategoriesController = subController;
        vr.pointerLight = light.GetComponent<VRPointerLight>();
        vr.CanvasPointer = pointer.GetComponent<VRPointerSelector>();
        vr.editPanel = GameProcess.Child(panels, "EditPanel", typeof(Animator));
        vr.levelNameInput = GameProcess.Child(panels, "LevelName", typeof(InputField)).GetComponent<InputField>();
        vr.levelDescriptionInput = GameProcess.Child(panels, "LevelDescription", typeof(InputField)).GetComponent<InputField>();

        VR_EnemiesManager enemies = root.AddComponent<VR_EnemiesManager>();
        enemies.currentWPVisuals_prev = GameProcess.Child(root, "WPVisuals", typeof(LineRenderer)).GetComponent<LineRenderer>();
        enemies.WarriorWaypoint = db.GetItem(WaypointId);

        VR_RelationsManager_2 relations = root.AddComponent<VR_RelationsManager_2>();
        relations.relationManagerPrefab = RelationManagerPrefab();
        relations.subtitleInput = GameProcess.Child(panels, "SubtitleInput", typeof(InputField)).GetComponent<InputField>();
        relations.lineRenderer = GameProcess.Child(root, "RelationLine", typeof(LineRenderer), typeof(VRLineRenderer)).GetComponent<VRLineRenderer>();
        vr.padSelector = GameProcess.Child(panels, "PadSelector").AddComponent<VRPadSelector>();
        vr.padSelector.buttons = new List<Button>();
        for (int i = 0; i < 4; i++)
        {
            vr.padSelector.buttons.Add(GameProcess.Child(vr.padSelector.gameObject, "Button" + i, typeof(Image), typeof(Button)).GetComponent<Button>());
        }

        root.SetActive(true);
        subs.SetActive(true);
        return vr;
    }

    static GameObject RelationManagerPrefab()
    {
        GameObject line = PlayerLoopDriver.CreatePrefab("VRLine", typeof(LineRenderer), typeof(CapsuleCollider), typeof(VRLineRenderer));
        GameObject prefab = PlayerLoopDriver.CreatePrefab("RelationManager", typeof(MeshRenderer), typeof(BoxCollider), typeof(VRQuad), typeof(RelationManager));
        prefab.layer = 21;
        GameObject lockQuad = new GameObject("Lock");
        lockQuad.transform.SetParent(prefab.transform);
        RelationManager rm = prefab.GetComponent<RelationManager>();
        rm.lockQuad = lockQuad;
        prefab.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("VR/Relation"));
        typeof(RelationManager).GetField("LinerendererPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(rm, line);
        return prefab;
    }

    public static VRInfoContainer Info()
    {
        VRInfoContainer info = new GameObject("VRInfoContainer").AddComponent<VRInfoContainer>();
        PlayerLoopDriver.Frame();
        return info;
    }

    public static VRItem Item(VRManager vr, int id)
    {
        return vr.database.GetItem(id);
    }

    /// <summary>
    /// The path SummonItem takes when the user clicks with a tool of that category open.
    /// </summary>
    public static GameObject Place(VRManager vr, string category, int id, int x, int y, int z)
    {
        vr.itemCategorySelected = vr.database.GetCategory(category);
        VRItem item = vr.database.GetItem(id);
        VRSubCategory sub = null;
        foreach (VRSubCategory s in vr.itemCategorySelected.subCategories)
        {
            if (s.GetItem(id) != null) sub = s;
        }
        GameObject g = vr.SummonItem(item, vr.GetTile(x, y, z), new Vector3(x + 0.5f, y, z + 0.5f), Quaternion.identity, false, null, sub);
        vr.itemCategorySelected = null;
        return g;
    }
}

/// <summary>
/// The level editor - a level built in the editor is saved to JSON and loaded back.
/// </summary>
public class LevelEditorTests : IDisposable
{
    public void Dispose()
    {
        GameProcess.New();
    }

    [Fact]
    public void LevelBuiltInTheEditorIsSavedLeftAndOpenedAgain()
    {
        string dir = GameProcess.NewFolder();
        EditorScene.FreshRun(dir);
        EditorScene.ToMissionsMenu(EditorScene.Database()).SquareSmall.onClick.Invoke();
        GameProcess.Frames(40);
        VRInfoContainer info = MonoSingleton<VRInfoContainer>.instance;
        info.vr_level_variant = VRInfoContainer.VR_LEVEL_VARIANT.ASSASSINATE;
        VRManager vr = MonoSingleton<VRManager>.instance;
        List<Button> pad = vr.padSelector.buttons;

        Assert.Equal(15, vr.SIZE_X);
        EditorScene.Place(vr, "Characters", EditorScene.AragamiId, 2, 1, 3);
        EditorScene.Place(vr, "Terrain", EditorScene.WallId, 5, 1, 5);
        GameObject scroll = EditorScene.Place(vr, "Triggers", EditorScene.ScrollId, 7, 1, 8);
        // The warrior's route goes on to a second waypoint.
        vr.enemiesManager.selectedEnemy = EditorScene.Place(vr, "Characters", EditorScene.WarriorId, 4, 1, 4);
        EditorScene.Place(vr, "Characters", EditorScene.WaypointId, 4, 1, 9);
        vr.enemiesManager.selectedEnemy = null;
        // A middle click on the scroll shows the powers it can give; the first is chosen.
        EditorScene.Click(2, scroll.transform.position);
        pad[0].onClick.Invoke();
        VRAction power = Assert.Single(vr.relationsManager.actions);
        Assert.Equal(VRAction.ACTION_TYPE.GIVE_POWER, power.GetActionType_Enum());
        // A middle click on its marker, then Change and End level: the action becomes the level's
        // end and keeps its trigger.
        EditorScene.Click(2, power.relationManager.transform.position);
        pad[3].onClick.Invoke();
        pad[1].onClick.Invoke();
        PlayerLoopDriver.Frame();

        info.userInfo.title = "Tower";
        info.userInfo.filename = "Tower";
        info.userInfo.description = "Climb it";
        vr.SaveButton();
        PlayerLoopDriver.Frame();
        PlayerLoopDriver.Frame();

        string file = Path.Combine(dir, "Saves", "VR", "Tower.json");
        JSONNode json = JSON.Parse(File.ReadAllText(file));
        Assert.Equal("Tower", json["name"].Value);
        Assert.Equal((int)VRInfoContainer.VR_LEVEL_VARIANT.ASSASSINATE, json["vr_levelvariant"].AsInt);
        Assert.Equal(EditorScene.WallId, json["items"]["Terrain"]["item"][0]["id"].AsInt);
        Assert.Equal(5, json["items"]["Terrain"]["item"][0]["tileX"].AsInt);
        Assert.Equal(1, json["relations"].Count);
        Assert.Equal((int)VRAction.ACTION_TYPE.END_LEVEL, json["relations"][0]["type"].AsInt);
        Assert.Equal("Scroll_7_1_8", json["relations"][0]["triggers"][0]["propname"].Value);

        // Back in the missions menu the saved level is opened again in the same run.
        vr.GoToMissionMenu();
        GameProcess.Frames(40);
        CanvasMissionsConroller menu = UnityEngine.Object.FindObjectOfType<CanvasMissionsConroller>();
        menu.LoadOwnMissions();
        menu.OwnMissionsContainer.transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
        GameProcess.Frames(40);
        vr = MonoSingleton<VRManager>.instance;

        Assert.Equal("Tower", info.userInfo.title);
        Assert.Equal("Wall_5_1_5", vr.GetTile(5, 1, 5).gObject.name);
        Assert.Equal(EditorScene.WallId, vr.GetTile(5, 1, 5).vrItem.id);
        Assert.True(vr.playerInfo.summoned);
        Assert.Equal(new Vector3(2.5f, 1f, 3.5f), vr.playerInfo.position);
        IList<Waypoint> patrol = vr.GetTile(4, 1, 4).gObject.GetComponent<WaypointRig>().WaypointSet.Waypoints;
        Assert.Equal(2, patrol.Count);
        Assert.Equal(new Vector3(4.5f, 1f, 9.5f), patrol[1].Position);
        VRAction action = Assert.Single(vr.relationsManager.actions);
        Assert.Equal(VRAction.ACTION_TYPE.END_LEVEL, action.GetActionType_Enum());
        Assert.Equal("Scroll_7_1_8", Assert.Single(action.vrTriggers).name);
    }
}

/// <summary>
/// The rules of the editor's end trigger (VR_TriggerEndLevel), publishing, and the missions
/// menu (CanvasMissionsConroller) that lists, opens and deletes saved levels.
/// </summary>
public class LevelEditorRuleTests : IDisposable
{
    public void Dispose()
    {
        GameProcess.New();
    }

    static EnemyDataScript Enemy(bool objective, bool dead)
    {
        GameObject go = new GameObject("Warrior");
        go.SetActive(false);
        EnemyDataScript eds = go.AddComponent<EnemyDataScript>();
        eds.isObjective = objective;
        eds.isDead = dead;
        return eds;
    }

    static bool Enters(VR_TriggerEndLevel end, Collider c)
    {
        GARRINOSceneManager sm = MonoSingleton<GARRINOSceneManager>.instance;
        sm.loadingCalled = false;
        end.OnTriggerEnter(c);
        return sm.loadingCalled;
    }

    static void Shape(VRManager vr, bool fill, int originX, int endX, int z)
    {
        BindingFlags f = BindingFlags.Instance | BindingFlags.NonPublic;
        typeof(VRManager).GetField("inputM0", f).SetValue(vr, fill);
        typeof(VRManager).GetField("inputM1", f).SetValue(vr, !fill);
        typeof(VRManager).GetMethod("BuildShape", f).Invoke(vr, new object[] { originX, endX, z, z, 1 });
    }

    [Fact]
    public void ShapeToolFillsAndErasesColumnsUpToTheTopRow()
    {
        EditorScene.FreshRun(GameProcess.NewFolder());
        EditorScene.Info();
        VRManager vr = EditorScene.Build(EditorScene.Database());
        PlayerLoopDriver.Frame();
        vr.itemCategorySelected = vr.database.GetCategory("Terrain");
        vr.itemSelected = EditorScene.Item(vr, EditorScene.WallId);
        vr.gridHeight = vr.SIZE_Y - 1;

        // A drag over two tiles with the wall tool stacks walls from row 1 to the top row.
        Shape(vr, true, 2, 3, 4);
        for (int y = 1; y < vr.SIZE_Y; y++)
        {
            Assert.Equal("Wall_2_" + y + "_4", vr.GetTile(2, y, 4).gObject.name);
            Assert.NotNull(vr.GetTile(3, y, 4).gObject);
        }

        // Erasing one of the columns takes every layer of it and leaves the other column.
        Shape(vr, false, 2, 2, 4);
        for (int y = 1; y < vr.SIZE_Y; y++)
        {
            Assert.Null(vr.GetTile(2, y, 4).gObject);
            Assert.NotNull(vr.GetTile(3, y, 4).gObject);
        }
    }

    [Fact]
    public void EndTriggerEndsThePlayedLevelByItsVariant()
    {
        EditorScene.FreshRun(GameProcess.NewFolder());
        VRInfoContainer info = EditorScene.Info();
        VRManager vr = EditorScene.Build(EditorScene.Database());
        PlayerLoopDriver.Frame();
        vr.isOnlyPlayable = true;
        LevelState ls = MonoSingleton<LevelState>.instance;
        VR_TriggerEndLevel end = new GameObject("EndLevel", typeof(BoxCollider)).AddComponent<VR_TriggerEndLevel>();
        Collider player = new GameObject("Aragami", typeof(CapsuleCollider)).GetComponent<Collider>();
        player.tag = "Player";
        Collider other = new GameObject("Box", typeof(BoxCollider)).GetComponent<Collider>();

        // Outside play, or for anything but the player, nothing happens.
        Assert.False(Enters(end, player));
        vr.inGame = true;
        Assert.False(Enters(end, other));

        // Assassinate: a living objective keeps the level going.
        info.vr_level_variant = VRInfoContainer.VR_LEVEL_VARIANT.ASSASSINATE;
        EnemyDataScript target = Enemy(true, false);
        ls.aliveEnemies.Add(target);
        ls.aliveEnemies.Add(Enemy(false, false));
        Assert.False(Enters(end, player));
        target.isDead = true;
        Assert.True(Enters(end, player));
        // Once the level has ended, the trigger does not end it again until it is reset.
        Assert.False(Enters(end, player));
        end.Reset();

        // Massacre: every enemy of the level must be dead.
        info.vr_level_variant = VRInfoContainer.VR_LEVEL_VARIANT.MASSACRE;
        ls.levelEnemies.Add(target);
        ls.levelEnemies.Add(ls.aliveEnemies[1]);
        ls.deadEnemiesTemp.Add(target);
        Assert.False(Enters(end, player));
        ls.deadEnemiesTemp.Add(ls.aliveEnemies[1]);
        Assert.True(Enters(end, player));
        end.Reset();

        // Infiltration ends at once.
        info.vr_level_variant = VRInfoContainer.VR_LEVEL_VARIANT.INFLITRATION;
        Assert.True(Enters(end, player));
        end.Reset();
    }
}

/// <summary>
/// Builds the main menu's co-op part as the main menu scene holds it: UIMainMenu with its menus,
/// buttons and name plates, the match maker with its PhotonView, the multiplayer text and the
/// other player's menu character.
/// </summary>
static class CoopMenu
{
    static GameObject Button(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(Image), typeof(Button));
        go.transform.SetParent(parent);
        return go;
    }

    public static UIMainMenu Build(int maxPlayers)
    {
        Camera.main.gameObject.AddComponent<Animator>();

        GameObject multiText = new GameObject("UI_MultiText", typeof(CanvasGroup), typeof(CanvasGroupTools));
        multiText.SetActive(false);
        multiText.AddComponent<UIMultiText>().textLocalize = multiText.AddComponent<I2.Loc.Localize>();
        multiText.SetActive(true);

        new GameObject("OtherAragami").AddComponent<MenuAragamiMulti>().skins = new System.Collections.Generic.List<PlayerController.PlayerSkin> { new PlayerController.PlayerSkin() };
        GameObject mm = new GameObject("MatchMaker", typeof(PhotonView));
        MatchMaker matchMaker = mm.AddComponent<MatchMaker>();
        matchMaker.maxPlayers = maxPlayers;

        GameObject root = new GameObject("UIMainMenu", typeof(CanvasGroup), typeof(CanvasGroupTools));
        root.SetActive(false);
        UIMainMenu menu = root.AddComponent<UIMainMenu>();
        menu.matchMaker = matchMaker;
        foreach (UIMainMenu.MENU_TYPE t in Enum.GetValues(typeof(UIMainMenu.MENU_TYPE)))
        {
            GameObject m = new GameObject("Menu_" + t, typeof(CanvasGroup), typeof(CanvasGroupTools));
            m.transform.SetParent(root.transform);
            menu.Menus.Add(m);
        }
        Transform main = menu.Menus[0].transform;
        menu.btnDefault = Button("ButtonContinue", main);
        menu.buttonContinue = menu.btnDefault;
        menu.buttonContinueContainer = new GameObject("ContinueContainer");
        menu.buttonContinueContainer.transform.SetParent(main);
        menu.buttonHistory = Button("ButtonHistory", main);
        menu.buttonSingle = Button("ButtonSingle", main);
        menu.buttonMulti = Button("ButtonMulti", main);
        menu.buttonOptions = Button("ButtonOptions", main);
        menu.buttonQuit = Button("ButtonQuit", main);
        Transform multi = menu.Menus[(int)UIMainMenu.MENU_TYPE.MULTIPLAYER].transform;
        menu.buttonJoin = Button("ButtonJoin", multi);
        menu.buttonHost = Button("ButtonHost", multi);
        Transform room = menu.Menus[(int)UIMainMenu.MENU_TYPE.MULTI_ROOM].transform;
        menu.buttonTypeRoom = Button("ButtonTypeRoom", room);
        new GameObject("Label", typeof(I2.Loc.Localize)).transform.SetParent(menu.buttonTypeRoom.transform);
        menu.buttonInvite = Button("ButtonInvite", room);
        menu.buttonMultiChapters = Button("ButtonChapters", room);
        new GameObject("Label", typeof(TMPro.TextMeshProUGUI)).transform.SetParent(menu.buttonMultiChapters.transform);
        menu.backButtonMultiRoom = Button("ButtonBack", room);
        for (int i = 0; i < 4; i++)
        {
            GameObject plate = new GameObject("NamePlate" + i);
            plate.transform.SetParent(room);
            new GameObject("Name", typeof(TMPro.TextMeshProUGUI)).transform.SetParent(plate.transform);
            new GameObject("Ready", typeof(Image)).transform.SetParent(plate.transform);
            menu.namePlates.Add(plate);
        }
        root.SetActive(true);

        // The popup, chapters and invite menus the main menu hands input to.
        GameManager gm = MonoSingleton<GameManager>.instance;
        gm.popUpDB = ScriptableObject.CreateInstance<PopUpDatabase>();
        gm.popUpDB.Data = new System.Collections.Generic.List<PopUpDatabase.PopUpMessage>();
        foreach (UIEventPopup.TypeEventPopup t in Enum.GetValues(typeof(UIEventPopup.TypeEventPopup)))
        {
            gm.popUpDB.Data.Add(new PopUpDatabase.PopUpMessage { popUpType = t, textMessage = t.ToString(), textButton = "OK" });
            I2.Loc.LocalizationManager.Sources[0].AddTerm(PopUpDatabase.LocId + t).Languages = new[] { t.ToString() };
        }
        GameObject popup = new GameObject("UIEventPopup", typeof(CanvasGroup), typeof(CanvasGroupTools));
        popup.SetActive(false);
        UIEventPopup ep = popup.AddComponent<UIEventPopup>();
        new GameObject("Text", typeof(Text)).transform.SetParent(Button("Message", popup.transform).transform);
        new GameObject("Text", typeof(Text)).transform.SetParent(Button("Button", popup.transform).transform);
        ep.OK = Button("OK", popup.transform).GetComponent<Button>();
        ep.YES = Button("YES", popup.transform).GetComponent<Button>();
        ep.NO = Button("NO", popup.transform).GetComponent<Button>();
        popup.SetActive(true);
        new GameObject("UI_Chapters", typeof(CanvasGroup), typeof(CanvasGroupTools), typeof(UI_Chapters));

        GameObject invite = new GameObject("UI_InviteMenu", typeof(CanvasGroup), typeof(CanvasGroupTools));
        invite.SetActive(false);
        UI_InviteMenu im = invite.AddComponent<UI_InviteMenu>();
        for (int i = 0; i < im.playerButtons.Length; i++)
        {
            im.playerButtons[i] = Button("Friend" + i, invite.transform);
            new GameObject("name", typeof(Text)).transform.SetParent(im.playerButtons[i].transform);
            new GameObject("Image", typeof(RawImage)).transform.SetParent(im.playerButtons[i].transform);
        }
        im.buttonLeft = Button("Left", invite.transform).GetComponent<Button>();
        im.buttonRight = Button("Right", invite.transform).GetComponent<Button>();
        im.buttonBack = Button("Back", invite.transform).GetComponent<Button>();
        im.buttonAccept = Button("Accept", invite.transform).GetComponent<Button>();
        im.noFriendsPlate = new GameObject("NoFriends");
        im.noFriendsPlate.transform.SetParent(invite.transform);
        menu.inviteMenu = im;
        invite.SetActive(true);
        return menu;
    }

    /// <summary>
    /// The menu is shown and its activation frame has passed, so its buttons take clicks.
    /// </summary>
    public static void Show(UIMainMenu menu)
    {
        menu.EnableUI(true);
        for (int i = 0; i < 10; i++)
        {
            PlayerLoopDriver.Frame(0.05f);
        }
        typeof(UIMainMenu).GetField("activatedThisFrame", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(menu, false);
    }
}

/// <summary>
/// Co-op multiplayer from the main menu - host a room, get ready, and the master starts the
/// chosen level for everyone.
/// </summary>
public class CoopTests : IDisposable
{
    public void Dispose()
    {
        GameProcess.New();
    }

    [Fact]
    public void HostedRoomStartsTheLevelWhenEveryPlayerIsReady()
    {
        EditorScene.FreshRun(GameProcess.NewFolder());
        UIMainMenu menu = CoopMenu.Build(1);
        PlayerLoopDriver.Frame();
        CoopMenu.Show(menu);
        GameManager gm = MonoSingleton<GameManager>.instance;

        menu.ButtonMultiplayer();
        Assert.True(PhotonNetwork.connected);
        Assert.Equal(UIMainMenu.MENU_TYPE.MULTIPLAYER, menu.actualMenu);
        Assert.True(menu.buttonHost.GetComponent<Button>().interactable);

        menu.ButtonHost();
        Assert.True(PhotonNetwork.inRoom);
        Assert.Equal(UIMainMenu.MENU_TYPE.MULTI_ROOM, menu.actualMenu);
        Assert.Equal("Level_1-1", PhotonNetwork.room.customProperties["level"]);
        Assert.True(menu.buttonInvite.GetComponent<Button>().interactable);
        Assert.Equal(PhotonNetwork.player.ID, Assert.Single(gm.playerIDsInOrder));
        Assert.Equal(menu.ReadyCross, menu.namePlates[0].transform.FindChild("Ready").GetComponent<Image>().sprite);

        // Leaving hides the name plates; hosting again shows the player's.
        menu.ButtonBack();
        Assert.False(PhotonNetwork.inRoom);
        PhotonNetwork.playerName = "Kai";
        menu.ButtonHost();
        Assert.True(menu.namePlates[0].activeSelf);
        Assert.Equal("Kai", menu.namePlates[0].GetComponentInChildren<TMPro.TextMeshProUGUI>().text);

        menu.ButtonMultiPlay();
        Assert.True((bool)PhotonNetwork.player.customProperties["LobbyReady"]);
        Assert.False(PhotonNetwork.room.open);
        Assert.True(gm.GetIsMultiplayer());
        Assert.True(MonoSingleton<GARRINOSceneManager>.instance.loadingCalled);
    }
}

/// <summary>
/// Joining fails on the stand-in (no room list), the command-line join included, and the
/// invite menu finds no friends while Steam is not running.
/// </summary>
public class CoopJoinTests : IDisposable
{
    public void Dispose()
    {
        GameProcess.New();
    }

    [Fact]
    public void JoinsFailWithTheirPopupsAndInvitesListNoFriends()
    {
        EditorScene.FreshRun(GameProcess.NewFolder());
        UIMainMenu menu = CoopMenu.Build(2);
        PlayerLoopDriver.Frame();
        CoopMenu.Show(menu);
        UIEventPopup popup = MonoSingleton<GameManager>.instance.GetEventPopup();

        // The join that a "join room" command-line argument asks for: connect, then join the room.
        menu.StartCloseJoin("MYROOM-1");
        PlayerLoopDriver.Frame();
        Assert.True(popup.isActive);
        Assert.Equal("MultiplayerRoomFullOrNull", popup.message.GetComponentInChildren<Text>().text);
        Assert.True(menu.buttonJoin.GetComponent<Button>().interactable);
        popup.ActionButton();

        menu.SwitchMenu((int)menu.actualMenu, (int)UIMainMenu.MENU_TYPE.MULTIPLAYER);
        menu.ButtonJoin();
        Assert.True(popup.isActive);
        Assert.Equal("NoGameFound", popup.message.GetComponentInChildren<Text>().text);
        popup.ActionButton();

        menu.ButtonHost();
        menu.ButtonInvite();
        Assert.True(menu.inviteMenu.isActive);
        Assert.Empty(menu.inviteMenu.allFriendIDs);
        Assert.True(menu.inviteMenu.noFriendsPlate.activeSelf);
        Assert.False(menu.inviteMenu.playerButtons[0].activeSelf);
    }
}

/// <summary>
/// Builds the mission editor's menu as its scene holds it: CanvasMissionsConroller with the
/// selection buttons, the template buttons, the custom size sliders, the two mission panels and
/// the mission row prefab (a button with its label as first child).
/// </summary>
static class MissionsMenu
{

    static Button NewButton(GameObject parent, string name)
    {
        return GameProcess.Child(parent, name, typeof(Image), typeof(Button)).GetComponent<Button>();
    }

    static Slider NewSlider(GameObject parent, string name, float value)
    {
        Slider s = GameProcess.Child(parent, name, typeof(Slider)).GetComponent<Slider>();
        s.maxValue = 100f;
        s.value = value;
        return s;
    }

    public static CanvasMissionsConroller Build()
    {
        GameObject root = new GameObject("CanvasMissions", typeof(Canvas));
        root.SetActive(false);
        CanvasMissionsConroller c = root.AddComponent<CanvasMissionsConroller>();
        c.SelectionButtons = GameProcess.Child(root, "Selection Buttons");
        foreach (string n in new[] { "ButtonCommunity", "ButtonOwn", "ButtonNew" })
        {
            c.menuButtons.Add(NewButton(c.SelectionButtons, n).gameObject);
        }
        c.OwnMissionsPanel = GameProcess.Child(root, "OwnMissionsPanel");
        c.OwnMissionsContainer = GameProcess.Child(c.OwnMissionsPanel, "Container", typeof(RectTransform));
        c.CommunityMissionsPanel = GameProcess.Child(root, "CommunityMissionsPanel");
        c.CommunityMissionsContainer = GameProcess.Child(c.CommunityMissionsPanel, "Container", typeof(RectTransform));
        c.SettingsPanel = GameProcess.Child(root, "SettingsPanel");
        c.SquareSmall = NewButton(c.SettingsPanel, "SquareSmall");
        c.SquareMedium = NewButton(c.SettingsPanel, "SquareMedium");
        c.SquareBig = NewButton(c.SettingsPanel, "SquareBig");
        c.RectangleSmall = NewButton(c.SettingsPanel, "RectangleSmall");
        c.RectangleMedium = NewButton(c.SettingsPanel, "RectangleMedium");
        c.RectangleBig = NewButton(c.SettingsPanel, "RectangleBig");
        c.CustomSize = NewButton(c.SettingsPanel, "CustomSize");
        c.sizeX = NewSlider(c.SettingsPanel, "SizeX", 12.7f);
        c.sizeY = NewSlider(c.SettingsPanel, "SizeY", 8.2f);
        c.sizeZ = NewSlider(c.SettingsPanel, "SizeZ", 40.9f);
        c.OwnMissionsPanel.SetActive(false);
        c.CommunityMissionsPanel.SetActive(false);
        c.SettingsPanel.SetActive(false);

        GameObject row = PlayerLoopDriver.CreatePrefab("MissionButton", typeof(RectTransform), typeof(Image), typeof(Button));
        new GameObject("Label", typeof(Text)).transform.SetParent(row.transform);
        c.MissionButtonPrefab = row;
        root.SetActive(true);
        return c;
    }

    /// <summary>
    /// Level files in the folder, each created after the one before, so their creation times
    /// follow the given order.
    /// </summary>
    public static void Files(string folder, params string[] names)
    {
        foreach (string n in names)
        {
            File.WriteAllText(folder + n + ".json", "{}");
            System.Threading.Thread.Sleep(30);
        }
    }

    /// <summary>The labels of the listed rows, top to bottom (rows waiting to be destroyed left out).</summary>
    public static string[] Rows(GameObject container)
    {
        System.Collections.Generic.List<string> rows = new System.Collections.Generic.List<string>();
        foreach (Transform t in container.transform)
        {
            if (t.gameObject)
            {
                rows.Add(t.GetChild(0).GetComponent<Text>().text);
            }
        }
        return rows.ToArray();
    }

    public static GameObject Selected()
    {
        return UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
    }

    public static void Press(InControl.InputDevice pad, InControl.InputControlType control)
    {
        pad.GetControl(control).UpdateWithValue(1f);
        PlayerLoopDriver.Frame();
        pad.GetControl(control).UpdateWithValue(0f);
        PlayerLoopDriver.Frame();
    }
}

/// <summary>
/// The missions menu (CanvasMissionsConroller) lists the saved levels newest first, opens
/// one in the editor, and deletes the selected one.
/// </summary>
public class MissionsMenuTests : IDisposable
{
    public void Dispose()
    {
        GameProcess.New();
    }

    [Fact]
    public void SavedLevelsAreListedOpenedAndDeleted()
    {
        string dir = GameProcess.NewFolder();
        EditorScene.FreshRun(dir);
        VRInfoContainer info = EditorScene.Info();
        MissionsMenu.Files(LevelExportTools.GetSavesDirectory(), "Old", "Mid", "New");
        MissionsMenu.Files(LevelExportTools.GetPublishesDirectory(), "Shared");
        CanvasMissionsConroller menu = MissionsMenu.Build();
        PlayerLoopDriver.Frame();
        Assert.Same(menu.menuButtons[0], MissionsMenu.Selected());

        // The own missions panel lists the saves newest first, one 45-high row under the other.
        menu.LoadOwnMissions();
        Assert.True(menu.OwnMissionsPanel.activeSelf);
        Assert.False(menu.SelectionButtons.activeSelf);
        Assert.Equal(new[] { "New", "Mid", "Old" }, MissionsMenu.Rows(menu.OwnMissionsContainer));
        RectTransform second = menu.OwnMissionsContainer.transform.GetChild(1).GetComponent<RectTransform>();
        Assert.Equal(new Vector2(0f, -90f), second.offsetMin);
        Assert.Equal(new Vector2(750f, -45f), second.offsetMax);
        Assert.Same(menu.OwnMissionsContainer.transform.GetChild(0).gameObject, MissionsMenu.Selected());

        // The pad moves down two rows (the list scrolls a row each time) and deletes that level:
        // the oldest file goes and the list is filled again from the folder.
        InControl.UnityInputDevice pad = new InControl.UnityInputDevice("Xbox One Controller");
        InControl.InputManager.AttachDevice(pad);
        try
        {
            MissionsMenu.Press(pad, InControl.InputControlType.DPadDown);
            MissionsMenu.Press(pad, InControl.InputControlType.DPadDown);
            Assert.Equal(90f, menu.OwnMissionsContainer.GetComponent<RectTransform>().localPosition.y);
            Assert.Same(menu.OwnMissionsContainer.transform.GetChild(2).gameObject, MissionsMenu.Selected());
            MissionsMenu.Press(pad, InControl.InputControlType.Action3);
        }
        finally
        {
            InControl.InputManager.DetachDevice(pad);
        }
        Assert.False(File.Exists(LevelExportTools.GetSavesDirectory() + "Old.json"));
        Assert.True(File.Exists(LevelExportTools.GetSavesDirectory() + "New.json"));
        Assert.True(File.Exists(LevelExportTools.GetSavesDirectory() + "Mid.json"));
        Assert.Equal(new[] { "New", "Mid" }, MissionsMenu.Rows(menu.OwnMissionsContainer));

        // Clicking a row opens that level in the editor scene, to be edited.
        menu.OwnMissionsContainer.transform.GetChild(1).GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Mid", info.userInfo.filename);
        Assert.Equal("Mid", info.userInfo.lastFilename);
        Assert.True(info.toLoad);
        Assert.False(info.toPlay);
        Assert.True(MonoSingleton<GARRINOSceneManager>.instance.loadingCalled);
    }

    [Fact]
    public void TemplatesSizeTheNewLevelAndPublishedLevelsOpenToPlay()
    {
        EditorScene.FreshRun(GameProcess.NewFolder());
        VRInfoContainer info = EditorScene.Info();
        MissionsMenu.Files(LevelExportTools.GetSavesDirectory(), "First", "Second");
        MissionsMenu.Files(LevelExportTools.GetPublishesDirectory(), "Shared");
        CanvasMissionsConroller menu = MissionsMenu.Build();
        PlayerLoopDriver.Frame();

        // A custom size is cut to whole tiles and always pairs the custom shape with the custom
        // size; a new level starts with a fresh user info in the graveyard.
        info.userInfo.title = "Before";
        info.toLoad = true;
        menu.CustomSize.onClick.Invoke();
        Assert.Equal(new Vector3(12f, 8f, 40f), info.customSize);
        Assert.True(info.isCustomSize);
        Assert.Equal(VRInfoContainer.VR_SHAPE.CUSTOM, info.vr_shape);
        Assert.Equal(VRInfoContainer.VR_SIZE.CUSTOM, info.vr_size);
        Assert.Equal(string.Empty, info.userInfo.title);
        Assert.Equal("Unknown", info.userInfo.author);
        Assert.False(info.toLoad);
        Assert.Equal(VRInfoContainer.VR_ENVIROMENT.GRAVEYARD, info.vr_enviroment);
        // A template clears the custom size.
        menu.RectangleBig.onClick.Invoke();
        Assert.False(info.isCustomSize);
        Assert.Equal(VRInfoContainer.VR_SHAPE.RECTANGLE, info.vr_shape);
        Assert.Equal(VRInfoContainer.VR_SIZE.BIG, info.vr_size);
        menu.SquareMedium.onClick.Invoke();
        Assert.Equal(VRInfoContainer.VR_SHAPE.SQUARE, info.vr_shape);
        Assert.Equal(VRInfoContainer.VR_SIZE.MEDIUM, info.vr_size);

        // Going up from the first own level wraps to the last one, scrolled to the list's end;
        // cancel goes back to the menu with the own missions button selected.
        menu = MissionsMenu.Build();
        PlayerLoopDriver.Frame();
        menu.LoadOwnMissions();
        InControl.UnityInputDevice pad = new InControl.UnityInputDevice("Xbox One Controller");
        InControl.InputManager.AttachDevice(pad);
        try
        {
            MissionsMenu.Press(pad, InControl.InputControlType.DPadUp);
            Assert.Equal(45f, menu.OwnMissionsContainer.GetComponent<RectTransform>().localPosition.y);
            Assert.Equal("First", MissionsMenu.Selected().GetComponentInChildren<Text>().text);
            MissionsMenu.Press(pad, InControl.InputControlType.Action2);
        }
        finally
        {
            InControl.InputManager.DetachDevice(pad);
        }
        Assert.False(menu.OwnMissionsPanel.activeSelf);
        Assert.True(menu.SelectionButtons.activeSelf);
        Assert.Same(menu.menuButtons[1], MissionsMenu.Selected());
        Assert.True(File.Exists(LevelExportTools.GetSavesDirectory() + "First.json"));

        // A published level opens only to be played.
        menu.LoadCommunityMissions();
        Assert.Equal(new[] { "Shared" }, MissionsMenu.Rows(menu.CommunityMissionsContainer));
        menu.CommunityMissionsContainer.transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Shared", info.userInfo.filename);
        Assert.True(info.toLoad);
        Assert.True(info.toPlay);
    }
}

/// <summary>
/// What erasing a prop in the editor leaves behind - the play button once the player
/// spawn is gone, and the navmesh rebuild that the next play owes to changed terrain.
/// </summary>
public class EditorEraseTests : IDisposable
{
    public void Dispose()
    {
        GameProcess.New();
    }

    /// <summary>The erase click of InputPlace, with the item's tool selected, on that tile.</summary>
    static void Erase(VRManager vr, string category, int id, int x, int y, int z)
    {
        vr.itemCategorySelected = vr.database.GetCategory(category);
        vr.itemSelected = EditorScene.Item(vr, id);
        vr.RemoveItem(vr.GetTile(x, y, z), true);
        vr.itemSelected = null;
        vr.itemCategorySelected = null;
    }

    /// <summary>The play-in-editor navmesh step; true when the navmesh was built anew.</summary>
    static bool Rebuilt(VRManager vr)
    {
        var before = RAIN.Navigation.NavigationManager.Instance.GraphsForPoint(Vector3.zero, 0f, RAIN.Navigation.NavigationManager.GraphType.Static, null, null);
        vr.StartCoroutine(VRManager.GenerateNavMesh());
        for (int i = 0; i < 10; i++)
        {
            PlayerLoopDriver.Frame();
        }
        var after = RAIN.Navigation.NavigationManager.Instance.GraphsForPoint(Vector3.zero, 0f, RAIN.Navigation.NavigationManager.GraphType.Static, null, null);
        return after.Exists(g => !before.Contains(g));
    }

    [Fact]
    public void ErasingTheSpawnStopsPlayErasingAPropKeepsTheNavMeshRebuildAndDeleteClearsTheLevelOutsideTheNameEdit()
    {
        EditorScene.FreshRun(GameProcess.NewFolder());
        EditorScene.Info();
        VRManager vr = EditorScene.Build(EditorScene.Database());
        GameObject navMesh = new GameObject("NavMesh", typeof(RAIN.Navigation.NavMesh.NavMeshRig));
        navMesh.tag = "ExecNavMesh";
        PlayerLoopDriver.Frame();
        Animator menuPanel = GameObject.Find("MenuPanel").GetComponent<Animator>();
        VRMenuButtonsChecker menuOpened = ScriptableObject.CreateInstance<VRMenuButtonsChecker>();
        Button play = GameObject.Find("ButtonPlay").GetComponent<Button>();

        // Play is offered while the player spawn stands, and no longer once it is erased.
        EditorScene.Place(vr, "Characters", EditorScene.AragamiId, 2, 1, 3);
        menuOpened.OnStateEnter(menuPanel, default(AnimatorStateInfo), 0);
        Assert.True(play.interactable);
        Erase(vr, "Characters", EditorScene.AragamiId, 2, 1, 3);
        Assert.Null(vr.GetTile(2, 1, 3).gObject);
        menuOpened.OnStateEnter(menuPanel, default(AnimatorStateInfo), 0);
        Assert.False(play.interactable);

        // A wall changes the terrain, so the next play rebuilds the navmesh; a scroll does not.
        EditorScene.Place(vr, "Terrain", EditorScene.WallId, 5, 1, 5);
        Assert.True(Rebuilt(vr));
        EditorScene.Place(vr, "Triggers", EditorScene.ScrollId, 7, 1, 8);
        Assert.False(Rebuilt(vr));
        // Erasing the scroll after placing another wall still leaves the rebuild owed.
        EditorScene.Place(vr, "Terrain", EditorScene.WallId, 9, 1, 9);
        Erase(vr, "Triggers", EditorScene.ScrollId, 7, 1, 8);
        Assert.Null(vr.GetTile(7, 1, 8).gObject);
        Assert.True(Rebuilt(vr));
        // Erasing a wall changes the terrain too.
        Erase(vr, "Terrain", EditorScene.WallId, 9, 1, 9);
        Assert.True(Rebuilt(vr));

        // The Delete key typed in the level's name keeps the level; in the default state it
        // clears it.
        vr.EditSettingsButton();
        foreach (bool editing in new[] { true, false })
        {
            Input.SetKey(KeyCode.Delete, true);
            PlayerLoopDriver.Frame();
            Input.SetKey(KeyCode.Delete, false);
            PlayerLoopDriver.Frame();
            Assert.Equal(editing, vr.GetTile(5, 1, 5).gObject != null);
            vr.changePADState(VRManager.INPUT_PAD_STATE.Default_State, true);
        }
    }
}

/// <summary>
/// An invite accepted while the invite menu is open (the Steam invite or the join console
/// command) closes the open menus before the join.
/// </summary>
public class CoopInviteTests : IDisposable
{
    public void Dispose()
    {
        GameProcess.New();
    }

    [Fact]
    public void InviteAcceptedFromTheOpenInviteMenuClosesItAndJoins()
    {
        EditorScene.FreshRun(GameProcess.NewFolder());
        UIMainMenu menu = CoopMenu.Build(2);
        PlayerLoopDriver.Frame();
        CoopMenu.Show(menu);
        menu.ButtonMultiplayer();
        menu.ButtonHost();
        menu.ButtonInvite();
        Assert.True(menu.inviteMenu.isActive);

        MonoSingleton<GameManager>.instance.FakeJoinSession("FRIEND-1");
        PlayerLoopDriver.Frame();
        Assert.False(menu.inviteMenu.isActive);
        Assert.Equal(0f, menu.inviteMenu.GetComponent<CanvasGroupTools>().desiredAlpha);
        Assert.Equal(1f, menu.Menus[(int)UIMainMenu.MENU_TYPE.MULTI_ROOM].GetComponent<CanvasGroupTools>().desiredAlpha);
        // The own room is left for the friend's, which the local network does not hold.
        Assert.False(PhotonNetwork.inRoom);
        UIEventPopup popup = MonoSingleton<GameManager>.instance.GetEventPopup();
        Assert.True(popup.isActive);
        Assert.Equal("MultiplayerRoomFullOrNull", popup.message.GetComponentInChildren<Text>().text);
    }
}

/// <summary>
/// The in-level co-op session (NetworkManager) - the local player spawns at the first
/// checkpoint, the master starts the level once every player is ready and spawns the queued
/// enemies, and the level end sends everyone to the score screen.
/// </summary>
public class CoopLevelTests : IDisposable
{
    public void Dispose()
    {
        NetworkManager.enemySpawnQueue.Clear();
        PhotonNetwork.isMessageQueueRunning = true;
        GameProcess.New();
    }

    [Fact]
    public void LevelSessionSpawnsStartsWhenAllAreReadyAndEndsForEveryone()
    {
        EditorScene.FreshRun(GameProcess.NewFolder());
        GameManager gm = MonoSingleton<GameManager>.instance;
        // What the main menu's room left behind: a multiplayer game in a room, players in order.
        gm.SetMultiplayerGame(true);
        PhotonNetwork.ConnectUsingSettings("v1");
        PhotonNetwork.CreateRoom("ROOM-1");
        gm.SetPlayerID(PhotonNetwork.player.ID);
        gm.levelState.currentSceneData = new MySceneData { sceneName = "Level_1-1", isGameScene = true };
        Transform respawn = new GameObject("RespawnP1").transform;
        respawn.position = new Vector3(3f, 0f, 4f);
        GameObject cp = new GameObject("Checkpoint0");
        cp.SetActive(false);
        gm.levelState.checkpoints.Clear();
        gm.levelState.checkpoints.Add(cp.AddComponent<Checkpoint>());
        gm.levelState.checkpoints[0].respawnP1 = respawn;
        Resources.Register("Aragami", PlayerLoopDriver.CreatePrefab("Aragami", typeof(CharacterController), typeof(Animator), typeof(PlayerController)));
        NetworkManager.enemySpawnQueue.Clear();

        // The level scene's network manager wakes and spawns this client's player.
        GameObject nmObject = new GameObject("NetworkManager", typeof(PhotonView));
        nmObject.GetComponent<PhotonView>().viewID = 1;
        NetworkManager nm = nmObject.AddComponent<NetworkManager>();
        nm.pView = nmObject.GetComponent<PhotonView>();
        GameObject player = gm.GetPlayer();
        Assert.NotNull(player);
        Assert.Equal(respawn.position, player.transform.position);
        Assert.True(player.GetComponent<PhotonView>().isMine);
        PlayerController pc = player.GetComponent<PlayerController>();
        Assert.Same(player.GetComponent<PhotonView>(), pc.pView);
        Assert.Equal(0, pc.skinIndex);

        // A spawner of the level queues itself for the master; this one is broken and skipped.
        EnemyInstantiator broken = new GameObject("Route1").AddComponent<EnemyInstantiator>();
        PlayerLoopDriver.Frame();
        Assert.Single(NetworkManager.enemySpawnQueue);
        pc.waiting = true;

        // Every player ready: the game starts once, the ready flag is cleared for rejoins.
        gm.SetMultiReady(true);
        Assert.True(nm.gameStarted);
        Assert.False((bool)PhotonNetwork.player.customProperties["ready"]);
        for (int i = 0; i < 30 && !nm.spawnedEnemies; i++)
        {
            PlayerLoopDriver.Frame(0.1f);
        }
        Assert.True(nm.spawnedEnemies);
        Assert.Empty(NetworkManager.enemySpawnQueue);
        Assert.Null(broken.instantiatedEnemy);
        for (int i = 0; i < 60; i++)
        {
            PlayerLoopDriver.Frame(0.1f);
        }
        Assert.False(pc.waiting);
        Assert.False(pc.animator.GetBool("Waiting"));

        // An end for another scene is ignored; the level's own end takes everyone to the score
        // screen, the sender after 2 seconds, with the players cleared and no more messages.
        GARRINOSceneManager sm = MonoSingleton<GARRINOSceneManager>.instance;
        sm.loadingCalled = false;
        nm.EndLevelRPC("OtherLevel");
        Assert.False(sm.loadingCalled);
        nm.EndLevelMulti();
        PlayerLoopDriver.Frame(1f);
        Assert.False(sm.loadingCalled);
        PlayerLoopDriver.Frame(1.1f);
        Assert.True(sm.loadingCalled);
        Assert.Null(gm.players[0]);
        Assert.False(PhotonNetwork.isMessageQueueRunning);
    }
}

/// <summary>
/// The Network* sync classes - what the owner's warrior writes in OnPhotonSerializeView,
/// what the remote copy applies and how it moves, and the selector choices received by RPC.
/// </summary>
public class CoopSyncTests : IDisposable
{
    public void Dispose()
    {
        GameProcess.New();
    }

    /// <summary>A network warrior as the spawned prefab holds it; its AI and controller stay asleep.</summary>
    static NetworkWarrior Warrior(string name, int viewId)
    {
        GameObject e = new GameObject(name);
        e.SetActive(false);
        e.AddComponent<Animator>();
        e.AddComponent<PhotonView>().viewID = viewId;
        EnemyController controller = e.AddComponent<EnemyController>();
        controller.boneHip = new GameObject("hip").transform;
        controller.boneHip.SetParent(e.transform);
        GameObject ai = new GameObject("AI");
        ai.transform.SetParent(e.transform);
        ai.AddComponent<RAIN.Core.AIRig>().enabled = false;
        e.AddComponent<EnemyDataScript>();
        NetworkWarrior nw = e.AddComponent<NetworkWarrior>();
        e.SetActive(true);
        e.GetComponent<EnemyDataScript>().enabled = false;
        controller.enabled = false;
        return nw;
    }

    /// <summary>One network tick: the owner writes, the remote copy reads what was written.</summary>
    static PhotonStream Tick(NetworkCharacter owner, NetworkCharacter remote)
    {
        PhotonStream written = new PhotonStream(true, null);
        owner.OnPhotonSerializeView(written, default(PhotonMessageInfo));
        PhotonStream read = new PhotonStream(false, written.ToArray());
        remote.OnPhotonSerializeView(read, default(PhotonMessageInfo));
        return read;
    }

    [Fact]
    public void RemoteWarriorTakesTheOwnersStateAndMovesToIt()
    {
        EditorScene.FreshRun(GameProcess.NewFolder());
        GameManager gm = MonoSingleton<GameManager>.instance;
        gm.SetMultiplayerGame(true);
        PhotonNetwork.ConnectUsingSettings("v1");
        PhotonNetwork.CreateRoom("ROOM-1");
        NetworkWarrior owner = Warrior("Warrior_Owner", PhotonNetwork.player.ID * 1000 + 1);
        NetworkWarrior remote = Warrior("Warrior_Remote", 2001);
        EnemyDataScript ownerEds = owner.GetComponent<EnemyDataScript>();
        EnemyDataScript remoteEds = remote.GetComponent<EnemyDataScript>();
        owner.transform.position = new Vector3(10f, 0f, 0f);
        owner.animator.SetFloat("Speed", 2.5f);
        owner.animator.SetInteger("Selector", 3);
        owner.animator.SetFloat("DetectingPlayer", 0.7f);
        owner.animator.SetInteger("UnsheatheAttack", 2);
        owner.animator.SetInteger("IdleSelector", 4);
        ownerEds.isDead = true;
        ownerEds.lightEnergy = 40f;
        ownerEds.isVulnerable = false;
        ownerEds.SetTargetPos(new Vector3(1f, 2f, 3f));
        ownerEds.attentionDegree = EnemyDataScript.AttentionDegrees.ALERT;

        // Everything written is read back in order, and the remote copy takes it.
        Assert.Equal(0, Tick(owner, remote).Count);
        Assert.Equal(2.5f, remote.animator.GetFloat("Speed"));
        Assert.Equal(3, remote.animator.GetInteger("Selector"));
        Assert.Equal(0.7f, remote.animator.GetFloat("DetectingPlayer"));
        Assert.Equal(2, remote.animator.GetInteger("UnsheatheAttack"));
        Assert.Equal(4, remote.animator.GetInteger("IdleSelector"));
        Assert.True(remoteEds.isDead);
        Assert.Equal(40f, remoteEds.lightEnergy);
        Assert.False(remoteEds.isVulnerable);
        Assert.Equal(new Vector3(1f, 2f, 3f), remoteEds.GetTargetPos());
        Assert.Equal(EnemyDataScript.AttentionDegrees.ALERT, remoteEds.attentionDegree);
        Assert.Null(remoteEds.closestPlayerSensed);

        // The remote copy eases towards a near position; the owner is not moved by the loop.
        PlayerLoopDriver.Frame(0.1f);
        Assert.Equal(5f, remote.transform.position.x, 3);
        Assert.Equal(10f, owner.transform.position.x);
        // A far position is taken at once.
        owner.transform.position = new Vector3(50f, 0f, 0f);
        Tick(owner, remote);
        PlayerLoopDriver.Frame(0.1f);
        Assert.Equal(new Vector3(50f, 0f, 0f), remote.transform.position);

        // In Hikaru's mode the two extra values are neither sent nor read; during a cinematic the
        // remote keeps its animator but still takes the rest of the stream.
        owner.hikaruMode = remote.hikaruMode = true;
        gm.gameCinematic = true;
        owner.animator.SetFloat("Speed", 9f);
        ownerEds.lightEnergy = 10f;
        Assert.Equal(0, Tick(owner, remote).Count);
        Assert.Equal(2.5f, remote.animator.GetFloat("Speed"));
        Assert.Equal(10f, remoteEds.lightEnergy);
        gm.gameCinematic = false;

        // With sync off only the flag goes out, and the remote copy stays where it is. Only the
        // owner may turn sync on again.
        owner.SetSynchronize(false);
        owner.transform.position = new Vector3(51f, 0f, 0f);
        Assert.Equal(0, Tick(owner, remote).Count);
        Assert.False(remote.GetSynchronize());
        PlayerLoopDriver.Frame(0.1f);
        Assert.Equal(new Vector3(50f, 0f, 0f), remote.transform.position);
        remote.SetSynchronize(true);
        Assert.False(remote.GetSynchronize());
    }

    [Fact]
    public void SelectorChoicesAreTakenInOrderForTheirBehaviourPath()
    {
        EditorScene.FreshRun(GameProcess.NewFolder());
        MonoSingleton<GameManager>.instance.SetMultiplayerGame(true);
        PhotonNetwork.ConnectUsingSettings("v1");
        PhotonNetwork.CreateRoom("ROOM-1");
        NetworkWarrior warrior = Warrior("Warrior_1", 2001);
        PhotonView view = warrior.GetComponent<PhotonView>();
        view.RPC("EnQueueSelectorRPC", PhotonTargets.All, 7, 2);
        view.RPC("EnQueueSelectorAndLookTurnRPC", PhotonTargets.All, 8, 1, 5);
        view.RPC("EnQueueSelectorRPC", PhotonTargets.All, 7, 3);
        Assert.Equal(5, warrior.GetLastRemoteLookTurn());

        // A choice for another path ahead of the match is dropped with it.
        int value = -1;
        Assert.True(warrior.GetSelector(8, ref value));
        Assert.Equal(1, value);
        Assert.True(warrior.GetSelector(7, ref value));
        Assert.Equal(3, value);
        // Nothing left: the value stays as it was.
        Assert.False(warrior.GetSelector(7, ref value));
        Assert.Equal(3, value);
    }
}

/// <summary>
/// The prototype lobby (NetworkManager2) - it connects on waking, and a level key joins a
/// room of that level or, with none open, creates one and spawns the player at its spawn point.
/// </summary>
public class CoopLobbyPrototypeTests : IDisposable
{
    public void Dispose()
    {
        GameProcess.New();
    }

    [Fact]
    public void LevelKeyCreatesARoomOfThatLevelAndSpawnsThePlayer()
    {
        EditorScene.FreshRun(GameProcess.NewFolder());
        GameObject prefab = PlayerLoopDriver.CreatePrefab("AragamiNetwork", typeof(CharacterController), typeof(Animator), typeof(PlayerController));
        Resources.Register("AragamiNetwork", prefab);
        GameObject points = new GameObject("SpawnPoints");
        foreach (Vector3 p in new[] { new Vector3(1f, 0f, 2f), new Vector3(5f, 0f, 6f) })
        {
            GameObject point = new GameObject("Spawn");
            point.transform.SetParent(points.transform);
            point.transform.position = p;
        }
        int created = 0;
        NetworkManager2.RoomEvent onCreated = () => created++;
        NetworkManager2.roomCreationEvent += onCreated;
        try
        {
            GameObject go = new GameObject("NetworkManager2");
            go.SetActive(false);
            NetworkManager2 nm = go.AddComponent<NetworkManager2>();
            nm.playerPrefab = prefab;
            nm.spawnPoints = points;
            nm.playerName = "Ninja";
            go.SetActive(true);
            Assert.True(PhotonNetwork.connected);
            PlayerLoopDriver.Frame();
            Assert.False(PhotonNetwork.inRoom);

            Input.SetKey(KeyCode.Alpha1, true);
            PlayerLoopDriver.Frame();
            Input.SetKey(KeyCode.Alpha1, false);
            Assert.True(PhotonNetwork.inRoom);
            Assert.StartsWith("MYROOM", PhotonNetwork.room.name);
            Assert.Equal(NetworkManager2.multiPlayerLevels.level1, PhotonNetwork.room.customProperties["level"]);
            Assert.Equal(4, PhotonNetwork.room.maxPlayers);
            Assert.Equal(1, created);
            Assert.Equal("Ninja", PhotonNetwork.playerName);
            PlayerController pc = UnityEngine.Object.FindObjectOfType<PlayerController>();
            Assert.Equal(new Vector3(1f, 0f, 2f), pc.transform.position);
            Assert.True(pc.pView.isMine);
            Assert.Equal(0, pc.skinIndex);

            // Inside a room the level keys do nothing.
            Input.SetKey(KeyCode.Alpha2, true);
            PlayerLoopDriver.Frame();
            Input.SetKey(KeyCode.Alpha2, false);
            Assert.Equal(NetworkManager2.multiPlayerLevels.level1, PhotonNetwork.room.customProperties["level"]);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<PlayerController>());
        }
        finally
        {
            NetworkManager2.roomCreationEvent -= onCreated;
        }
    }
}
