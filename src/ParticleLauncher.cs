using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays a sequence of particle systems one at a time, in list order. Cinematics advance it with
/// NextParticle; a skipped cinematic jumps ahead with SetIndex first.
/// </summary>
public class ParticleLauncher : MonoBehaviour
{
    public List<ParticleSystem> particles = new List<ParticleSystem>();
    public int index = 0;

    public void SetIndex(int i)
    {
        index = i;
    }

    /// <summary>
    /// Plays the particle system at index and moves on to the next. Past the end it does nothing.
    /// </summary>
    public void NextParticle()
    {
        if (index < 0 || index >= particles.Count)
        {
            return;
        }
        if (particles[index] != null)
        {
            particles[index].Play();
        }
        index++;
    }
}
