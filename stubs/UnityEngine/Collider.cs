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

        public Rigidbody attachedRigidbody
        {
            get { return gameObject is null ? null : GetComponentInParent<Rigidbody>(); }
        }

        // World-space axis-aligned bounds of the shape; empty when the collider is disabled or inactive, as in Unity.
        public Bounds bounds
        {
            get
            {
                if (!IsLive) return new Bounds(Vector3.zero, Vector3.zero);
                return GetWorldShape().Bounds;
            }
        }

        // Closest point on the collider to position; position itself when it lies inside.
        public Vector3 ClosestPoint(Vector3 position)
        {
            return GetWorldShape().ClosestPoint(position);
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            return bounds.ClosestPoint(position);
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!IsLive) return false;
            float t;
            Vector3 n;
            if (!GetWorldShape().Cast(ray.origin, ray.direction, 0f, out t, out n) || t > maxDistance) return false;
            hitInfo = new RaycastHit(ray.origin + ray.direction * t, n, t, this);
            return true;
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

    // Mesh colliders answer as the box of their mesh's bounds.
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        internal override WorldShape GetWorldShape()
        {
            Transform t = transform;
            Mesh mesh = sharedMesh;
            if (mesh == null)
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter != null) mesh = filter.sharedMesh;
            }
            Bounds local = mesh == null ? new Bounds(Vector3.zero, Vector3.zero) : mesh.bounds;
            return WorldShape.Box(t.TransformPoint(local.center), t.rotation, Vector3.Scale(local.extents, t.lossyScale));
        }
    }
}
