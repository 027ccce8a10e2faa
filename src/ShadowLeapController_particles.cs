using UnityEngine;

/// <summary>
/// The shadow leap's particles: they follow the parent bone while the leap lasts and are left
/// behind at its end, where fxAtTheEnd plays them once more.
/// </summary>
public class ShadowLeapController_particles : MonoBehaviour
{
    public Transform parent;
    public bool fxAtTheEnd = false;

    ParticleSystem[] systems;
    bool following;

    void Awake()
    {
        systems = GetComponentsInChildren<ParticleSystem>(true);
    }

    void LateUpdate()
    {
        if (following && parent != null)
        {
            transform.position = parent.position;
        }
    }

    public void LL_Start()
    {
        following = true;
        if (parent != null) transform.position = parent.position;
        foreach (ParticleSystem ps in systems) ps.Play();
    }

    public void LL_end()
    {
        following = false;
        foreach (ParticleSystem ps in systems)
        {
            ps.Stop();
            if (fxAtTheEnd) ps.Emit(10);
        }
    }
}
