/*
 * Drives a camera-path cinematic in which listed actors play a given animator controller or
 * trigger while the camera path runs. StartSegment sets up the camera path, then each actor, then
 * depth of field. The camera path's AnimationFinishedEvent is hooked to EndSegment, so the segment
 * closes itself when the path finishes. EndSegment then undoes each actor's changes according to
 * that actor's own flags. Update starts the end-of-segment fade early enough that the fade
 * finishes when the path does.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class AnimationSegment : CinematicSegment
{
	/// <summary>
	/// Per-actor settings; each flag decides one step of StartActorCinematic or EndActorCinematic,
	/// so start and end behaviour are set independently.
	/// </summary>
	[Serializable]
	public class Cinematic_Actor
	{
		public GameObject gameObject;

		public RuntimeAnimatorController runtimeAnimator;

		/// <summary>
		/// Holds the controller to restore at the end. It is filled only while it is null, so a
		/// value set in the inspector, or captured on an earlier run, is kept.
		/// </summary>
		public RuntimeAnimatorController originalRuntimeAnimator;

		public bool disableCharacterControllerOnStart;

		public bool enableCharacterControllerOnEnd = true;

		public bool changeAnimatorController = true;

		public bool keepAnimatorControllerOnEnd;

		public bool disableOnEnd;

		public bool enableHeadIKOnStart;

		public bool enableHeadIKOnEnd = true;

		public bool disableBTOnStart = true;

		public bool enableBTOnEnd = true;

		public string animatorTrigger = string.Empty;

		/// <summary>
		/// When set, InjectAragami replaces gameObject with the current player object.
		/// </summary>
		public bool isAragami;
	}

	public CameraPathAnimator cameraPathAnimator;

	private CameraSettings camSettings;

	public List<Cinematic_Actor> actors = new List<Cinematic_Actor>();

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
		InjectAragami();
		// The camera settings are looked up once here, so StartSegment depends on Start having run
		// first.
		camSettings = MonoSingleton<GameManager>.instance.GetMainCamera().GetComponent<CameraSettings>();
	}

	public override void InjectAragami()
	{
		foreach (Cinematic_Actor actor in actors)
		{
			if (actor.isAragami)
			{
				actor.gameObject = MonoSingleton<GameManager>.instance.GetPlayer();
			}
		}
	}

	public override void Update()
	{
		base.Update();
		if (isPlaying && triggered && (bool)cameraPathAnimator)
		{
			// A custom end fade time is used only when it is positive; otherwise 2 seconds.
			// Example: animationTime 10 with no custom time starts the fade once currentTime
			// reaches 8.
			float fadeTime = ((!(fadeOnEndTimeCustom > 0f)) ? 2f : fadeOnEndTimeCustom);
			// fadeOutTriggered keeps the fade from being restarted on every later frame of the
			// final stretch.
			if (fadeOnEnd && cameraPathAnimator.currentTime >= cameraPathAnimator.animationTime - fadeTime && !fadeOutTriggered)
			{
				MonoSingleton<GameManager>.instance.CameraFadeToBlack(fadeTime, 0f, false, Ease.InCubic);
				fadeOutTriggered = true;
			}
		}
	}

	public override void StartSegment()
	{
		StartSegmentPre();
		if ((bool)cameraPathAnimator)
		{
			// EndSegment is subscribed before Play, so the segment ends when the camera path
			// finishes.
			cameraPathAnimator.AnimationFinishedEvent += EndSegment;
			cameraPathAnimator.Play();
		}
		foreach (Cinematic_Actor actor in actors)
		{
			StartActorCinematic(actor);
		}
		camSettings.SetDOFLongRange();
		StartSegmentPost();
	}

	public override void EndSegment()
	{
		if (GARRINO.IsDebug())
		{
			Debug.Log("Ending Animation Segment: " + base.gameObject.name);
		}
		EndSegmentPre();
		if ((bool)cameraPathAnimator)
		{
			cameraPathAnimator.Stop();
		}
		foreach (Cinematic_Actor actor in actors)
		{
			EndActorCinematic(actor);
		}
		EndSegmentPost();
	}

	private void StartActorCinematic(Cinematic_Actor actor)
	{
		// The actor must have an Animator; it is force-enabled even if it was off before the
		// cinematic.
		Animator animator = actor.gameObject.GetComponent<Animator>();
		animator.enabled = true;
		if (actor.changeAnimatorController)
		{
			if (actor.originalRuntimeAnimator == null)
			{
				// The current controller is saved before the swap so EndActorCinematic can put it
				// back.
				actor.originalRuntimeAnimator = animator.runtimeAnimatorController;
			}
			animator.runtimeAnimatorController = actor.runtimeAnimator;
		}
		if (actor.disableCharacterControllerOnStart)
		{
			CharacterController characterController = actor.gameObject.GetComponent<CharacterController>();
			if ((bool)characterController)
			{
				characterController.enabled = false;
			}
		}
		if (!string.IsNullOrEmpty(actor.animatorTrigger))
		{
			animator.SetTrigger(actor.animatorTrigger);
		}
		IKControllerEdu ikControllerEdu = actor.gameObject.GetComponent<IKControllerEdu>();
		// Head IK is changed only on components that are active and enabled; at start, look-at is
		// switched off instantly (0) or faded in over 1.
		if ((bool)ikControllerEdu && ikControllerEdu.isActiveAndEnabled)
		{
			if (actor.enableHeadIKOnStart)
			{
				ikControllerEdu.StartLookAt(1f);
			}
			else
			{
				ikControllerEdu.StopLookAt(0f);
			}
		}
		IKController ikController = actor.gameObject.GetComponent<IKController>();
		if ((bool)ikController && ikController.isActiveAndEnabled)
		{
			// The IKController fades out faster (0.1) than it fades in (0.5), and headIKActive is
			// set to match the flag.
			if (!actor.enableHeadIKOnStart)
			{
				ikController.FadeOutIKLookAt(0.1f);
			}
			else
			{
				ikController.FadeInIKLookAt(0.5f);
			}
			ikController.headIKActive = actor.enableHeadIKOnStart;
		}
		EnemyDataScript enemyDataScript = actor.gameObject.GetComponent<EnemyDataScript>();
		if ((bool)enemyDataScript && actor.disableBTOnStart)
		{
			enemyDataScript.DisableBT();
		}
		EnemyController enemyController = actor.gameObject.GetComponent<EnemyController>();
		if ((bool)enemyController)
		{
			// Enemies in the scene are unmarked and cannot be marked while the cinematic runs;
			// nothing in EndActorCinematic turns marking back on.
			enemyController.MarkEnemy(mark: false);
			enemyController.EnableMarked(false);
		}
	}

	private void EndActorCinematic(Cinematic_Actor actor)
	{
		Animator animator = actor.gameObject.GetComponent<Animator>();
		// disableOnEnd takes priority: the animator is turned off and the controller is left as it
		// is.
		if (actor.disableOnEnd)
		{
			animator.enabled = false;
		}
		else if (actor.changeAnimatorController && !actor.keepAnimatorControllerOnEnd)
		{
			// Without a saved original controller there is nothing to restore, so the animator is
			// turned off instead.
			if (actor.originalRuntimeAnimator == null)
			{
				animator.enabled = false;
			}
			else
			{
				animator.runtimeAnimatorController = actor.originalRuntimeAnimator;
				animator.enabled = true;
			}
		}
		if (actor.enableCharacterControllerOnEnd)
		{
			CharacterController characterController = actor.gameObject.GetComponent<CharacterController>();
			if ((bool)characterController)
			{
				characterController.enabled = true;
			}
		}
		IKControllerEdu ikControllerEdu = actor.gameObject.GetComponent<IKControllerEdu>();
		if ((bool)ikControllerEdu && ikControllerEdu.isActiveAndEnabled)
		{
			if (actor.enableHeadIKOnEnd)
			{
				ikControllerEdu.StartLookAt(1f);
			}
			else
			{
				// At the end, look-at is stopped over 1 rather than instantly as at the start.
				ikControllerEdu.StopLookAt(1f);
			}
		}
		IKController ikController = actor.gameObject.GetComponent<IKController>();
		if ((bool)ikController && ikController.isActiveAndEnabled)
		{
			if (actor.enableHeadIKOnEnd)
			{
				ikController.FadeInIKLookAt(0.5f);
			}
			else
			{
				ikController.FadeOutIKLookAt(0.1f);
			}
			ikController.headIKActive = actor.enableHeadIKOnEnd;
		}
		if ((bool)actor.gameObject.GetComponent<EnemyDataScript>() && actor.enableBTOnEnd)
		{
			actor.gameObject.GetComponent<EnemyDataScript>().EnableBT();
		}
	}
}
