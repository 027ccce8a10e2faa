using UnityEngine;

/// <summary>
/// Hikaru's light orb effect: the orb he carries explodes, and Reset brings it back when the boss
/// is initialised again.
/// </summary>
public class HikaruFXController : MonoBehaviour
{
    public GameObject orb;
    public GameObject orbExplosionPrefab;

    bool explosionStarted = false;
    GameObject orbExplosion;

    public bool ExplosionStarted()
    {
        return explosionStarted;
    }

    /// <summary>
    /// Explodes the orb at once: the explosion spawns where the orb is and the orb is hidden.
    /// </summary>
    public void ExplodeOrbFast()
    {
        explosionStarted = true;
        orbExplosion = Instantiate(orbExplosionPrefab, orb.transform.position, orb.transform.rotation) as GameObject;
        orbExplosion.tag = "Temp";
        orb.SetActive(false);
    }

    /// <summary>
    /// Removes a spawned explosion and shows the orb again.
    /// </summary>
    public void Reset()
    {
        explosionStarted = false;
        if (orbExplosion != null)
        {
            Destroy(orbExplosion);
            orbExplosion = null;
        }
        if (orb != null)
        {
            orb.SetActive(true);
        }
    }
}
