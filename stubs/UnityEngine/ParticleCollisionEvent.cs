// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Where a particle hit a collider.</summary>
    public struct ParticleCollisionEvent
    {
        internal Vector3 hitPoint;
        internal Vector3 hitNormal;
        internal Vector3 hitVelocity;
        internal Component hitCollider;

        public Vector3 intersection
        {
            get { return hitPoint; }
        }

        public Vector3 normal
        {
            get { return hitNormal; }
        }

        public Vector3 velocity
        {
            get { return hitVelocity; }
        }

        public Component colliderComponent
        {
            get { return hitCollider; }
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

        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            if (collisionEvents != null)
            {
                collisionEvents.Clear();
            }
            return 0;
        }
    }
}
