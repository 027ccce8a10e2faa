// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
namespace UnityEngine
{
    // Keeps its values; forces change the velocity at once (no simulation integrates it over frames).
    public class Rigidbody : Component
    {
        private float m_Mass = 1f;

        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            velocity = ApplyConstraints(velocity + VelocityChange(force, mode), RigidbodyConstraints.FreezePositionX, RigidbodyConstraints.FreezePositionY, RigidbodyConstraints.FreezePositionZ);
        }

        // Pushes away from the explosion, stronger nearer it (linear falloff to zero at the radius; radius 0 = no falloff);
        // upwardsModifier lowers the explosion point so the push lifts.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            Vector3 bodyPos = transform.position;
            float distance = (bodyPos - explosionPosition).magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            Vector3 origin = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 dir = (bodyPos - origin).normalized;
            if (dir == Vector3.zero) dir = Vector3.up;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce(dir * (explosionForce * falloff), mode);
        }

        private Vector3 VelocityChange(Vector3 f, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Impulse: return f / m_Mass;
                case ForceMode.VelocityChange: return f;
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                default: return f / m_Mass * Time.fixedDeltaTime;
            }
        }

        private Vector3 ApplyConstraints(Vector3 v, RigidbodyConstraints fx, RigidbodyConstraints fy, RigidbodyConstraints fz)
        {
            RigidbodyConstraints c = constraints;
            if ((c & fx) != 0) v.x = 0f;
            if ((c & fy) != 0) v.y = 0f;
            if ((c & fz) != 0) v.z = 0f;
            return v;
        }
    }
}
