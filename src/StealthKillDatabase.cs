/*
 * ScriptableObject list of StealthKillData with helpers for giving out ids, reordering and looking
 * up entries. AddNewItem gives each new entry the lowest unused id and then re-sorts the list by
 * id. SwapLeft and SwapRight move an entry one place in the list without changing any ids. Lookups
 * by name or id scan the list from the start and return null when nothing matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StealthKillDatabase : ScriptableObject {

	public List<StealthKillData> Data = new List<StealthKillData>();

	public void OnEnable()
	{
	}

	//Utilities (Add and find)----------------------
	public int GetFreeId()
	{
		// Tries ids 0 to Count-1 in order and returns the first one no entry uses, or Count if all
		// are taken. Example: ids {0,1,3} give 2, ids {0,1,2} give 3, and an empty list gives 0.
		int newID = 0;

		for (int i = 0; i< Data.Count; i++)
		{
			if (GetItemByID(i) == null)
			{
				newID = i;
				break;
			}
			else
			{
				newID = i + 1;
			}
		}

		return newID;
	}

	/// <summary>
	/// Returns the id of the entry just before the given id's entry in list order, not id - 1.
	/// Example: with ids [0,2,5], GetPreviousId(5) gives 2. The result is -1 for id 0, for the
	/// first entry, or for an id that is not found.
	/// </summary>
	public int GetPreviousId(int id)
	{
		if (id == 0)
			return -1;

		for (int i = 0; i < Data.Count; i++)
		{
			StealthKillData d = Data [i];

			if (d.id == id)
			{
				if (i > 0)
					return Data [i - 1].id;
                else
                    return -1;
            }
		}

		return -1;
	}

	public int GetItemPosition(StealthKillData item)
	{
		return Data.IndexOf(item);
	}

	public int GetPreviousPosition(StealthKillData item)
	{
		int pos = GetItemPosition(item);
        if (pos > 0)
			return pos - 1;
		else
			return -1;
	}

	public int GetNextPosition(StealthKillData item)
	{
		int pos = GetItemPosition(item);
		// An item that is not in the list gives pos -1, so this returns 0 when the list is not
		// empty.
		if (pos < Data.Count-1)
			return pos + 1;
		else
			return -1;
	}

	public void SwapLeft(StealthKillData item)
	{
		// With fewer than two entries there is nothing to swap with.
		if (Data.Count == 0)
			return;

		if (Data.Count == 1)
			return;

		int pos = GetItemPosition(item);
		int posOther = GetPreviousPosition(item);

		if (posOther == -1)
			return;
       
		Swap(pos, posOther);

    }

	public void SwapRight(StealthKillData item)
	{
		if (Data.Count == 0)
			return;

		if (Data.Count == 1)
			return;

		int pos = GetItemPosition(item);
		int posOther = GetNextPosition(item);

		if (posOther == -1)
			return;
       
		Swap(pos, posOther);
	}

	/// <summary>
	/// Both indices must be valid. Otherwise the List indexer throws ArgumentOutOfRangeException.
	/// </summary>
	public void Swap(int indexA, int indexB)
	{
        StealthKillData aux = Data[indexA];
        Data[indexA] = Data[indexB];
		Data[indexB] = aux;
    }

	public StealthKillData AddNewItem()
	{
		StealthKillData aux = new StealthKillData();
		aux.id = GetFreeId();

		Data.Add(aux);

		System.Comparison<StealthKillData> comp = new System.Comparison<StealthKillData>(StealthKillData.CompareId);
		// Re-sorting by id keeps the list in id order; it also undoes any order made with
		// the swaps.
		Data.Sort(comp);
		return aux;
	}

	public List<StealthKillData> GetItemsFromCategory(Constants.KillTypes category)
	{
		// Ceiling kills use the Aerial entries and Ledge kills use the Base entries, so asking for
		// Ceiling returns the Aerial list.
		if (category == Constants.KillTypes.Ceiling)
			category = Constants.KillTypes.Aerial;
		else if (category == Constants.KillTypes.Ledge)
			category = Constants.KillTypes.Base;

		List<StealthKillData> list = new List<StealthKillData>();

		foreach(StealthKillData item in Data)
		{
			if (item.killType == category)
				list.Add(item);
		}

		return list; 
	}

	public StealthKillData FindItem(string name)
	{
		// List.Find returns the first match or null. Unlike GetItemByName, a null name here
		// matches entries whose name is null.
		return Data.Find(x => x.name == name);
	}

	public StealthKillData GetItemByName(string name)
	{
		if (name == null) {
			return null;
		}

        for (int i = 0; i < Data.Count; i++)
		{
			if (Data [i].name == name)
				return Data [i];
		}

		return null;
	}  

	public StealthKillData GetItemByID(int id)
	{

		for (int i = 0; i < Data.Count; i++)
		{
			if (Data [i].id == id)
				return Data [i];
		}

		return null;
	}
}
