// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System;

namespace UnityEngine
{
    internal enum ShapeKind
    {
        Sphere,
        Capsule,
        Box
    }

    // A collider's shape in world space: a sphere (center, radius), a capsule (segment p0-p1, radius) or an oriented box.
    internal struct WorldShape
    {
        public ShapeKind kind;
        public Vector3 center;
        public float radius;
        public Vector3 p0, p1;
        public Quaternion rotation;
        public Vector3 half;

        public static WorldShape Sphere(Vector3 c, float r)
        {
            WorldShape s = new WorldShape();
            s.kind = ShapeKind.Sphere;
            s.center = c;
            s.radius = r;
            s.p0 = c;
            s.p1 = c;
            s.rotation = Quaternion.identity;
            return s;
        }

        public static WorldShape Capsule(Vector3 a, Vector3 b, float r)
        {
            WorldShape s = new WorldShape();
            s.kind = ShapeKind.Capsule;
            s.center = (a + b) * 0.5f;
            s.radius = r;
            s.p0 = a;
            s.p1 = b;
            s.rotation = Quaternion.identity;
            return s;
        }

        public static WorldShape Box(Vector3 c, Quaternion rot, Vector3 half)
        {
            WorldShape s = new WorldShape();
            s.kind = ShapeKind.Box;
            s.center = c;
            s.rotation = rot;
            s.half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
            return s;
        }

        // Closest point of the solid shape to p (p itself when inside).
        public Vector3 ClosestPoint(Vector3 p)
        {
            switch (kind)
            {
                case ShapeKind.Sphere:
                {
                    Vector3 d = p - center;
                    float m = d.magnitude;
                    return m <= radius ? p : center + d / m * radius;
                }
                case ShapeKind.Capsule:
                {
                    Vector3 c = Geometry.ClosestOnSegment(p0, p1, p);
                    Vector3 d = p - c;
                    float m = d.magnitude;
                    return m <= radius ? p : c + d / m * radius;
                }
                default:
                {
                    Quaternion inv = Quaternion.Inverse(rotation);
                    Vector3 l = inv * (p - center);
                    l = new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
                    return center + rotation * l;
                }
            }
        }

        // Distance from the segment a-b to the solid shape (0 when they touch).
        public float SegmentDistance(Vector3 a, Vector3 b)
        {
            switch (kind)
            {
                case ShapeKind.Sphere:
                    return Math.Max(0f, (Geometry.ClosestOnSegment(a, b, center) - center).magnitude - radius);
                case ShapeKind.Capsule:
                    return Math.Max(0f, Geometry.SegmentSegmentDistance(a, b, p0, p1) - radius);
                default:
                {
                    // Distance to a convex set is convex along the segment: ternary search.
                    float lo = 0f, hi = 1f;
                    for (int i = 0; i < 60; i++)
                    {
                        float m1 = lo + (hi - lo) / 3f;
                        float m2 = hi - (hi - lo) / 3f;
                        if (BoxDistance(Vector3.LerpUnclamped(a, b, m1)) <= BoxDistance(Vector3.LerpUnclamped(a, b, m2))) hi = m2;
                        else lo = m1;
                    }
                    return BoxDistance(Vector3.LerpUnclamped(a, b, (lo + hi) * 0.5f));
                }
            }
        }

        private float BoxDistance(Vector3 p) { return (ClosestPoint(p) - p).magnitude; }

        // Sweeps a sphere of radius r from o along unit direction d; hits only when the sphere starts outside the shape.
        // t is the travelled distance, normal the surface normal at the contact.
        public bool Cast(Vector3 o, Vector3 d, float r, out float t, out Vector3 normal)
        {
            switch (kind)
            {
                case ShapeKind.Sphere:
                    return Geometry.RaySphere(o, d, center, radius + r, out t, out normal);
                case ShapeKind.Capsule:
                    return Geometry.RayCapsule(o, d, p0, p1, radius + r, out t, out normal);
                default:
                    return CastBox(o, d, r, out t, out normal);
            }
        }

        // The box grown by r is the union of three slab-grown boxes and twelve edge capsules (rounded box).
        private bool CastBox(Vector3 o, Vector3 d, float r, out float t, out Vector3 normal)
        {
            Quaternion inv = Quaternion.Inverse(rotation);
            Vector3 lo = inv * (o - center);
            Vector3 ld = inv * d;
            t = 0f;
            normal = Vector3.zero;
            if (r <= 0f)
            {
                if (!Geometry.RayAabb(lo, ld, half, out t, out normal)) return false;
                normal = rotation * normal;
                return true;
            }
            // Starting inside the grown box counts as an overlap at start: no hit.
            Vector3 cl = new Vector3(Mathf.Clamp(lo.x, -half.x, half.x), Mathf.Clamp(lo.y, -half.y, half.y), Mathf.Clamp(lo.z, -half.z, half.z));
            if ((cl - lo).sqrMagnitude <= r * r) return false;
            float best = float.PositiveInfinity;
            Vector3 bestN = Vector3.zero;
            float tt;
            Vector3 nn;
            for (int axis = 0; axis < 3; axis++)
            {
                Vector3 grown = half;
                grown[axis] += r;
                if (Geometry.RayAabb(lo, ld, grown, out tt, out nn) && tt < best)
                {
                    best = tt;
                    bestN = nn;
                }
            }
            for (int axis = 0; axis < 3; axis++)
            {
                int u = (axis + 1) % 3, v = (axis + 2) % 3;
                for (int su = -1; su <= 1; su += 2)
                {
                    for (int sv = -1; sv <= 1; sv += 2)
                    {
                        Vector3 a = Vector3.zero, b = Vector3.zero;
                        a[axis] = -half[axis];
                        b[axis] = half[axis];
                        a[u] = b[u] = su * half[u];
                        a[v] = b[v] = sv * half[v];
                        if (Geometry.RayCapsule(lo, ld, a, b, r, out tt, out nn) && tt < best)
                        {
                            best = tt;
                            bestN = nn;
                        }
                    }
                }
            }
            if (float.IsPositiveInfinity(best)) return false;
            t = best;
            normal = rotation * bestN;
            return true;
        }
    }

    internal static class Geometry
    {
        public static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float len2 = ab.sqrMagnitude;
            if (len2 < 1e-12f) return a;
            float t = Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
            return a + ab * t;
        }

        public static float SegmentSegmentDistance(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
            float s, t;
            if (a < 1e-12f && e < 1e-12f) return (p1 - p2).magnitude;
            if (a < 1e-12f)
            {
                s = 0f;
                t = Mathf.Clamp01(f / e);
            }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e < 1e-12f)
                {
                    t = 0f;
                    s = Mathf.Clamp01(-c / a);
                }
                else
                {
                    float b = Vector3.Dot(d1, d2);
                    float denom = a * e - b * b;
                    s = denom > 1e-12f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f)
                    {
                        t = 0f;
                        s = Mathf.Clamp01(-c / a);
                    }
                    else if (t > 1f)
                    {
                        t = 1f;
                        s = Mathf.Clamp01((b - c) / a);
                    }
                }
            }
            return ((p1 + d1 * s) - (p2 + d2 * t)).magnitude;
        }

        public static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d);
            float cc = Vector3.Dot(m, m) - r * r;
            if (cc <= 0f) return false;
            if (b > 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            t = -b - (float)Math.Sqrt(disc);
            if (t < 0f) t = 0f;
            normal = r > 0f ? (o + d * t - c) / r : -d;
            return true;
        }

        public static bool RayCapsule(Vector3 o, Vector3 d, Vector3 p0, Vector3 p1, float r, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            if ((ClosestOnSegment(p0, p1, o) - o).sqrMagnitude <= r * r) return false;
            Vector3 axis = p1 - p0;
            float len = axis.magnitude;
            float best = float.PositiveInfinity;
            Vector3 bestN = Vector3.zero;
            if (len > 1e-6f)
            {
                Vector3 ua = axis / len;
                Vector3 m = o - p0;
                Vector3 dp = d - ua * Vector3.Dot(d, ua);
                Vector3 mp = m - ua * Vector3.Dot(m, ua);
                float A = Vector3.Dot(dp, dp);
                float B = 2f * Vector3.Dot(mp, dp);
                float C = Vector3.Dot(mp, mp) - r * r;
                if (A > 1e-12f)
                {
                    float disc = B * B - 4f * A * C;
                    if (disc >= 0f)
                    {
                        float tc = (-B - (float)Math.Sqrt(disc)) / (2f * A);
                        if (tc >= 0f)
                        {
                            float s = Vector3.Dot(m + d * tc, ua);
                            if (s >= 0f && s <= len)
                            {
                                best = tc;
                                bestN = (mp + dp * tc).normalized;
                            }
                        }
                    }
                }
            }
            float ts;
            Vector3 ns;
            if (RaySphere(o, d, p0, r, out ts, out ns) && ts < best)
            {
                best = ts;
                bestN = ns;
            }
            if (RaySphere(o, d, p1, r, out ts, out ns) && ts < best)
            {
                best = ts;
                bestN = ns;
            }
            if (float.IsPositiveInfinity(best)) return false;
            t = best;
            normal = bestN;
            return true;
        }

        // Ray against an axis-aligned box centred at the origin; no hit when the ray starts inside.
        public static bool RayAabb(Vector3 o, Vector3 d, Vector3 half, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            int enterAxis = -1;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                if (o[i] < -half[i] || o[i] > half[i]) inside = false;
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < -half[i] || o[i] > half[i]) return false;
                    continue;
                }
                float t1 = (-half[i] - o[i]) / d[i];
                float t2 = (half[i] - o[i]) / d[i];
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    enterAxis = i;
                }
                if (t2 < tExit) tExit = t2;
            }
            if (inside || enterAxis < 0 || tEnter > tExit || tEnter < 0f) return false;
            t = tEnter;
            Vector3 n = Vector3.zero;
            n[enterAxis] = d[enterAxis] > 0f ? -1f : 1f;
            normal = n;
            return true;
        }
    }
}
