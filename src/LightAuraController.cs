using UnityEngine;

/// <summary>
/// The light aura of a warrior's sword: the particle systems below this object play while the
/// sword is lit and stop when it goes out.
/// </summary>
public class LightAuraController : MonoBehaviour
{
    public void LightSword()
    {
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
        {
            ps.Play();
        }
    }

    public void UnLightSword()
    {
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
        {
            ps.Stop();
        }
    }
}
