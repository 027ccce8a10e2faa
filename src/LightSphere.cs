using DG.Tweening;
using UnityEngine;

/// <summary>
/// A glowing sphere over a light rune: it fades in with its light when the rune is activated and
/// fades out when it is deactivated.
/// </summary>
public class LightSphere : MonoBehaviour
{
    public Light sphereLight;
    public MeshRenderer sphereRenderer;
    public float fadeTime = 1f;

    float originalIntensity;

    void Awake()
    {
        originalIntensity = sphereLight.intensity;
    }

    void OnDestroy()
    {
        if (sphereRenderer)
        {
            DestroyImmediate(sphereRenderer.material);
        }
    }

    public void TurnOn()
    {
        DOTween.Kill(this);
        sphereLight.DOIntensity(originalIntensity, fadeTime).SetId(this);
        sphereRenderer.material.DOFade(1f, fadeTime).SetId(this);
    }

    public void TurnOff()
    {
        DOTween.Kill(this);
        sphereLight.DOIntensity(0f, fadeTime).SetId(this);
        sphereRenderer.material.DOFade(0f, fadeTime).SetId(this);
    }
}
