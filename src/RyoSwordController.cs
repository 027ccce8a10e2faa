using DG.Tweening;
using UnityEngine;

/// <summary>
/// Ryo's sword and its aura. The aura is the glow of the sword's emissive material together with
/// its aura particles; it fades in over activateTime, or over a given time when activated quickly,
/// and fades out over the given time (at once by default).
/// </summary>
public class RyoSwordController : MonoBehaviour
{
    public Renderer swordRenderer;
    public Renderer clothRenderer;
    public ParticleSystem auraParticles;

    [Header("Aura")]
    public string auraProperty = "_EmissiveExposure";
    public float auraExposure = 1f;
    public float activateTime = 2f;

    void OnDestroy()
    {
        DOTween.Kill(this);
    }

    public void ActivateAura()
    {
        SetAura(auraExposure, activateTime);
    }

    public void ActivateAuraquick(float time)
    {
        SetAura(auraExposure, time);
    }

    public void DeactivateAura(float time = 0f)
    {
        SetAura(0f, time);
    }

    void SetAura(float exposure, float time)
    {
        DOTween.Kill(this);
        if (time > 0f)
        {
            swordRenderer.material.DOFloat(exposure, auraProperty, time).SetId(this);
        }
        else
        {
            swordRenderer.material.SetFloat(auraProperty, exposure);
        }

        if (auraParticles)
        {
            if (exposure > 0f)
            {
                auraParticles.Play();
            }
            else
            {
                auraParticles.Stop();
            }
        }
    }
}
