/*
 * Plays or stops a set of particle systems together; at start all are stopped and their renderer
 * materials tinted with the normal color.
 */
using UnityEngine;

public class ParticlesTutorialScript : MonoBehaviour
{
    public Transform[] particles;
    public Color colorNormal = Color.white;
    public Color colorGood = Color.green;
    public Color colorBad = Color.red;

    void Start()
    {
        Enable(false);
        SetParticlesColor(colorNormal);
    }

    /// <summary>
    /// Every entry in particles needs a ParticleSystem; true plays every system and false stops
    /// every one.
    /// </summary>
    public void Enable(bool e)
    {
        foreach (var t in particles)
        {
            ParticleSystem p = t.GetComponent<ParticleSystem>();
            if (e)
            {
                p.Play();
                continue;
            }

            p.Stop();
        }
    }

    void SetParticlesColor(Color c)
    {
        foreach (var t in particles)
        {
            ParticleSystem p = t.GetComponent<ParticleSystem>();
            p.GetComponent<ParticleSystemRenderer>().material.color = c;
        }
    }
}
