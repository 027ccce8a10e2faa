/*
 * Holds the list of ConversationSet entries as a Unity asset and finds them by name or category,
 * with at most one set per category. AddNewItem inserts each new set at the index equal to the id
 * GetFreeId returns, and Swap exchanges ids along with entries, so ids follow positions. Dialogue
 * ids of the form "set/data" are resolved by name in two steps, and the line found there supplies
 * subtitle data.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[Serializable]
public class ConversationsDatabase : ScriptableObject
{
    public List<ConversationSet> Data = new List<ConversationSet> { };
    public void OnEnable() { }
    /// <summary>
    /// Walks the list and returns the first index whose entry id differs from it, or one past the
    /// last id when all match; an empty list gives 0. Example: ids 0,1,3 give 2, and ids 0,1,2 give
    /// 3.
    /// </summary>
    public int GetFreeId()
    {
        int idFound = 0;
        for (int i = 0; i < Data.Count; i++)
        {
            ConversationSet item = Data[i];
            if (item.id != i)
            {
                idFound = i;
                break;
            }
            else
            {
                idFound = item.id + 1;
            }
        }
        return idFound;
    }
    /// <summary>
    /// Returns the id of the entry just before the one with this id; id 0, a match in first
    /// position or no match give -1.
    /// </summary>
    public int GetPreviousId(int id)
    {
        if (id == 0)
        {
            return -1;
        }
        for (int i = 0; i < Data.Count; i++)
        {
            if (Data[i].id == id)
            {
                if (i > 0) { return Data[i - 1].id; }
                else
                {
                    return -1;
                }
            }
        }
        return -1;
    }
    public int GetItemPosition(ConversationSet item)
    {
        return Data.IndexOf(item);
    }
    public int GetPreviousPosition(ConversationSet item)
    {
        int pos = GetItemPosition(item);
        if (pos > 0)
        {
            return pos - 1;
        }
        return -1;
    }
    public int GetNextPosition(ConversationSet item)
    {
        int pos = GetItemPosition(item);
        if (pos < Data.Count - 1)
        {
            return pos + 1;
        }
        return -1;
    }
    /// <summary>
    /// Moves the item one place toward the start; nothing happens for lists of fewer than two
    /// entries or when the item is already first.
    /// </summary>
    public void SwapLeft(ConversationSet item)
    {
        if (Data.Count == 0) { return; }
        if (Data.Count == 1) { return; }
        int p1 = GetItemPosition(item);
        int p2 = GetPreviousPosition(item);
        if (p2 == -1) { return; }
        Swap(p1, p2);
    }
    public void SwapRight(ConversationSet item)
    {
        if (Data.Count == 0) { return; }
        if (Data.Count == 1) { return; }
        int p1 = GetItemPosition(item);
        int p2 = GetNextPosition(item);
        if (p2 == -1) { return; }
        Swap(p1, p2);
    }
    /// <summary>
    /// Exchanges the two entries, then their ids, so each position keeps the id it had: entries at
    /// 0 and 1 trade places and still carry ids 0 and 1.
    /// </summary>
    public void Swap(int indexA, int indexB)
    {
        ConversationSet t = Data[indexA];
        Data[indexA] = Data[indexB];
        Data[indexB] = t;
        int tId = Data[indexA].id;
        Data[indexA].id = Data[indexB].id;
        Data[indexB].id = tId;
    }
    /// <summary>
    /// Creates a set only for a category not yet present, otherwise returns null; the new set goes
    /// at the position equal to its free id.
    /// </summary>
    public ConversationSet AddNewItem(ConversationSet.Conversation_Category level)
    {
        if (!HaveLevel(level))
        {
            ConversationSet newItem = new ConversationSet();
            newItem.id = GetFreeId();
            Data.Insert(newItem.id, newItem);
            newItem.level = level;
            return newItem;
        }
        return null;
    }
    public bool HaveLevel(ConversationSet.Conversation_Category level)
    {
        for (int i = 0; i < Data.Count; i++)
        {
            if (Data[i].level == level)
                return true;
        }
        return false;
    }
    public ConversationSet FindItem(string name) { return Data.Find(x => x.name == name); }
    public ConversationSet GetItemByName(string name)
    {
        if (name == null) { return null; }
        for (int i = 0; i < Data.Count; ++i)
        {
            if (String.Equals(Data[i].name, name))
            {
                return Data[i];
            }
        }
        return null;
    }
    public ConversationSet GetItemByCateogry(ConversationSet.Conversation_Category level)
    {
        for (int i = 0; i < Data.Count; ++i)
        {
            if (Data[i].level == level)
            {
                return Data[i];
            }
        }
        Debug.LogError("Error, ConversationSet not found");
        return null;
    }




    public ConversationData.D_Line GetLineByID(string id)
    {
        ConversationData.D_Line line =  GetConversationData(id).GetItemById(id);

        return line;
    }

    public SubtitleData GetSubtitleData(string id)
    {

        ConversationData.D_Line line = GetLineByID(id);

        return new SubtitleData { ID = line.lineId, duration = line.duration };

        

    }
    /// <summary>
    /// Splits the id on '/' and uses the first part as the set name and the second as the data
    /// name; further parts are ignored. Either failed lookup logs an error and returns null.
    /// Example: "intro/door" finds set "intro", then data "door" inside it.
    /// </summary>
    public ConversationData GetConversationData(string id)
    {
        string[] parts = id.Split(new char[] { '/' });
        string setName = parts[0];
        string linedIdName = parts[1];

        ConversationSet set = GetItemByName(setName);

        if (set == null)
        {
            Debug.LogError("Conversation Set with name " + setName + " not found");
            return null;
        }

        ConversationData data = set.GetItemByName(linedIdName);

        if (data == null)
        {
            Debug.LogError("Conversation Data with name " + linedIdName + " not found");
            return null;
        }

        return data;
    }
}
