using System.Collections;
using UnityEngine;

/// <summary>
/// The blood decal of a stealth kill, projected below the blood particles. It stays off until a
/// projection is started; the decal then grows to its size. delay is when the blood particles
/// start, and a projection waits for it on top of its own delay.
/// </summary>
[RequireComponent(typeof(Projector))]
public class BloodProjector : MonoBehaviour
{
    public float delay = 0f;
    /// <summary>
    /// Seconds the decal takes to grow to its size.
    /// </summary>
    public float growTime = 0.5f;

    Projector projector;

    void Awake()
    {
        projector = GetComponent<Projector>();
        projector.enabled = false;
    }

    public void StartProjection(float delay, float size)
    {
        StartCoroutine(Project(this.delay + delay, size));
    }

    IEnumerator Project(float wait, float size)
    {
        yield return new WaitForSeconds(wait);
        projector.orthographicSize = 0f;
        projector.enabled = true;
        float t = 0f;
        while (t < growTime)
        {
            t += Time.deltaTime;
            projector.orthographicSize = size * Mathf.Clamp01(t / growTime);
            yield return null;
        }
        projector.orthographicSize = size;
    }
}
