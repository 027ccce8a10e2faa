/*
 * ScriptableObject holding the list of SkillData entries. Its constructor fills the list with one
 * default entry for every SkillID except NONE. Each entry is built with the single-id constructor,
 * so every field other than skillID starts at its default until edited. AddNewItem appends an
 * entry and FindItem looks one up by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SkillDatabase : ScriptableObject
{

	public List<SkillData> Data = new List<SkillData> ();

	/// <summary>
	/// Unity deserializes the asset's saved fields after the constructor runs, and the saved values
	/// replace this default list.
	/// </summary>
	public SkillDatabase ()
	{
		Reset ();
	}

	public void OnEnable ()
	{
	}

	/// <summary>
	/// Clears Data, then adds one full set of entries.
	/// </summary>
	public void Reset ()
	{
		// Clearing first means Reset replaces every edited entry with fresh defaults instead of
		// adding to them. The list order is not the enum order: KAGE comes before SAKKAKU here.
		Data.Clear ();

		Data.Add (new SkillData (SkillData.SkillID.SHADOW_LEAP));
		Data.Add (new SkillData (SkillData.SkillID.SHADOW_LEAP_2));
		Data.Add (new SkillData (SkillData.SkillID.SHADOW_LEAP_3));
		Data.Add (new SkillData (SkillData.SkillID.SHADOW_CREATION));
		Data.Add (new SkillData (SkillData.SkillID.SHADOW_VANISH));

		Data.Add (new SkillData (SkillData.SkillID.SHADOW_KILL));

		Data.Add (new SkillData (SkillData.SkillID.CROW_OBJECTIVE));
		Data.Add (new SkillData (SkillData.SkillID.CROW_ENEMY));
		Data.Add (new SkillData (SkillData.SkillID.CROW_UNLOCKABLES));

		Data.Add (new SkillData (SkillData.SkillID.KAGE));
		Data.Add (new SkillData (SkillData.SkillID.KAGE_2));

		Data.Add (new SkillData (SkillData.SkillID.SAKKAKU));
		Data.Add (new SkillData (SkillData.SkillID.SAKKAKU_2));

		Data.Add (new SkillData (SkillData.SkillID.VISION));
		Data.Add (new SkillData (SkillData.SkillID.VISION_2));

		Data.Add (new SkillData (SkillData.SkillID.KUNAI));
		Data.Add (new SkillData (SkillData.SkillID.KUNAI_2));

		Data.Add (new SkillData (SkillData.SkillID.SHINEN));
		Data.Add (new SkillData (SkillData.SkillID.SHINEN_2));

		Data.Add (new SkillData (SkillData.SkillID.KUROSUNA));
		Data.Add (new SkillData (SkillData.SkillID.KUROSUNA_2));
	}

	//Utilities (Add and find)----------------------
	public SkillData AddNewItem (SkillData.SkillID x)
	{
		// Nothing checks for an existing entry, so the same id can appear twice. FindItem then
		// returns the earlier one.
		SkillData aux = new SkillData (x);

		Data.Add (aux);

		return aux;
	}

	public SkillData FindItem (SkillData.SkillID id)
	{
		// Returns null when no entry has the id.
		return Data.Find (x => x.skillID == id);
	}
}
