using UnityEngine;

/// <summary>
/// A water splash: Splashcall plays its particle systems and removes the object once the longest
/// of them has finished.
/// </summary>
public class AquaSplash : MonoBehaviour
{
    public void Splashcall()
    {
        float longest = 0f;
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
        {
            ps.Play();
            longest = Mathf.Max(longest, ps.startDelay + ps.duration + ps.startLifetime);
        }
        Destroy(gameObject, longest);
    }
}
