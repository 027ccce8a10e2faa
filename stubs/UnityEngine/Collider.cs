// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System;

namespace UnityEngine
{
    // Base of the colliders: its world shape comes from the transform; physics queries read it, nothing is simulated.
    public class Collider : Component
    {
        private bool m_Enabled = true;
        private bool m_IsTrigger;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        internal bool IsLive
        {
            get
            {
                if (destroyed || owner is null || owner.destroyed) return false;
                return m_Enabled && owner.activeInHierarchy;
            }
        }

        internal virtual WorldShape GetWorldShape()
        {
            Transform t = transform;
            return WorldShape.Box(t == null ? Vector3.zero : t.position, t == null ? Quaternion.identity : t.rotation, Vector3.zero);
        }

        internal static float MaxAbs(float a, float b)
        {
            return Math.Max(Math.Abs(a), Math.Abs(b));
        }

        internal static WorldShape CapsuleShape(Transform t, Vector3 center, float radius, float height, int direction)
        {
            Vector3 s = t.lossyScale;
            float axisScale, radiusScale;
            Vector3 localAxis;
            switch (direction)
            {
                case 0:
                    axisScale = Math.Abs(s.x);
                    radiusScale = MaxAbs(s.y, s.z);
                    localAxis = Vector3.right;
                    break;
                case 2:
                    axisScale = Math.Abs(s.z);
                    radiusScale = MaxAbs(s.x, s.y);
                    localAxis = Vector3.forward;
                    break;
                default:
                    axisScale = Math.Abs(s.y);
                    radiusScale = MaxAbs(s.x, s.z);
                    localAxis = Vector3.up;
                    break;
            }
            float r = Math.Abs(radius) * radiusScale;
            float halfHeight = Math.Max(Math.Abs(height) * axisScale * 0.5f, r);
            Vector3 c = t.TransformPoint(center);
            Vector3 axis = (t.rotation * localAxis).normalized;
            float seg = halfHeight - r;
            return WorldShape.Capsule(c - axis * seg, c + axis * seg, r);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override WorldShape GetWorldShape()
        {
            Transform t = transform;
            return WorldShape.Box(t.TransformPoint(center), t.rotation, Vector3.Scale(size * 0.5f, t.lossyScale));
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override WorldShape GetWorldShape()
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            float scale = Math.Max(Math.Abs(s.x), MaxAbs(s.y, s.z));
            return WorldShape.Sphere(t.TransformPoint(center), Math.Abs(radius) * scale);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        // 0 = X, 1 = Y, 2 = Z.
        public int direction { get; set; } = 1;

        internal override WorldShape GetWorldShape()
        {
            return CapsuleShape(transform, center, radius, height, direction);
        }
    }
}
