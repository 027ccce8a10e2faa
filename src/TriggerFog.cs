/*
 * On entry, records the current fog end distance and gradient and runs a coroutine that tweens the
 * end distance with DOTween. When a gradient swap is requested, the fog is first pushed out to
 * 3000, the gradient is replaced after the fade time passes, and the fog is then pulled back in.
 * Exit stops pending coroutines and runs the mirror coroutine to restore the recorded values.
 * Entry is ignored while hasTriggered is set, and exit clears that flag.
 */
using UnityEngine;
using System.Collections;
using UnityStandardAssets.CinematicEffects;
using DG.Tweening;

/// <summary>
/// Fades the fog end distance when something enters, and optionally swaps the fog gradient. Leaving
/// reverses this; setOriginalFogOnExit is not consulted.
/// </summary>
public class TriggerFog : SafeTrigger
{


    public Gradient newGradient;
    public bool changeGradient;
    /// <summary>
    /// A negative value leaves the end distance alone when there is no gradient swap, or returns to
    /// the recorded distance after a swap.
    /// </summary>
    public float endDistance = -1;
    public bool setOriginalFogOnExit = true;


    private Gradient originalGradient;
    private StylisticFog fog;
    /// <summary>
    /// Overwritten with the live end distance on each entry.
    /// </summary>
    private float originalDistance = 100;


    public float fadeTime = 1f;

    public override void Start()
    {
        base.Start();
        typeTrigger = TRIGGER_TARGET.ANY;
        fog = Camera.main.GetComponent<CameraSettings>().stylisticFog;
    }

    protected override void DoTriggerEnter(Collider c)
    {
        if (hasTriggered)
        {
            return;
        }
        hasTriggered = true;
        if (fog == null)
        {
            return;
        }
        // Coroutines are stopped first so a half-finished exit sequence cannot restore the old
        // gradient after this entry's swap.
        StopAllCoroutines();
        DG.Tweening.DOTween.Kill(this);
        // The snapshot is taken at entry time, so exit restores whatever fog was active when the
        // collider came in, not the scene's initial fog.
        originalDistance = fog.distanceFog.endDistance;
        originalGradient = fog.distanceColorSource.gradient;
        StartCoroutine(DoTriggerFog());
    }

    protected override void DoTriggerExit(Collider c)
    {
        base.DoTriggerExit(c);
        hasTriggered = false;
        if (fog == null)
        {
            return;
        }
        StopAllCoroutines();
        DG.Tweening.DOTween.Kill(this);
        StartCoroutine(DoTriggerFogExit());
    }

    public IEnumerator DoTriggerFog()
    {
        if (changeGradient)
        {
            DG.Tweening.DOTween.To(SetFogDistance, fog.distanceFog.endDistance, 3000f, fadeTime);
            // The gradient swap happens only after the push-out tween has had its full fade time.
            yield return new WaitForSeconds(fadeTime);
            fog.distanceColorSource.gradient = newGradient;
            fog.UpdateProperties();

            if (endDistance >= 0)
            {
                DG.Tweening.DOTween.To(SetFogDistance, fog.distanceFog.endDistance, endDistance, fadeTime);
            }
            else
            {
                DG.Tweening.DOTween.To(SetFogDistance, fog.distanceFog.endDistance, originalDistance, fadeTime);
            }
        }
        else
        {
            if (endDistance >= 0)
            {
                DG.Tweening.DOTween.To(SetFogDistance, fog.distanceFog.endDistance, endDistance, fadeTime);
            }

        }
        yield break;
    }

    public IEnumerator DoTriggerFogExit()
    {
        if (changeGradient)
        {

            DG.Tweening.DOTween.To(SetFogDistance, fog.distanceFog.endDistance, 3000f, fadeTime);
            yield return new WaitForSeconds(fadeTime);
            fog.distanceColorSource.gradient = originalGradient;
            fog.UpdateProperties();
            DG.Tweening.DOTween.To(SetFogDistance, fog.distanceFog.endDistance, originalDistance, fadeTime);
        }
        else
        {
            // Without a gradient swap, distance is restored only when entry changed it, that is,
            // when endDistance is non-negative.
            if (endDistance >= 0 )
            {
                DG.Tweening.DOTween.To(SetFogDistance, fog.distanceFog.endDistance, originalDistance, fadeTime);
            }

        }
        yield break;
    }

    private void SetFogDistance(float x)
    {
        // Setter handed to DOTween, which calls it with each interpolated value.
        fog.distanceFog.endDistance = x;
    }

}
