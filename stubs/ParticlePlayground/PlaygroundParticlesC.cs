// Stand-in for Particle Playground (ParticlePlayground), written for this game's calls.
using UnityEngine;

namespace ParticlePlayground
{
    /// <summary>
    /// A Playground particle system: it keeps its emission state and settings; no particle is
    /// simulated or drawn.
    /// </summary>
    public class PlaygroundParticlesC : MonoBehaviour
    {
        public bool emit = true;
        public int particleCount = 30;
        /// <summary>How many particles are hidden (masked), 0 up to particleCount.</summary>
        public int particleMask;
        public Gradient lifetimeColor = new Gradient();
        public Transform sourceTransform;
        public Vector3 overflowOffset;

        public void Emit(bool setEmission)
        {
            emit = setEmission;
        }

        /// <summary>(Re)initialises the system for its current particle count.</summary>
        public void Start()
        {
            if (sourceTransform == null)
            {
                sourceTransform = transform;
            }
            ClampMask();
        }

        internal void ClampMask()
        {
            if (particleCount < 0)
            {
                particleCount = 0;
            }
            particleMask = Mathf.Clamp(particleMask, 0, particleCount);
        }
    }

    /// <summary>The Playground manager's static calls.</summary>
    public class PlaygroundC : MonoBehaviour
    {
        public static void SetParticleCount(PlaygroundParticlesC playgroundParticles, int amount)
        {
            if (playgroundParticles == null)
            {
                return;
            }
            playgroundParticles.particleCount = amount;
            playgroundParticles.ClampMask();
        }
    }
}
