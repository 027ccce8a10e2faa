using DG.Tweening;
using UnityEngine;

/// <summary>
/// The light destroyer of cinematics 232c and 233: a column of light that fades in when
/// turned on and fades out, then hides, when turned off.
/// </summary>
public class LightDestroyer2 : MonoBehaviour
{
    public GameObject lightDestroyer;
    public float fadeDuration = 1f;

    MeshRenderer meshRendererLightDestroyer;

    void Awake()
    {
        meshRendererLightDestroyer = lightDestroyer.GetComponent<MeshRenderer>();
    }

    void OnDestroy()
    {
        if (meshRendererLightDestroyer)
        {
            DestroyImmediate(meshRendererLightDestroyer.material);
        }
    }

    public void TurnOn()
    {
        DOTween.Kill(this);
        lightDestroyer.SetActive(true);
        meshRendererLightDestroyer.material.DOFade(1f, fadeDuration).SetId(this);
    }

    public void TurnOff()
    {
        DOTween.Kill(this);
        meshRendererLightDestroyer.material.DOFade(0f, fadeDuration).SetId(this).OnComplete(Hide);
    }

    void Hide()
    {
        lightDestroyer.SetActive(false);
    }
}
