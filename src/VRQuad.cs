using DG.Tweening;
using UnityEngine;

/// <summary>
/// The icon quad of an action marker. It shakes to show that a link was refused.
/// </summary>
public class VRQuad : MonoBehaviour
{
    public float shakeDuration = 0.5f;
    public float shakeStrength = 0.3f;

    /// <summary>
    /// A shake still running is finished first, so the quad always comes back to its place.
    /// </summary>
    public void DoShake()
    {
        DOTween.Kill(transform, true);
        transform.DOShakePosition(shakeDuration, shakeStrength);
    }
}
