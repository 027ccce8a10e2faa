/*
 * Serializable settings for one stealth kill animation. They include ids, the kill and enemy
 * types, the sword transform and swap window, and lists of timed effects: blood, screen shake,
 * slow motion, field of view, camera distance and miscellaneous objects. Each kind of effect is a
 * nested serializable class, so its list can be edited as plain data. CompareId orders entries by
 * id and is the comparison StealthKillDatabase sorts with.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StealthKillData {

	// General
	public int id;
	/// <summary>
	/// StealthKillDatabase looks entries up by this name and returns the first match, so new
	/// entries that keep this default are found only by the first one.
	/// </summary>
	public string name = "New Item";
	public Constants.KillTypes killType;
	public Constants.EnemyTypes enemyType;
	public int animationId;
	public string animationName = string.Empty;
	// Sword to animation 
	public GARRINO.CustomTransform killTranform = new GARRINO.CustomTransform ();
	//Vector2 x is in 0 - 1. It is normalized time in the animation
	public Vector2 changeSwordSeconds = Vector2.zero;
	//Blood Effects
	[Serializable]
	public class BloodInfo 
	{
		/// <summary>
		/// Length comes after the only real member, so it equals the count: BloodSplash is 0 and
		/// Length is 1.
		/// </summary>
		public enum BloodParticleSystems
		{
			BloodSplash,
			Length
		};

		public enum BloodBone
		{			
			Spine1,
			Spine2,
			Chest,
			Neck,
			Head,
			/// <summary>
			/// Length is 5, the number of bones from Spine1 to Head. Hip and the members after it
			/// continue from 6, so a count taken from Length covers only the first five bones.
			/// </summary>
			Length,
			//Lower body
			Hip,
			LegLeftUpper,
			LegLeftLower,
			LegLeftFoot,
			LegRightUpper,
			LegRightLower,
			LegRightFoot,
			//Upper body
			LeftShoulder,
			RightShoulder,
			LeftArmUpper,
			LeftArmLower,
			LeftArmHand,
			RightArmUpper,
			RightArmLower,
			RightArmHand,
			// Weapon
			Weapon,
			// Eyes (kills covered with the face) (uses hips bone in prefab but clone them in hierarchy)
			Eyes			
		}

		public BloodBone bone;
		public float bloodParticlesSeconds = 0.0f;
		public BloodParticleSystems type;
		public GameObject particleSystem;
		/// <summary>
		/// The offset where the blood effect is placed, relative to the chosen bone.
		/// </summary>
		public GARRINO.CustomTransform bloodTranformOffset = new GARRINO.CustomTransform ();
		public float bloodParticlesDuration = 5.0f;
		public float decalDelay = -1f;
		public float decalSize = 0.2f;
	}

	public List<BloodInfo> bloodInfos = new List<BloodInfo> ();
	// ScreenShake

	[Serializable]
	public class ShakeInfo{
		public float startTime;
		public bool aerial;
		public float shakeForce = 0.05f;
		public float shakeDuration = 0.25f;
	}
	public List<ShakeInfo> shakeInfos = new List<ShakeInfo>();

	// SloMo
	public float slowMoChance = 0.25f;
	[Serializable]
	public class SlowMoInfo{
		public float startTime;
		public bool aerial;
		public float slowFactor = 0.1f;
		public float duration = 2f;
	}
	public List<SlowMoInfo> slowMoInfos = new List<SlowMoInfo>();

	// FOV
	[Serializable]
	public class FocusEffect{
		public float startTime;
		public bool aerial;
		public float fovOffset = -15f;
		public float duration = 2.0f;
		public float blur = 0.5f;
		public float speed = 0.5f;
	}
	public List<FocusEffect> focusEffects = new List<FocusEffect>();

	// Camara Translation
	[Serializable]
	public class CameraTraslationEffect{
		public float startTime = 0;
		public float distanceOffset;
		public float duration = 2.0f;
		public bool aerial = true;
	}
	public List<CameraTraslationEffect> cameraTraslationEffects = new List<CameraTraslationEffect> ();

	// Some misceleneous effects
	[Serializable]
	public class MiscEffect{

		/// <summary>
		/// Chooses how a MiscEffect is spawned. shadowOrbRange has a default of 5 and sits next to
		/// the SHADOW_ORB case.
		/// </summary>
		public enum MISC_EFFECT_TYPE {
			GAMEOBJECT, 
			SHADOW_ORB,
			SHADOW_KILL,
			PARTICLE_SYSTEM
		}

		public GameObject gameObjectPrefab;
		public MISC_EFFECT_TYPE type;
		public bool worldSpace;
		public bool aerial;
		public float shadowOrbRange = 5f;
		public GARRINO.CustomTransform transformOffset = new GARRINO.CustomTransform ();
		public float timeToDestroy = -1f;
	}

	public List<MiscEffect> miscEffects = new List<MiscEffect>();

	public float ragdollTime = -1;
	public float dropWeaponTime = -1;
	public bool enabled = true;


	public StealthKillData ()
	{
	}

	/// <summary>
	/// Returns a negative, zero or positive number from int.CompareTo. Example: ids 3 and 7 give a
	/// negative result, so id 3 sorts first.
	/// </summary>
	public static int CompareId (StealthKillData c1, StealthKillData c2)
	{
		return c1.id.CompareTo (c2.id);
	}
}
