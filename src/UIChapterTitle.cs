using UnityEngine;
using TMPro;
using DG.Tweening;

/// <summary>
/// Chapter title shown over the game when a chapter begins: after delay seconds it fades in, stays
/// for duration seconds and fades out. A negative duration uses defaultDuration.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class UIChapterTitle : MonoBehaviour
{
	public TextMeshProUGUI titleText;

	public float defaultDuration = 4f;
	public float fadeTime = 1f;

	private CanvasGroup canvasGroup;

	void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		canvasGroup.alpha = 0f;
	}

	public void TriggerTitle(string title, float duration = -1f, float delay = 0f)
	{
		if (duration < 0f)
		{
			duration = defaultDuration;
		}

		// A new title replaces the one on screen.
		DOTween.Kill(this);
		canvasGroup.alpha = 0f;
		titleText.text = title;

		Sequence seq = DOTween.Sequence();
		seq.AppendInterval(delay);
		seq.Append(canvasGroup.DOFade(1f, fadeTime));
		seq.AppendInterval(duration);
		seq.Append(canvasGroup.DOFade(0f, fadeTime));
		seq.SetId(this);
	}
}
