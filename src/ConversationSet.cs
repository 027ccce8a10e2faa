/*
 * Groups the conversations for one level or the enemy pool, keeps their ids matching list
 * positions, and saves or loads them as JSON through SimpleJSON. AddNewItem, GetFreeId and Swap
 * together keep ids in ascending positional order, which GetFreeId relies on. Export and Import
 * share one path under Application.dataPath/Saves chosen by the level category, so two sets with
 * the same category read and write the same file.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System.IO;

[System.Serializable]
public class ConversationSet {
  public static int CompareId(ConversationSet c1, ConversationSet c2)
  {
    return c1.id.CompareTo(c2.id);
  }
  public enum Conversation_Category
  {
    Level11,
    Level12,
    Level13,
    Level21,
    Level22,
    Level23,
    Level31,
    Level32,
    Level33,
    Level41,
    Level42,
    Level43,
    Level44,
    Enemies,
    NONE
  }

  public int id;
  public string name;
  /// <summary>
  /// Not exposed for editing; Export writes it as "lang" and Import replaces it.
  /// </summary>
  string language = "en-US";
  /// <summary>
  /// Its member name becomes part of the save file name, e.g. Level11 gives
  /// Conversations_Level11.json.
  /// </summary>
  public Conversation_Category level = Conversation_Category.NONE;
  public List<ConversationData> conversations = new List<ConversationData>();
  
  public void OnEnable() {
  }

  /// <summary>
  /// Assumes conversations are sorted and each id equals its position. It returns the first
  /// position whose id differs, otherwise one past the last id. Examples: ids 0,1,3 give 2; ids
  /// 0,1,2 give 3; ids 1,2 give 0; an empty list gives 0.
  /// </summary>
  public int GetFreeId() {
    int id = 0;
    for (int i=0;i<conversations.Count; i++) {
      if (conversations[i].id != i) {
        id = i;
        break;
      }
      else {
        id = conversations[i].id + 1;
      }
    }
    return id;
  }
  
  /// <summary>
  /// Returns the id of the entry just before the one holding id, in list order; id 0, the first
  /// entry and an unknown id all give -1.
  /// </summary>
  public int GetPreviousId(int id) {
    if (id == 0) {
      return -1;
    }
    else {
      for (int i=0; i<conversations.Count; i++) {
        if (conversations[i].id == id) {
          if (i > 0) {
            return conversations[i-1].id;
          }
          else {
            return -1;
          }
        }
      }
    }
    return -1;
  }

  public int GetItemPosition(ConversationData item) {
    return conversations.IndexOf(item);
  }

  public int GetPreviousPosition(ConversationData item) {
    int a = GetItemPosition(item);
    if (a > 0) {
      return a-1;
    }
    return -1;
  }
  
  public int GetNextPosition(ConversationData item) {
    int a = GetItemPosition(item);
    if (a < conversations.Count-1) {
      return a+1;
    }
    return -1;
  }

  /// <summary>
  /// Moves a conversation one slot toward the front; fewer than two entries or the first entry
  /// leave the list unchanged.
  /// </summary>
  public void SwapLeft(ConversationData item)
  {
    if (conversations.Count == 0)
      return;

    if (conversations.Count == 1)
      return;
    int a = GetItemPosition(item);
    int b = GetPreviousPosition(item);
    if (b == -1)
    {
      return;
    }
    Swap(a, b);
  }
  
  public void SwapRight(ConversationData item)
  {
    if (conversations.Count == 0)
      return;

    if (conversations.Count == 1)
      return;
    int a = GetItemPosition(item);
    int b = GetNextPosition(item);
    if (b == -1)
    {
      return;
    }
    Swap(a, b);
  }

  /// <summary>
  /// Exchanges the objects but writes the original ids back onto the two positions, so ids stay
  /// bound to positions and the moved conversations trade ids. Example: [A id 0, B id 1] becomes [B
  /// id 0, A id 1], which keeps the order GetFreeId assumes.
  /// </summary>
  public void Swap(int indexA, int indexB)
  {
    int id1 = conversations[indexA].id;
    int id2 = conversations[indexB].id;

    ConversationData tmp = conversations[indexA];
    conversations[indexA] = conversations[indexB];
    conversations[indexA].id = id1;
    conversations[indexB] = tmp;
    conversations[indexB].id = id2;
  }

  /// <summary>
  /// Sorting after the add puts a gap-filling id into its slot, e.g. with ids 0,1,3 the new entry
  /// gets 2 and lands third.
  /// </summary>
  public ConversationData AddNewItem() {
    ConversationData conv = new ConversationData();
    conv.id = GetFreeId();
    conversations.Add(conv);
    conversations.Sort(ConversationData.CompareId);
    return conv;
  }

  public ConversationData FindItem(string name)  {
    return conversations.Find(x => x.name == name);
  }

  /// <summary>
  /// Unlike FindItem, a null name returns null without scanning; both return the first match or
  /// null.
  /// </summary>
  public ConversationData GetItemByName(string name) {
    if (name == null) {
      return null;
    }
    for (int i=0; i<conversations.Count; i++) {
      if (conversations[i].name == name) {
        return conversations[i];
      }
    }
    return null;
  }

  /// <summary>
  /// Bounds-checked by position, not by id; out-of-range indices give null instead of throwing.
  /// </summary>
  public ConversationData GetConversation(int index) {
    if (index < 0 || index >= conversations.Count) {
      return null;
    }
    return conversations[index];
  }
  
  /// <summary>
  /// Enums are stored as their integer values, so reordering an enum's members changes what saved
  /// files mean. lineId, the durations and the subtitle string are not written. Each set writes
  /// its own file, named after its category.
  /// </summary>
  public void Export() {
    JSONClass j = new JSONClass();
    j["lang"] = language;
    for (int i=0; i<conversations.Count; i++) {
      ConversationData conv = conversations[i];
      
      JSONClass j2 = new JSONClass();
      j2["id"].AsInt = conv.id;
      j2["name"] = conv.name;
      j2["speakers"].AsInt = conv.speakers;

      // Each line object is created when its first field is assigned through jArray[l], so lines
      // are written in list order.
      JSONArray jArray = new JSONArray();
      for (int l=0; l<conv.lines.Count; l++) {
        ConversationData.D_Line line = conv.lines[l];
        jArray[l]["speaker"].AsInt = line.speaker;
        jArray[l]["emotion"].AsInt = (int)line.emotion;
        jArray[l]["audioReaction"].AsInt = (int)line.audioReaction;
        jArray[l]["audioWord"].AsInt = (int)line.audioWord;
        jArray[l]["audioName"].AsInt = (int)line.audioName;
        jArray[l]["audioAuthor"].AsInt = (int)line.audioAuthor;
        jArray[l]["audioLength"].AsInt = (int)line.audioLength;
        jArray[l]["audioSpecific"] = line.audioSpecific;
        jArray[l]["yamikoPose"].AsInt = (int)line.yamikoPose;
      }
      j2["lines"] = jArray;
      j["data"][i] = j2;
    }
        
    File.WriteAllText(Application.dataPath+"/Saves/Conversations_" + level + ".json", j.ToString(""));
  }

  /// <summary>
  /// Reads the file that Export wrote for this set's category. A missing file leaves the current
  /// list untouched. Otherwise the list is cleared and rebuilt in file order, keeping the stored
  /// ids without re-sorting.
  /// </summary>
  public void Import()
  {
    string fileName = Application.dataPath + "/Saves/Conversations_" + level + ".json";
    if (!File.Exists(fileName))
      return;
    conversations.Clear();
    string jsonString = File.ReadAllText(fileName);
    JSONNode j = JSON.Parse(jsonString);
    // Lines rebuilt here keep the D_Line defaults for lineId, the durations and the subtitle
    // string, since those fields are not stored.
    this.language = j["lang"];
    JSONArray jArray = j["data"].AsArray;
    for (int i=0; i<jArray.Count; i++) {
      ConversationData conv = new ConversationData();
      conv.id = j["data"][i]["id"].AsInt;
      conv.name = j["data"][i]["name"];
      conv.speakers = j["data"][i]["speakers"].AsInt;
      JSONArray jLineArray = j["data"][i]["lines"].AsArray;
      for (int l=0; l<jLineArray.Count; l++) {
        ConversationData.D_Line line = new ConversationData.D_Line();
        line.speaker = jLineArray[l]["speaker"].AsInt;
        line.emotion = (BlendShapesScript.EMOTION)jLineArray[l]["emotion"].AsInt;
        line.audioReaction = (AudioVODatabase.DIALOG_AUDIO_REACTION)jLineArray[l]["audioReaction"].AsInt;
        line.audioWord = (AudioVODatabase.DIALOG_AUDIO_WORD)jLineArray[l]["audioWord"].AsInt;
        line.audioName = (AudioVODatabase.DIALOG_AUDIO_NAME)jLineArray[l]["audioName"].AsInt;
        line.audioAuthor = (AudioVODatabase.DIALOG_AUDIO_AUTHOR)jLineArray[l]["audioAuthor"].AsInt;
        line.audioLength = (AudioVODatabase.DIALOG_AUDIO_LENGTH)jLineArray[l]["audioLength"].AsInt;
        line.audioSpecific = jLineArray[l]["audioSpecific"];
        line.yamikoPose = (Yamiko.YAMIKO_POSE)jLineArray[l]["yamikoPose"].AsInt;
        conv.lines.Add(line);
      }
      this.conversations.Add(conv);
    }
  }
}
