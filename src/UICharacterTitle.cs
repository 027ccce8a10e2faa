using UnityEngine;
using DG.Tweening;

/// <summary>
/// Name card of a character, shown by a cinematic step that switches its object on. It fades in
/// when enabled; DeleteUITitle fades it out and switches the object off again.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class UICharacterTitle : MonoBehaviour
{
	public float fadeInTime = 1f;
	public float fadeOutTime = 1f;

	private CanvasGroup canvasGroup;

	void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
	}

	void OnEnable()
	{
		DOTween.Kill(this);
		canvasGroup.alpha = 0f;
		canvasGroup.DOFade(1f, fadeInTime).SetId(this);
	}

	public void DeleteUITitle()
	{
		DOTween.Kill(this);
		canvasGroup.DOFade(0f, fadeOutTime).SetId(this).OnComplete(() => gameObject.SetActive(false));
	}
}
