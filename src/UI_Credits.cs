/*
 * Ending sequence run from Start. The thank-you group fades in and fades out 7 seconds later. Two
 * seconds after that, the credits fade in and Update starts scrolling them upward at speed units
 * per second.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class UI_Credits : MonoBehaviour
{
    public RectTransform credits;
    public CanvasGroup canvasGroupCredits;
    public CanvasGroup canvasGroupThankyou;

    public bool moving;

    public float speed = 1f;

    void Start()
    {
        StartCoroutine(DoCredits());
    }

    void Update()
    {
        if (moving)
            credits.Translate(0, speed * Time.deltaTime, 0);

    }

    public IEnumerator DoCredits()
    {
        moving = false;
        canvasGroupCredits.alpha = 0;
        canvasGroupThankyou.alpha = 0;

        canvasGroupThankyou.DOFade(1f, 2f).SetUpdate(false);
        yield return new WaitForSeconds(7);
        canvasGroupThankyou.DOFade(0f, 2f).SetUpdate(false);
        yield return new WaitForSeconds(2);
        canvasGroupCredits.DOFade(1f, 2f).SetUpdate(false);
        moving = true;

    }
}
