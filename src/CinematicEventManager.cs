/*
 * Gathers cinematic commands that take no argument or one simple argument: advancing or ending the
 * current cinematic, pausing animators, player and Yamiko visibility, camera fades, flashback
 * effects and cinematic subtitles. Most calls are forwarded to GameManager or to CameraSettings on
 * the same object. The int parameters act as flags, with any value above 0 meaning on.
 */
using DG.Tweening;
using UnityEngine;

public class CinematicEventManager : MonoBehaviour
{
	public GARRINO_Cinematic2 currentCinematic;

	public void Step()
	{
		// Does nothing unless a cinematic is assigned and it has a current segment; End and
		// EndSegment guard the same way.
		if (!(currentCinematic == null) && !(currentCinematic.currentSegment == null))
		{
			currentCinematic.currentSegment.Step();
		}
	}

	public void End()
	{
		if (!(currentCinematic == null) && !(currentCinematic.currentSegment == null))
		{
			currentCinematic.EndCinematic();
		}
	}

	public void EndSegment()
	{
		if (!(currentCinematic == null) && !(currentCinematic.currentSegment == null))
		{
			currentCinematic.currentSegment.EndSegment();
		}
	}

	public void PauseAragami()
	{
		GameObject player = MonoSingleton<GameManager>.instance.GetPlayer();
		player.GetComponent<Animator>().enabled = false;
	}

	public void ResumeAragami()
	{
		GameObject player = MonoSingleton<GameManager>.instance.GetPlayer();
		player.GetComponent<Animator>().enabled = true;
	}

	public void SetAragamiStaticVisuals(int e)
	{
		CameraSettings cameraSettings = GetComponent<CameraSettings>();
		cameraSettings.GetSettings().global.forceAragamiHiddenVisuals = e;
	}

	public void SetAragamiForceHidden(int e)
	{
		CameraSettings cameraSettings = GetComponent<CameraSettings>();
		cameraSettings.GetSettings().global.ARAGAMI_DEBUG.FORCE_HIDDEN_STATE = e;
	}

	public void SetAragamiVisible(int e)
	{
		// The dissolve factor is 1 - e, so e = 1 gives 0 and e = 0 gives 1; other values go
		// outside that pair.
		bool visible = ((e > 0) ? true : false);
		GameObject player = MonoSingleton<GameManager>.instance.GetPlayer();
		player.GetComponent<ShadowSystemsController>().SetDissolveFactor(1 - e);
		player.transform.FindChild("Effects").gameObject.SetActive(visible);
	}

	public void SetYamikoVisible(int e)
	{
		GameObject yamiko = MonoSingleton<GameManager>.instance.GetYamiko();
		bool active = ((e > 0) ? true : false);
		foreach (Transform item in yamiko.transform)
		{
			item.gameObject.SetActive(active);
		}
	}

	/// <summary>
	/// Pause and Resume act on this object's own Animator, not the player's.
	/// </summary>
	public void Pause()
	{
		GetComponent<Animator>().enabled = false;
	}

	public void Resume()
	{
		GetComponent<Animator>().enabled = true;
	}

	public void FadeToBlack(float duration)
	{
		MonoSingleton<GameManager>.instance.CameraFadeToBlack(duration, 0f, false, Ease.InCubic);
	}

	public void FadeFromBlack(float duration)
	{
		// The fade is set fully to 1 first, so the fade back to white always begins from full
		// black.
		MonoSingleton<GameManager>.instance.SetCameraFade(1f);
		MonoSingleton<GameManager>.instance.CameraFadeToWhite(duration, 0f, false, Ease.InCubic);
	}

	public void LaunchCinematicComment(string id)
	{
		MonoSingleton<GameManager>.instance.LaunchDialog(MonoSingleton<GameManager>.instance.conversationsDatabase.GetConversationData(id), SubtitleScript.subPriority.CINEMATIC_COMMENT, false, true);
	}

	public void LauncSingleLine(string id)
	{
		MonoSingleton<GameManager>.instance.LaunchDialogLine(id, SubtitleScript.subPriority.CINEMATIC_COMMENT, false, true);
	}

	public void BeginFlashbackEffect()
	{
		GetComponent<CameraSettings>().StartFlashbackEffectYamiko();
	}

	public void EndFlashbackEffect()
	{
		GetComponent<CameraSettings>().StopFlashbackEffectYamiko();
	}
}
