/*
 * Keeps the list of scenes as a ScriptableObject, with helpers to assign free ids, reorder entries
 * and find or create scenes. Unlike ConversationSet, Swap moves ids with their objects, so after
 * reordering ids need not follow positions; GetFreeId therefore checks each candidate id with
 * Exists rather than by position. gameScenes is a separate ordering of scene ids, queried by the
 * GamePosition methods but not changed here. The static prefixes are shared with MySceneData to
 * form localization terms.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using I2.Loc;


[Serializable]
public class SceneDatabase : ScriptableObject
{
    public List<MySceneData> scenes = new List<MySceneData>();

    /// <summary>
    /// Holds scene ids, not list indices; GetGameScenePosition finds a scene by its id here.
    /// </summary>
    public List<int> gameScenes = new List<int>();

    public static string LocIdName = "SCENES/Name_";
    public static string LocIdTitle = "SCENES/IngameTitle_";
    public static string LocIdDescription = "SCENES/Description_";

    public void OnEnable() {
    }

    /// <summary>
    /// Ids 0,1,3 give 2, and an empty list gives 0. It does not need scenes to be sorted by id.
    /// </summary>
    public int GetFreeId() {
        int id = 0;
        for (int i=0;i<scenes.Count; i++) {
            if (!scenes.Exists(x => x.id == i)) {
                id = i;
                break;
            }
            else {
                id = i+1;
            }
        }
        return id;
    }
  
    /// <summary>
    /// Walks scenes in list order, so the result is the id of the preceding entry, not id - 1; id
    /// 0, the first entry and an unknown id give -1.
    /// </summary>
    public int GetPreviousId(int id) {
        if (id == 0) {
            return -1;
        }
        else {
            for (int i=0; i<scenes.Count; i++) {
                if (scenes[i].id == id) {
                    if (i > 0) {
                        return scenes[i-1].id;
                    }
                    else {
                        return -1;
                    }
                }
            }
        }
        return -1;
    }

    public int GetItemPosition(MySceneData item) {
        return scenes.IndexOf(item);
    }
    public int GetGameScenePosition(MySceneData scene)
    {
        return gameScenes.IndexOf(scene.id);
    }

    public int GetPreviousPosition(MySceneData item) {
        int a = GetItemPosition(item);
        if (a > 0) {
            return a-1;
        }
        return -1;
    }

    /// <summary>
    /// Positions here index gameScenes; -1 when the scene's id is first or absent.
    /// </summary>
    public int GetPreviousGamePosition(MySceneData item)
    {
        int a = GetGameScenePosition(item);
        if (a > 0) {
            return a-1;
        }
        return -1;
    }

    public int GetNextPosition(MySceneData item) {
        int a = GetItemPosition(item);
        if (a < scenes.Count-1) {
            return a+1;
        }
        return -1;
    }

    public int GetNextGamePosition(MySceneData item)
    {
        int a = GetGameScenePosition(item);
        if (a < gameScenes.Count-1) {
            return a+1;
        }
        return -1;
    }

    /// <summary>
    /// Reorders scenes only; gameScenes keeps its own order.
    /// </summary>
    public void SwapLeft(MySceneData item)
    {
        if (scenes.Count == 0)
            return;

		if (scenes.Count == 1)
			return;
        int a = GetItemPosition(item);
        int b = GetPreviousPosition(item);
        if (b == -1)
        {
            return;
        }
        Swap(a, b);
    }

    public void SwapRight(MySceneData item)
    {
        if (scenes.Count == 0)
            return;

		if (scenes.Count == 1)
			return;
        int a = GetItemPosition(item);
        int b = GetNextPosition(item);
        if (b == -1)
        {
            return;
        }
        Swap(a, b);
    }

    public void Swap(int indexA, int indexB)
    {
        MySceneData tmp = scenes[indexA];
        scenes[indexA] = scenes[indexB];
        scenes[indexB] = tmp;
    }

    /// <summary>
    /// New scenes get the next free id and the list is re-sorted by id, so the returned scene need
    /// not be last.
    /// </summary>
    public MySceneData AddNewItem(string sceneName = "Scene Filename", string name = "Scene Name") {
        MySceneData scene = new MySceneData();
        scene.sceneName = sceneName;
        scene.id = GetFreeId();
        scenes.Add(scene);
        scenes.Sort(MySceneData.CompareId);
        return scene;
    }

    /// <summary>
    /// On a miss this creates and adds a scene named "New Scene" with a fresh id from GetFreeId,
    /// which can differ from the id requested, so a lookup can grow the list.
    /// </summary>
    public MySceneData FindItem(int id)
    {
        MySceneData _result = scenes.Find(x => x.id == id);
        if (_result != null)
        {
            return _result;
        }
        return AddNewItem("New Scene");
    }
    /// <summary>
    /// Same find-or-create pattern, with the missing sceneName given to the new scene.
    /// </summary>
    public MySceneData FindItem(string sceneName) 
    {

        MySceneData _result = scenes.Find(x => x.sceneName == sceneName);
        if(_result != null)
        {
            return _result;
        }
        return AddNewItem(sceneName);
    }

    /// <summary>
    /// Matches sceneName, not name, and returns null on a miss without adding anything, unlike
    /// FindItem.
    /// </summary>
    public MySceneData GetItemByName(string name)
    {
        if (name == null)
        {
            return null;
        }
        for (int i = 0; i < scenes.Count; i++)
        {
            if (scenes[i].sceneName == name)
            {
                return scenes[i];
            }
        }
        return null;
    }
}
