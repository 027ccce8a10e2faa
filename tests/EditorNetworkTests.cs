using System;
using System.IO;
using System.Reflection;
using SimpleJSON;
using UnityEngine;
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

    public static string NewFolder(string name)
    {
        string dir = Path.Combine(Path.GetTempPath(), "editor-tests", name + "-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// A fresh run of the game: the first scene is built and runs its first frame.
    /// </summary>
    public static void FreshRun(string dir)
    {
        GameProcess.New();
        PlayerLoopDriver.SetDataFolders(dir, dir);
        Program.BuildFirstScene();
        PlayerLoopDriver.Frame();
    }

    static GameObject Child(GameObject parent, string name, params Type[] types)
    {
        GameObject go = new GameObject(name, types);
        go.transform.SetParent(parent.transform);
        return go;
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
        return db;
    }

    /// <summary>
    /// The editor scene. The menus scene's VRInfoContainer must already be set up.
    /// </summary>
    public static VRManager Build(VRItemDatabase db)
    {
        GameObject panels = new GameObject("CanvasVR", typeof(Canvas));
        Child(panels, "ItemPanel", typeof(Animator));
        Child(panels, "HeaderPanel", typeof(Image));
        Child(panels, "SettingsPanel", typeof(Animator));
        Child(panels, "MenuPanel", typeof(Animator));
        Child(panels, "LoadingImage", typeof(VRLoadingImage));
        Child(panels, "Tooltip", typeof(Text));
        Child(panels, "ButtonPlay", typeof(Image), typeof(Button));
        Child(panels, "ButtonPublish", typeof(Image), typeof(Button));
        GameObject pointer = Child(panels, "Pointer", typeof(Image), typeof(VRPointerSelector));
        GameObject objectives = new GameObject("ObjectiveManager");
        objectives.SetActive(false);
        objectives.AddComponent<ObjectiveManager>().objectiveDatabase = ScriptableObject.CreateInstance<ObjectiveDatabase>();
        objectives.SetActive(true);
        Child(new GameObject("Sky"), "MoonVR", typeof(Light));
        new GameObject("VR_Floor");
        new GameObject("VR_TextOverlay", typeof(TextMesh));
        GameObject ground = new GameObject("VRGround", typeof(VRGroundGetter));
        GameObject light = new GameObject("VRPointerLight", typeof(Light), typeof(VRPointerLight));
        Camera.main.gameObject.AddComponent<CameraSettings>();

        GameObject subs = new GameObject("SubCategories");
        subs.SetActive(false);
        VRSubCategoriesController subController = subs.AddComponent<VRSubCategoriesController>();
        subController.categoryName = Child(panels, "CategoryName", typeof(Text)).GetComponent<Text>();

        GameObject root = new GameObject("VRManager");
        root.SetActive(false);
        Child(root, "Containers");
        GameObject projectors = Child(root, "VR_Projectors");
        Child(projectors, "VR_Projector", typeof(Projector)).GetComponent<Projector>().material = new Material(Shader.Find("VR/Projector"));
        Child(projectors, "VR_GridProjector", typeof(Projector));
        VRManager vr = root.AddComponent<VRManager>();
        vr.database = db;
        vr.groundTerrain = ground;
        vr.subCategoriesController = subController;
        vr.pointerLight = light.GetComponent<VRPointerLight>();
        vr.CanvasPointer = pointer.GetComponent<VRPointerSelector>();
        vr.editPanel = Child(panels, "EditPanel", typeof(Animator));
        vr.levelNameInput = Child(panels, "LevelName", typeof(InputField)).GetComponent<InputField>();
        vr.levelDescriptionInput = Child(panels, "LevelDescription", typeof(InputField)).GetComponent<InputField>();

        VR_EnemiesManager enemies = root.AddComponent<VR_EnemiesManager>();
        enemies.currentWPVisuals_prev = Child(root, "WPVisuals", typeof(LineRenderer)).GetComponent<LineRenderer>();

        VR_RelationsManager_2 relations = root.AddComponent<VR_RelationsManager_2>();
        relations.relationManagerPrefab = RelationManagerPrefab();

        root.SetActive(true);
        subs.SetActive(true);
        return vr;
    }

    static GameObject RelationManagerPrefab()
    {
        GameObject line = PlayerLoopDriver.CreatePrefab("VRLine", typeof(LineRenderer), typeof(CapsuleCollider), typeof(VRLineRenderer));
        GameObject prefab = PlayerLoopDriver.CreatePrefab("RelationManager", typeof(MeshRenderer), typeof(BoxCollider), typeof(VRQuad), typeof(RelationManager));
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
/// Job 18: the level editor - a level built in the editor is saved to JSON and loaded back.
/// </summary>
public class LevelEditorTests : IDisposable
{
    public void Dispose()
    {
        GameProcess.New();
    }

    [Fact]
    public void LevelBuiltInTheEditorIsSavedAndLoadedBack()
    {
        string dir = EditorScene.NewFolder("save");
        EditorScene.FreshRun(dir);
        VRInfoContainer info = EditorScene.Info();
        info.vr_level_variant = VRInfoContainer.VR_LEVEL_VARIANT.ASSASSINATE;
        VRManager vr = EditorScene.Build(EditorScene.Database());
        PlayerLoopDriver.Frame();

        Assert.Equal(15, vr.SIZE_X);
        EditorScene.Place(vr, "Characters", EditorScene.AragamiId, 2, 1, 3);
        EditorScene.Place(vr, "Terrain", EditorScene.WallId, 5, 1, 5);
        GameObject scroll = EditorScene.Place(vr, "Triggers", EditorScene.ScrollId, 7, 1, 8);
        vr.relationsManager.currentTrigger = scroll.GetComponent<VRTrigger>();
        vr.relationsManager.AddEndLevelAction();
        vr.relationsManager.currentTrigger = null;

        info.userInfo.title = "Tower";
        info.userInfo.filename = "Tower";
        info.userInfo.description = "Climb it";
        vr.SaveButton();
        PlayerLoopDriver.Frame();
        PlayerLoopDriver.Frame();

        string file = Path.Combine(dir, "Saves", "VR", "Tower.json");
        Assert.True(File.Exists(file));
        JSONNode json = JSON.Parse(File.ReadAllText(file));
        Assert.Equal("Tower", json["name"].Value);
        Assert.Equal((int)VRInfoContainer.VR_LEVEL_VARIANT.ASSASSINATE, json["vr_levelvariant"].AsInt);
        Assert.Equal(EditorScene.WallId, json["items"]["Terrain"]["item"][0]["id"].AsInt);
        Assert.Equal(5, json["items"]["Terrain"]["item"][0]["tileX"].AsInt);
        Assert.Equal((int)VRAction.ACTION_TYPE.END_LEVEL, json["relations"][0]["type"].AsInt);
        Assert.Equal("Scroll_7_1_8", json["relations"][0]["triggers"][0]["propname"].Value);

        // The next session opens the saved level from the missions menu.
        EditorScene.FreshRun(dir);
        info = EditorScene.Info();
        info.toLoad = true;
        info.userInfo.filename = "Tower";
        vr = EditorScene.Build(EditorScene.Database());
        PlayerLoopDriver.Frame();

        Assert.Equal("Tower", info.userInfo.title);
        Assert.Equal(VRInfoContainer.VR_LEVEL_VARIANT.ASSASSINATE, info.vr_level_variant);
        Assert.Equal("Wall_5_1_5", vr.GetTile(5, 1, 5).gObject.name);
        Assert.Equal(EditorScene.WallId, vr.GetTile(5, 1, 5).vrItem.id);
        Assert.True(vr.playerInfo.summoned);
        Assert.Equal(new Vector3(2.5f, 1f, 3.5f), vr.playerInfo.position);
        VRAction action = Assert.Single(vr.relationsManager.actions);
        Assert.Equal(VRAction.ACTION_TYPE.END_LEVEL, action.GetActionType_Enum());
        Assert.Equal("Scroll_7_1_8", Assert.Single(action.vrTriggers).name);
    }
}

/// <summary>
/// Job 18: the rules of the editor's end trigger (VR_TriggerEndLevel), publishing, and the missions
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
        EditorScene.FreshRun(EditorScene.NewFolder("shape"));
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
        EditorScene.FreshRun(EditorScene.NewFolder("end"));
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
/// buttons and name plates, the match maker with its PhotonView, and the multiplayer text.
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
/// Job 19: co-op multiplayer from the main menu - host a room, get ready, and the master starts the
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
        EditorScene.FreshRun(EditorScene.NewFolder("coop"));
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

        menu.ButtonMultiPlay();
        Assert.True((bool)PhotonNetwork.player.customProperties["LobbyReady"]);
        Assert.False(PhotonNetwork.room.open);
        Assert.True(gm.GetIsMultiplayer());
        Assert.True(MonoSingleton<GARRINOSceneManager>.instance.loadingCalled);
    }
}

/// <summary>
/// Job 19: joining fails on the stand-in (no room list), the command-line join included, and the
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
        EditorScene.FreshRun(EditorScene.NewFolder("join"));
        UIMainMenu menu = CoopMenu.Build(2);
        PlayerLoopDriver.Frame();
        CoopMenu.Show(menu);
        UIEventPopup popup = MonoSingleton<GameManager>.instance.GetEventPopup();

        // The join that a "join room" command-line argument asks for: connect, then join the room.
        menu.StartCloseJoin("MYROOM-1");
        PlayerLoopDriver.Frame();
        Assert.True(PhotonNetwork.connected);
        Assert.False(PhotonNetwork.inRoom);
        Assert.True(popup.isActive);
        Assert.Equal("MultiplayerRoomFullOrNull", popup.message.GetComponentInChildren<Text>().text);
        Assert.True(menu.buttonJoin.GetComponent<Button>().interactable);
        popup.ActionButton();

        menu.SwitchMenu((int)menu.actualMenu, (int)UIMainMenu.MENU_TYPE.MULTIPLAYER);
        menu.ButtonJoin();
        Assert.False(PhotonNetwork.inRoom);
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
