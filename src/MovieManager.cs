using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Full-screen movie player under CanvasGlobal ("MovieManager"). Play shows the movie texture on
/// movieImage and plays its sound after an optional delay; the movie ends by itself after duration
/// seconds, or earlier through Stop or EndMovie. fromBlack starts from a black screen and endToBlack
/// leaves the screen black when the movie ends.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class MovieManager : MonoBehaviour
{
	public RawImage movieImage;
	public AudioSource audioSource;

	public float fadeTime = 0.5f;

	public bool isPlaying = false;

	private CanvasGroup canvasGroup;
	private MovieTexture currentMovie;
	private AudioClip currentClip;
	private bool currentFromBlack;
	private bool currentEndToBlack;

	void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0f;
	}

	/// <summary>
	/// mov may be any texture; only a MovieTexture is started and stopped.
	/// </summary>
	public void Play(float duration, Texture mov, AudioClip clip, float delay = 0f, bool fromBlack = false, bool endToBlack = false)
	{
		// A movie already running is replaced.
		DOTween.Kill(this);
		CancelInvoke("EndMovie");

		isPlaying = true;
		currentFromBlack = fromBlack;
		currentEndToBlack = endToBlack;
		currentClip = clip;
		currentMovie = mov as MovieTexture;

		if (fromBlack)
		{
			MonoSingleton<GameManager>.instance.SetCameraFade(1f);
		}

		movieImage.texture = mov;
		canvasGroup.alpha = 0f;
		canvasGroup.DOFade(1f, fadeTime).SetDelay(delay).SetId(this).OnComplete(StartPlayback);

		Invoke("EndMovie", delay + duration);
	}

	void StartPlayback()
	{
		if (currentMovie != null)
		{
			currentMovie.Play();
		}

		audioSource.clip = currentClip;
		audioSource.Play();
	}

	public void Stop()
	{
		EndMovie();
	}

	/// <summary>
	/// Stops the movie and its sound and fades the player out. With endToBlack the screen fade is
	/// set to black, so the game stays hidden behind it.
	/// </summary>
	public void EndMovie()
	{
		CancelInvoke("EndMovie");
		DOTween.Kill(this);

		if (!isPlaying)
		{
			return;
		}
		isPlaying = false;

		if (currentMovie != null)
		{
			currentMovie.Stop();
		}
		audioSource.Stop();

		// The screen fade sits behind the movie: endToBlack keeps it black, and a movie that
		// started from black gives the game back with a fade to white.
		if (currentEndToBlack)
		{
			MonoSingleton<GameManager>.instance.SetCameraFade(1f);
		}
		else if (currentFromBlack)
		{
			MonoSingleton<GameManager>.instance.CameraFadeToWhite(fadeTime, 0f, true, Ease.InCubic);
		}

		canvasGroup.DOFade(0f, fadeTime).SetId(this);
	}
}
