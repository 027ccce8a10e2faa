// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    /// <summary>Where a particle hit a collider.</summary>
    public struct ParticleCollisionEvent
    {
        internal Vector3 hitPoint;
        internal Vector3 hitNormal;

        public Vector3 intersection
        {
            get { return hitPoint; }
        }

        public Vector3 normal
        {
            get { return hitNormal; }
        }
    }

    /// <summary>Collision queries on particle systems. Nothing is simulated, so no particle ever
    /// collides and there are no events to hand out.</summary>
    public static class ParticlePhysicsExtensions
    {
        public static int GetSafeCollisionEventSize(this ParticleSystem ps)
        {
            return 0;
        }

        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, ParticleCollisionEvent[] collisionEvents)
        {
            return 0;
        }
    }
}
