/*
 * Reads and writes editor levels as JSON files under the project's data path, with a separate
 * folder for published levels. LoadLevel resets the VRManager scene and restores level metadata
 * and size into the VRInfoContainer singleton. It then re-summons each saved item and warrior
 * waypoint, and finally rebuilds scripted actions, their triggers and the links between actions.
 * SaveLevel2 is a coroutine that walks the same scene objects and writes the matching keys, so
 * both methods must agree on key names such as "vr_levelvariant", "items" and "relations". The
 * static isSaving flag stops a second save from starting while one is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System.IO;

public class LevelExportTools
{
    /// <summary>
    /// Shared by all callers. It is set just before the JSON is built and cleared in SaveLevel2's
    /// finally block, so it is released even when building or writing throws.
    /// </summary>
    public static bool isSaving;

    /// <summary>
    /// Appended directly to Application.dataPath, so it needs both a leading and a trailing slash
    /// for file names to be joined onto it.
    /// </summary>
    public static string VR_LEVEL_FOLDER = "/Saves/VR/";
    public static string VR_PUBLISH_FOLDER = "/Saves/VR/Publish/";

    /// <summary>
    /// JSON key for the array of actions, used by both LoadLevel and SaveLevel2 so the written and
    /// read layouts stay in step.
    /// </summary>
    static string flagRelations = "relations";

    /// <summary>
    /// Creates the folder on first use, so callers can write to the returned path without checking
    /// it. The path ends with a slash, and callers append the file name and ".json".
    /// </summary>
    public static string GetSavesDirectory()
    {
        string directory = Application.dataPath + VR_LEVEL_FOLDER;
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }
        return directory;
    }

    /// <summary>
    /// Works like GetSavesDirectory but for the publish folder, which sits inside the saves folder.
    /// </summary>
    public static string GetPublishesDirectory()
    {
        string directory = Application.dataPath + VR_PUBLISH_FOLDER;
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }
        return directory;
    }

    /// <summary>
    /// Loads a level specified by the name
    /// </summary>
    public static void LoadLevel(string fileName = "test_level", bool published = false)
    {
        // Strips the extension so that both "level" and "level.json" resolve to level.json below.
        if (fileName.EndsWith(".json"))
        {
            fileName = fileName.Replace(".json", string.Empty);
        }
        VRManager vr = MonoSingleton<VRManager>.instance;

        // The scene is reset before the file is looked up, so a missing file returns with the
        // editor already reset.
        vr.Reset(true, false);

        string filepath = string.Empty;

        if (!published)
        {
            filepath = GetSavesDirectory() + fileName + ".json";
        }
        else
        {
            filepath = GetPublishesDirectory() + fileName + ".json";
        }
        Debug.Log("Loading from " + filepath);
        bool exists = File.Exists(filepath);
        if (!exists)
        {
            Debug.LogError("File doesn't exist");
            return;
        }

        string jsonText = File.ReadAllText(filepath);
        JSONNode jsonNode = JSON.Parse(jsonText);
        // Metadata keys are optional; when one is absent, the current value in userInfo is kept.
        if(jsonNode["name"] != null)
        {
            MonoSingleton<VRInfoContainer>.instance.userInfo.title = jsonNode["name"].Value;
        }
        if (jsonNode["description"] != null)
        {
            MonoSingleton<VRInfoContainer>.instance.userInfo.description = jsonNode["description"].Value;
        }
        if (jsonNode["author"] != null)
        {
            MonoSingleton<VRInfoContainer>.instance.userInfo.author = jsonNode["author"].Value;
        }

        // Enum values are stored as ints. A missing key reads as 0 through AsInt, giving the enum
        // value 0.
        MonoSingleton<VRInfoContainer>.instance.vr_size = (VRInfoContainer.VR_SIZE)jsonNode["vr_size"].AsInt;
        MonoSingleton<VRInfoContainer>.instance.vr_shape = (VRInfoContainer.VR_SHAPE)jsonNode["vr_shape"].AsInt;

        MonoSingleton<VRInfoContainer>.instance.isCustomSize = false;
        // A custom size applies when either the size or the shape is CUSTOM. It is read from the
        // same "size" object that ResizeLevel uses below, as floats here and as ints there.
        if (MonoSingleton<VRInfoContainer>.instance.vr_size == VRInfoContainer.VR_SIZE.CUSTOM || MonoSingleton<VRInfoContainer>.instance.vr_shape == VRInfoContainer.VR_SHAPE.CUSTOM)
        {
            MonoSingleton<VRInfoContainer>.instance.isCustomSize = true;
            MonoSingleton<VRInfoContainer>.instance.customSize = new Vector3(jsonNode["size"]["x"].AsFloat, jsonNode["size"]["y"].AsFloat, jsonNode["size"]["z"].AsFloat);
        }
        // setGround runs after vr_size, vr_shape and the custom size are set, and before the
        // environment and variant are read.
        vr.setGround();

        MonoSingleton<VRInfoContainer>.instance.vr_enviroment = (VRInfoContainer.VR_ENVIROMENT)jsonNode["vr_enviroment"].AsInt;
        MonoSingleton<VRInfoContainer>.instance.vr_level_variant = (VRInfoContainer.VR_LEVEL_VARIANT)jsonNode["vr_levelvariant"].AsInt;

        // Runs before any item is summoned, so the GetTile lookups below are made on the resized
        // level.
        if (jsonNode["size"] != null)
        {
            vr.ResizeLevel(jsonNode["size"]["x"].AsInt, jsonNode["size"]["y"].AsInt, jsonNode["size"]["z"].AsInt, true);
        }
        if (jsonNode["moon"] != null)
        {
            JSONNode moon = jsonNode["moon"];
            vr.moon.transform.eulerAngles = new Vector3(moon["rotX"].AsFloat, moon["rotY"].AsFloat, 0);
        }

        // Items are grouped per category. SaveLevel2 writes the groups keyed by category name;
        // here they are read by position, and each group's name comes from its "categoryname"
        // field.
        JSONNode jsonItems = jsonNode["items"];
        for (int i = 0; i < jsonItems.Count; i++)
        {
            JSONArray jsonArray = jsonItems[i]["item"].AsArray;
            string categoryName = (string)jsonNode["items"][i]["categoryname"];
            // This also sets the manager's selected category, which stays on the last loaded
            // category after the loop.
            VRItemCategory category = vr.itemCategorySelected = vr.database.GetCategory(categoryName);
            for (int j = 0; j < jsonArray.Count; j++)
            {
                JSONNode node = jsonArray[j];
                string subCategoryName = (string)node["subcategory"];

                VRSubCategory subCategory = category.GetSubCategory(subCategoryName);
                // The item is resolved by subcategory name plus numeric id, both of which
                // SaveLevel2 writes from the object's VRPropInfoContainer.
                VRItem item = subCategory.GetItem(node["id"].AsInt);

                Vector3 pos = new Vector3(node["posX"].AsFloat, node["posY"].AsFloat, node["posZ"].AsFloat);
                VRManager.TILE_INFO tile = vr.GetTile(node["tileX"].AsInt, node["tileY"].AsInt, node["tileZ"].AsInt);
                Quaternion rot = Quaternion.Euler(new Vector3(node["rotX"].AsFloat, node["rotY"].AsFloat, node["rotZ"].AsFloat));

                GameObject gameObject = vr.SummonItem(item, tile, pos, rot, false, category, subCategory);
                // CheckModularNeighbour is called while vr.itemSelected holds this item, and the
                // selection is cleared right after the call.
                if (item.modular)
                {
                    vr.itemSelected = item;
                    vr.CheckModularNeighbour(tile, 0);
                    vr.itemSelected = null;

                }

                subCategory = null;

                JSONArray waypointsArray = node["waypoints"].AsArray;


                // Waypoints are rebuilt only for warriors; other items ignore any "waypoints"
                // array.
                if (item.characterType == VRItem.CHARACTER_TYPE.WARRIOR)
                {
                    // Summoned waypoint markers attach themselves to enemiesManager.selectedEnemy
                    // in VRAutoWP.Awake. This must therefore be set before the loop and cleared
                    // after it.
                    vr.enemiesManager.selectedEnemy = gameObject;
                    for (int k = 0; k < waypointsArray.Count; k++)
                    {
                        JSONNode waypointNode = waypointsArray[k];

                        pos = new Vector3(waypointNode["x"].AsFloat, waypointNode["y"].AsFloat, waypointNode["z"].AsFloat);
                        // Only the yaw is stored, so the rotation is rebuilt around the up axis.
                        rot = Quaternion.AngleAxis(waypointNode["rotation"].AsFloat, Vector3.up);
                        float waitTime = waypointNode["waitTime"].AsFloat;

                        if (k != 0)
                        {
                            // dont summon the first one, as its created by a warrior
                            item = vr.enemiesManager.WarriorWaypoint;
                            tile = vr.GetTile(pos.x, pos.y, pos.z);
                            vr.SummonItem(item, tile, pos + item.offset + new Vector3(0.5f, 0, 0.5f), rot, false, category, subCategory);
                        }
                        // Saved waypoint coordinates are tile indices, and the half-tile offset
                        // plus the item offset moves the point into the tile. For k == 0, item is
                        // still the warrior, so the warrior's offset is used; from k == 1 on, item
                        // stays WarriorWaypoint. Example: tile (3,0,5) with a zero offset gives
                        // (3.5,0,5.5).
                        vr.enemiesManager.EditWaypoint(gameObject, pos + item.offset + new Vector3(0.5f, 0, 0.5f), rot, -1,waitTime,true);
                    }
                    vr.enemiesManager.selectedEnemy = null;
                    vr.enemiesManager.Reset();
                }
            }
        }

        // relationsManager
        List<KeyValuePair<int, int>> relations_relations = new List<KeyValuePair<int, int>>();
        // Actions are optional; a level without a "relations" key loads only its items.
        if (jsonNode[flagRelations] != null)
        {
            JSONArray relationsJson = jsonNode[flagRelations].AsArray;
            for (int relation = 0, idCount = relationsJson.Count; relation < idCount; relation++)
            {
                JSONNode json = relationsJson[relation];
                Vector3 position = Vector3.zero;
                position.x = json["position"]["x"].AsFloat;
                position.y = json["position"]["y"].AsFloat;
                position.z = json["position"]["z"].AsFloat;
                int actionType = json["type"].AsInt;
                int id = json["id"].AsInt;
                bool locked = json["locked"].AsBool;

                VRAction action = null;
                // Set before the switch, so every Add...Action call below runs with the saved
                // position already in place.
                vr.relationsManager.newActionPosition = position;
                switch (actionType)
                {
                    // NONE and any unrecognised type create no action. Such entries are skipped by
                    // the continue below, together with their triggers and links.
                    case (int)VRAction.ACTION_TYPE.NONE:
                        break;
                    case (int)VRAction.ACTION_TYPE.GIVE_POWER:
                        action = vr.relationsManager.AddGivePowerAction((SkillData.SkillID)json["powerid"].AsInt);
                        break;
                    case (int)VRAction.ACTION_TYPE.KILL_PLAYER:
                        action = vr.relationsManager.AddKillPlayerAction();
                        break;
                    case (int)VRAction.ACTION_TYPE.SPAWN_OBJECT:
                        action = vr.relationsManager.AddSpawnObjectAction(null);
                        // Spawned objects are saved by GameObject name and found again with
                        // GameObject.Find. This relies on items having been summoned earlier in
                        // this method, and names that match nothing are dropped.
                        JSONNode gameObjects = json["spawneds"].AsArray;
                        if (gameObjects != null)
                        {
                            for (int j = 0; j < gameObjects.Count; j++)
                            {
                                GameObject g = GameObject.Find((string)gameObjects[j]);

                                if (g != null)
                                {
                                    action.AddSpawnObject(g);
                                }
                            }
                        }
                        break;
                    case (int)VRAction.ACTION_TYPE.SUBTITLE:
                        action = vr.relationsManager.AddSubtitleAction((string)json["subtitle"]);
                        break;
                    case (int)VRAction.ACTION_TYPE.END_LEVEL:
                        action = vr.relationsManager.AddEndLevelAction();
                        break;
                    case (int)VRAction.ACTION_TYPE.TIMER:
                        action = vr.relationsManager.AddTimerAction(json["time"].AsFloat);
                        // SaveLevel2 writes GetTimerType(). A stored 1 inverts the new timer once,
                        // and any other value keeps its initial type.
                        if (json["timertype"].AsInt == 1)
                        {
                            action.InvertTimerType();
                        }
                        break;
                }

                if (action == null)
                {
                    continue;
                }
                // The position stays locked while triggers are attached, then is set to the saved
                // locked flag further down.
                action.relationManager.LockPosition(true);
                // The id from the file replaces the new action's id, so the related-action pairs
                // collected below resolve against the saved ids.
                action.id = id;
                JSONArray jsonTriggers = json["triggers"].AsArray;
                for (int trigger = 0; trigger < jsonTriggers.Count; trigger++)
                {
                    bool isArea = jsonTriggers[trigger]["isarea"].AsBool;
                    string trigger_name = (string)jsonTriggers[trigger]["propname"];

                    // Area triggers are created here under the saved name before the name lookup
                    // below runs.
                    if (isArea)
                    {
                        Vector3 areaPosition = Vector3.zero;
                        Vector3 areaScale = Vector3.zero;
                        int areaid = jsonTriggers[trigger]["areaId"].AsInt;

                        areaPosition.x = jsonTriggers[trigger]["areaposition"]["x"].AsFloat;
                        areaPosition.y = jsonTriggers[trigger]["areaposition"]["y"].AsFloat;
                        areaPosition.z = jsonTriggers[trigger]["areaposition"]["z"].AsFloat;

                        areaScale.x = jsonTriggers[trigger]["areascale"]["x"].AsFloat;
                        areaScale.y = jsonTriggers[trigger]["areascale"]["y"].AsFloat;
                        areaScale.z = jsonTriggers[trigger]["areascale"]["z"].AsFloat;

                        vr.relationsManager.GetAreaManager().CreateTriggerArea(areaPosition, areaScale, trigger_name, areaid);
                    }

                    VRTrigger vrTrigger = vr.relationsManager.GetTriggerByName((string)trigger_name);

                    // The link is recorded on both sides: the trigger lists the action and the
                    // action lists the trigger.
                    vrTrigger.AddAction(action);
                    action.AddTrigger(vrTrigger, true);
                }

                action.relationManager.LockPosition(locked);
                JSONArray relateds = json["relateds"].AsArray;
                for (int i = 0; i < relateds.Count; i++)
                {
                    // Links are only collected here, because a related action may come later in
                    // the array and would not exist yet.
                    relations_relations.Add(new KeyValuePair<int, int>(id, relateds[i]["id"].AsInt));
                }
            }

            // Second pass, after every action exists: each saved (parent id, child id) pair is
            // connected, and pairs where either id matches no action are skipped.
            for (int i = 0; i < relations_relations.Count; i++)
            {
                VRAction parentAction = vr.relationsManager.GetActionByID(relations_relations[i].Key);
                VRAction childAction = vr.relationsManager.GetActionByID(relations_relations[i].Value);
                if (parentAction == null || childAction == null)
                {
                    continue;
                }
                vr.relationsManager.ConcatenateAction(parentAction.relationManager, childAction.relationManager, false, true);
            }
        }
        // For a published level, the manager's cube_matrix is cleared after everything has been
        // placed.
        if (published)
        {
            vr.cube_matrix = null;
        }
    }

    /// <summary>
    /// Saves the level specified on the input
    /// </summary>
    /// <param name="saveFileName"> The name(no extension) of the file you want to save </param>
    /// <param name="lastFilename"> The name(no extension) of the previously file name(if exists). It is to delete its instance. </param>
    public static IEnumerator SaveLevel2(string saveFileName, string lastFilename = "", bool isPublish = false)
    {
        // This coroutine shows the loading image and yields a frame so the image draws before the
        // save work starts. Camera panning is stopped until the finally block restores a speed of
        // 0.015.
        MonoSingleton<VRManager>.instance.LoadingImage.SetActive(true);
        yield return null;
        MonoSingleton<VRManager>.instance.LoadingImage.GetComponent<VRLoadingImage>().Restart();
        MonoSingleton<VRManager>.instance.vrCamera.GetComponent<TouchCamera>().spanSpeed = 0;
        if (isSaving)
        {
            Debug.Log("Already saving a level. Please wait for it to finish.");
            yield break;
        }

        string folder = string.Empty;
        if (!isPublish)
        {
            folder = GetSavesDirectory();
        }
        else
        {
            folder = GetPublishesDirectory();
        }
        // Both the new and the previous path use the chosen folder, so a previous file in the
        // other folder is not touched.
        string filepath = folder + saveFileName + ".json";

        string lastFilepath = folder + lastFilename + ".json";
        // If last filepath is different than the savefilename, delete the past one
        if (string.Compare(lastFilename, string.Empty) != 0 && string.Compare(lastFilename, saveFileName) != 0)
        {
            // Deletion happens only when lastFilename is non-empty and differs from saveFileName;
            // saving under the same name overwrites the file instead. The deletion runs before the
            // new file is written.
            bool exists = File.Exists(lastFilepath);
            if (exists)
            {
                File.Delete(lastFilepath);
                Debug.Log("removing last path " + lastFilepath);
            }
        }

        Debug.Log("Saving level to " + filepath);
        isSaving = true;

        yield return null; // wait to make the Spinny Controller appear

        VRManager vr = MonoSingleton<VRManager>.instance;

        // Everything from building the JSON to writing it sits inside try, so the finally block
        // always clears isSaving and restores the loading image and camera.
        try
        {
        // Save all the elements to JSON
        JSONClass json = new JSONClass();
        json["name"] = MonoSingleton<VRInfoContainer>.instance.userInfo.title;
        json["description"] = MonoSingleton<VRInfoContainer>.instance.userInfo.description;
        json["author"] = MonoSingleton<VRInfoContainer>.instance.userInfo.author;

        json["vr_enviroment"].AsInt = (int)MonoSingleton<VRInfoContainer>.instance.vr_enviroment;
        json["vr_size"].AsInt = (int)MonoSingleton<VRInfoContainer>.instance.vr_size;
        json["vr_shape"].AsInt = (int)MonoSingleton<VRInfoContainer>.instance.vr_shape;
        json["vr_levelvariant"].AsInt = (int)MonoSingleton<VRInfoContainer>.instance.vr_level_variant;

        // The size is written as ints. LoadLevel reads the same keys as floats for a custom size
        // and as ints for ResizeLevel.
        json["size"]["x"].AsInt = vr.SIZE_X;
        json["size"]["y"].AsInt = vr.SIZE_Y;
        json["size"]["z"].AsInt = vr.SIZE_Z;

        json["moon"]["rotX"].AsFloat = vr.moon.transform.eulerAngles.x;
        json["moon"]["rotY"].AsFloat = vr.moon.transform.eulerAngles.y;


        // Each child of vr.containers is a category, and each of its children is a placed item.
        // Groups are keyed by the category name, which is also stored in "categoryname" because
        // LoadLevel reads the groups by position.
        for (int category = 0; category < vr.containers.childCount; category++)
        {
            Transform currentCategory = vr.containers.GetChild(category);
            string categoryName = currentCategory.name;
            json["items"][categoryName]["categoryname"] = categoryName;
            for (int itemindex = 0; itemindex < currentCategory.childCount; itemindex++)
            {
                GameObject g = currentCategory.GetChild(itemindex).gameObject;
                json["items"][categoryName]["item"][itemindex]["gameObject"] = g.name;
                json["items"][categoryName]["item"][itemindex]["posX"].AsFloat = g.transform.position.x;
                json["items"][categoryName]["item"][itemindex]["posY"].AsFloat = g.transform.position.y;
                json["items"][categoryName]["item"][itemindex]["posZ"].AsFloat = g.transform.position.z;
                json["items"][categoryName]["item"][itemindex]["rotX"].AsFloat = g.transform.eulerAngles.x;
                json["items"][categoryName]["item"][itemindex]["rotY"].AsFloat = g.transform.eulerAngles.y;
                json["items"][categoryName]["item"][itemindex]["rotZ"].AsFloat = g.transform.eulerAngles.z;
                // VRPropInfoContainer holds the tile indices, subcategory and item that LoadLevel
                // needs to re-summon the object.
                VRPropInfoContainer prc = g.GetComponent<VRPropInfoContainer>();
                if (prc != null)
                {
                    json["items"][categoryName]["item"][itemindex]["tileX"].AsInt = prc.tileX;
                    json["items"][categoryName]["item"][itemindex]["tileY"].AsInt = prc.tileY;
                    json["items"][categoryName]["item"][itemindex]["tileZ"].AsInt = prc.tileZ;
                    json["items"][categoryName]["item"][itemindex]["subcategory"] = prc.subCategory.name;
                }

                json["items"][categoryName]["item"][itemindex]["id"].AsInt = g.GetComponent<VRPropInfoContainer>().item.id;

                // Items whose characterType is 0 skip the enemy and waypoint data.
                if (prc.item.characterType == 0)
                    continue;
                EnemyInstantiator ei = g.GetComponent<EnemyInstantiator>();
                if (ei != null)
                {
                    EnemyDataScript eds = ei.AssignedEnemy.GetComponent<EnemyDataScript>();
                    json["items"][categoryName]["item"][itemindex]["objective"].AsBool = eds.isObjective;
                    List<WaypointExtension.Waypoint_Extras> extras = g.GetComponent<WaypointExtension>().extras;
                    // Waypoints are saved only when the warrior has extras entries. Index 0 is the
                    // warrior's own tile paired with extras[0], which matches LoadLevel not
                    // summoning a marker for the first waypoint.
                    if (extras.Count > 0)
                    {
                        // Save first waypoint
                        json["items"][categoryName]["item"][itemindex]["waypoints"][0]["x"].AsFloat = prc.tileX;
                        json["items"][categoryName]["item"][itemindex]["waypoints"][0]["y"].AsFloat = prc.tileY;
                        json["items"][categoryName]["item"][itemindex]["waypoints"][0]["z"].AsFloat = prc.tileZ;
                        json["items"][categoryName]["item"][itemindex]["waypoints"][0]["rotation"].AsFloat = extras[0].lookAtRotation.eulerAngles.y;
                        json["items"][categoryName]["item"][itemindex]["waypoints"][0]["waitTime"].AsFloat = extras[0].waitTime;

                        // For each slot i, every child marker is scanned for the one whose
                        // VRAutoWP.currentWPIndex equals i + 1, so markers are written in patrol
                        // order whatever their child order. Example: children ordered [index 2,
                        // index 1] write the index-1 marker to waypoints[1] on the i = 0 pass, and
                        // the index-2 marker to waypoints[2] on the i = 1 pass.
                        for (int i = 0; i < ei.transform.childCount; i++)
                        {
                            for (int j = 0; j < ei.transform.childCount; j++)
                            {
                                prc = ei.transform.GetChild(j).GetComponent<VRPropInfoContainer>();
                                int idx = prc.GetComponent<VRAutoWP>().currentWPIndex;
                                if (idx == i + 1)
                                {
                                    json["items"][categoryName]["item"][itemindex]["waypoints"][i + 1]["x"].AsFloat = prc.tileX;
                                    json["items"][categoryName]["item"][itemindex]["waypoints"][i + 1]["y"].AsFloat = prc.tileY;
                                    json["items"][categoryName]["item"][itemindex]["waypoints"][i + 1]["z"].AsFloat = prc.tileZ;
                                    // Coordinates are the marker's tile indices, the form
                                    // LoadLevel expects before it adds the half-tile offset.
                                    json["items"][categoryName]["item"][itemindex]["waypoints"][i + 1]["rotation"].AsFloat = extras[i + 1].lookAtRotation.eulerAngles.y;
                                    json["items"][categoryName]["item"][itemindex]["waypoints"][i + 1]["waitTime"].AsFloat = extras[i + 1].waitTime;
                                }
                            }
                        }
                    }
                }

            }
        }
        // relations
        List<VRAction> allActions = vr.relationsManager.actions;
        // Actions are written in list order. LoadLevel restores ids from "id", so a position in
        // the array need not match its id.
        for (int action = 0; action < allActions.Count; action++)
        {
            VRAction currentAction = allActions[action];
            json[flagRelations][action]["id"].AsInt = currentAction.id;
            json[flagRelations][action]["position"]["x"].AsFloat = currentAction.transform.position.x;
            json[flagRelations][action]["position"]["y"].AsFloat = currentAction.transform.position.y;
            json[flagRelations][action]["position"]["z"].AsFloat = currentAction.transform.position.z;
            // "type" is the int form that LoadLevel switches on; the enum form below decides which
            // extra fields are added.
            int actionType = currentAction.GetActionType();
            json[flagRelations][action]["type"].AsInt = actionType;

            json[flagRelations][action]["locked"].AsBool = currentAction.relationManager.locked;

            switch (currentAction.GetActionType_Enum())
            {
                case (VRAction.ACTION_TYPE.NONE):
                    break;
                case (VRAction.ACTION_TYPE.GIVE_POWER):
                    json[flagRelations][action]["powerid"].AsInt = currentAction.GetSkillId();
                    break;
                case (VRAction.ACTION_TYPE.KILL_PLAYER):
                    break;
                case (VRAction.ACTION_TYPE.SPAWN_OBJECT):
                    List<GameObject> spawnObjects = currentAction.GetSpawnObjects();
                    for (int i = 0; i < spawnObjects.Count; i++)
                    {
                        // Only the names are saved, and LoadLevel finds the objects again by name.
                        json[flagRelations][action]["spawneds"][i] = (spawnObjects[i].name);
                    }
                    break;
                case (VRAction.ACTION_TYPE.SUBTITLE):
                    json[flagRelations][action]["subtitle"] = currentAction.GetTextString();
                    break;
                case (VRAction.ACTION_TYPE.END_LEVEL):
                    break;
                case (VRAction.ACTION_TYPE.TIMER):
                    json[flagRelations][action]["time"].AsFloat = currentAction.GetTime();
                    json[flagRelations][action]["timertype"].AsInt = currentAction.GetTimerType();
                    break;
            }

            List<VRTrigger> actionTriggers = currentAction.vrTriggers;
            for (int trigger = 0; trigger < actionTriggers.Count; trigger++)
            {
                json[flagRelations][action]["triggers"][trigger]["propname"] = actionTriggers[trigger].name;
                int areaId = 0;
                // IsArea reports whether this trigger is an area and returns its id through the
                // out parameter. Position and local scale are saved only for areas so that
                // LoadLevel can recreate them.
                bool isArea = actionTriggers[trigger].IsArea(out areaId);
                json[flagRelations][action]["triggers"][trigger]["isarea"].AsBool = isArea;
                if (isArea)
                {
                    json[flagRelations][action]["triggers"][trigger]["areaId"].AsInt = areaId;

                    json[flagRelations][action]["triggers"][trigger]["areaposition"]["x"].AsFloat = actionTriggers[trigger].transform.position.x;
                    json[flagRelations][action]["triggers"][trigger]["areaposition"]["y"].AsFloat = actionTriggers[trigger].transform.position.y;
                    json[flagRelations][action]["triggers"][trigger]["areaposition"]["z"].AsFloat = actionTriggers[trigger].transform.position.z;
                    json[flagRelations][action]["triggers"][trigger]["areascale"]["x"].AsFloat = actionTriggers[trigger].transform.localScale.x;
                    json[flagRelations][action]["triggers"][trigger]["areascale"]["y"].AsFloat = actionTriggers[trigger].transform.localScale.y;
                    json[flagRelations][action]["triggers"][trigger]["areascale"]["z"].AsFloat = actionTriggers[trigger].transform.localScale.z;
                }
            }

            List<VRAction> relatedActions = currentAction.relatedActions;
            for (int related = 0; related < relatedActions.Count; related++)
            {
                // Related actions are saved by id only, and LoadLevel links them after all actions
                // exist.
                json[flagRelations][action]["relateds"][related]["id"].AsInt = relatedActions[related].id;
            }
        }
        // Any existing file at this path is overwritten.
        File.WriteAllText(filepath, json.ToString(""));
        }
        finally
        {
        isSaving = false;
        MonoSingleton<VRManager>.instance.LoadingImage.SetActive(false);
        MonoSingleton<VRManager>.instance.vrCamera.GetComponent<TouchCamera>().spanSpeed = 0.015f;
        }
        Debug.Log("Finished Saving Level.");

        yield return null; // wait to make the Spinny Controller disappear
    }
}
