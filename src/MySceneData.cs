/*
 * Holds one scene's editor data and builds its localization lookups from sceneName, normalized to
 * an upper-case first letter and lower-case rest.
 */
using UnityEngine;
using SimpleJSON;

[System.Serializable]
public class MySceneData {
  public int id;
  public string sceneName = "Level_X";
  public bool isGameScene = true;
  public int sceneID;
  public string name = "Awesome Chapter";
  public string title = "Chapter X: Awesomeness";
  public string description;
  public Sprite screenshot;
  public GameData.LevelStats levelStats;

  /// <summary>
  /// Ascending by id; SceneDatabase.AddNewItem sorts with it.
  /// </summary>
  public static int CompareId(MySceneData c1, MySceneData c2)
  {
    return c1.id.CompareTo(c2.id);
  }

  /// <summary>
  /// Example: sceneName "LEVEL_11" becomes "Level_11" and is looked up under
  /// SceneDatabase.LocIdName. An empty sceneName makes Substring throw.
  /// </summary>
  public string GetTranslatedName()
  {
    string firstWordUp = this.sceneName.Substring(0, 1);
    firstWordUp = firstWordUp.ToUpper();
    string restOfWord = this.sceneName.Substring(1);
    restOfWord = restOfWord.ToLower();

    return I2.Loc.LocalizationManager.GetTranslation(SceneDatabase.LocIdName, firstWordUp + restOfWord, string.Empty);
  }

  public string GetID()
  {
        string firstWordUp = this.sceneName.Substring(0, 1);
        firstWordUp = firstWordUp.ToUpper();
        string restOfWord = this.sceneName.Substring(1);
        restOfWord = restOfWord.ToLower();

        // Returns the key only, e.g. "SCENES/IngameTitle_Level_11", without translating it.
        return SceneDatabase.LocIdTitle + firstWordUp + restOfWord;
    }

  public string GetTranslatedTitle()
  {
    string firstWordUp = this.sceneName.Substring(0, 1);
    firstWordUp = firstWordUp.ToUpper();
    string restOfWord = this.sceneName.Substring(1);
    restOfWord = restOfWord.ToLower();


    return I2.Loc.LocalizationManager.GetTranslation(SceneDatabase.LocIdTitle, firstWordUp + restOfWord, string.Empty);
  }

  public string GetTranslatedDescription()
  {
    // Uses sceneName as stored, without the case normalization the other lookups apply.
    return I2.Loc.LocalizationManager.GetTranslation(SceneDatabase.LocIdDescription, this.sceneName);
  }
}
