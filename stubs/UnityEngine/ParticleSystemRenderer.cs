// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    /// <summary>Draws a particle system's particles (here: nothing is drawn).</summary>
    public sealed class ParticleSystemRenderer : Renderer
    {
    }
}
