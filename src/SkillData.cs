/*
 * Serializable description of one skill: its id, unlock requirements and cost, icons, wheel
 * shortcut, ki colour and uses, and animator trigger. It also has localization lookups keyed on
 * the SkillID enum name. GetDefaultName builds the full term from a prefix plus that name. The
 * translated lookups pass the prefix and the name as separate arguments. The copy constructor
 * gives the copy its own requirements list. GetTutorialID maps some skills to tutorial indices.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;


[Serializable]
public class SkillData
{
	public static string LocIdDescription = "SKILL/Descr_";
	public static string LocIdName = "SKILL/Name_";

	public enum SkillID
	{
		/// <summary>
		/// NONE is -1, so the members after it count up from 0 (SHADOW_LEAP is 0). Unity stores
		/// enum fields by their numbers, so inserting a member shifts every later value that has
		/// been saved.
		/// </summary>
		NONE = -1,
		//Ninja Power
		SHADOW_LEAP,
		SHADOW_LEAP_2, //Child
		SHADOW_LEAP_3, //Child
		SHADOW_CREATION,
		SHADOW_VANISH,
		//Shadow Kill
		SHADOW_KILL,

		//Karasu
		CROW_OBJECTIVE,
		CROW_ENEMY,
		CROW_UNLOCKABLES,

		//Sakkaku
		SAKKAKU,
		SAKKAKU_2,
		//Kage
		KAGE,
		KAGE_2,
		//Vision
		VISION,
		VISION_2,
		//Kunai
		KUNAI,
		KUNAI_2,
		//Shinen
		SHINEN,
		SHINEN_2,
		//Kurosuna
		KUROSUNA,
		KUROSUNA_2,
	};

	public enum ShadowPowerID
	{
		Kunai,
		Shinen,
		Kurosuna,
		Karasu,
		Kage,
		Sakkaku,
		/// <summary>
		/// None is the last member (value 6), which is why the field below has to set it as the
		/// default explicitly.
		/// </summary>
		None
	};

	public enum WheelPosition
	{
		NorthEast,
		East,
		SouthEast,
		SouthWest,
		West,
		NorthWest
	};

	public SkillID skillID = SkillID.NONE;
	public bool storyUnlock = false;
	//Requirements
	public List<SkillID> requirements = new List<SkillID> ();
	public int unlockCost = 3;
	//Technique
	public bool unlocked = false;
	public Sprite iconLocked;
	public Sprite iconUnlocked;
	//string
	public string wheelText;
	//If it's a technique
	public Texture2D texTech;
	public bool isShadowPower = false;
	public ShadowPowerID shadowPowerID = ShadowPowerID.None;
	//Shortcuts
	public WheelPosition wheelPosition;
	public Sprite symbol;
	//Ki Color (technique)
	public Color kiColor = Color.red;
	public int kiMaxUses = 2;

	//Animator
	public int animatorTriggerID;

	//Constructor
	public SkillData (SkillID id)
	{
		skillID = id;
		requirements = new List<SkillID> ();
	}

	public SkillData (SkillData s)
	{
		skillID = s.skillID;
		storyUnlock = s.storyUnlock;
		// Copying the ids into a new list means later edits to either object's requirements stay
		// separate. The sprites and texture are copied as references, so both objects point to the
		// same assets.
		requirements = new List<SkillID> ();

		foreach (SkillID id in s.requirements)
		{
			requirements.Add (id);
		}

		unlockCost = s.unlockCost;
		unlocked = s.unlocked;
		iconLocked = s.iconLocked;
		iconUnlocked = s.iconUnlocked;
		wheelText = s.wheelText;
		texTech = s.texTech;
		isShadowPower = s.isShadowPower;
		shadowPowerID = s.shadowPowerID;
		wheelPosition = s.wheelPosition;
		symbol = s.symbol;
		animatorTriggerID = s.animatorTriggerID;
		kiColor = s.kiColor;
		kiMaxUses = s.kiMaxUses;
	}

	/// <summary>
	/// Runs when the garbage collector finalizes the object.
	/// </summary>
	~SkillData ()
	{
		requirements.Clear ();


	}

	public string GetTranslatedDescription()
	{
		return LocalizationManager.GetTranslation(LocIdDescription, GetEnumString());
	}

	public string GetDefaultName()
	{
		// Example: LocIdName plus "SHADOW_LEAP" gives the term "SKILL/Name_SHADOW_LEAP".
		return LocalizationManager.GetDefaultStringFromTerm(LocIdName + GetEnumString());
	}

	public string GetTranslatedName()
	{
		return LocalizationManager.GetTranslation(LocIdName, GetEnumString());
	}

	public string GetEnumString()
	{
		// Gives "NONE" for the default id. Enum.GetName returns null for a number that has no
		// named member.
		return Enum.GetName(typeof(SkillData.SkillID), skillID);
	}

	/// <summary>
	/// Which branch runs depends on isShadowPower. Example: a shadow power with the id SHINEN
	/// returns 11, and a non-power with SHADOW_LEAP returns 0. Child ids such as SHADOW_LEAP_2, and
	/// any id checked under the other branch, return -1.
	/// </summary>
	public static int GetTutorialID(SkillData s)
	{
		if (s.isShadowPower)
        {
			if (s.skillID == SkillID.SAKKAKU)
				return 7;

			if (s.skillID == SkillID.KAGE)
				return 8;

			if (s.skillID == SkillID.VISION)
				return 9;

			if (s.skillID == SkillID.KUNAI)
				return 10;

			if (s.skillID == SkillID.SHINEN)
				return 11;

			if (s.skillID == SkillID.KUROSUNA)
				return 12;
		}
		else
		{
			if (s.skillID == SkillID.SHADOW_CREATION)
				return 4;

			if (s.skillID == SkillID.SHADOW_VANISH)
				return 13;

			if (s.skillID == SkillID.SHADOW_LEAP)
				return 0;

			if (s.skillID == SkillID.CROW_ENEMY)
				return 14;
		}

		return -1; //Invalid
	}

}
