// Stand-in for DOTween (DG.Tweening), written for this game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    /// <summary>
    /// DOPath's tween: moves a transform along its waypoints at constant speed (by arc length), optionally
    /// facing a point a little ahead on the path.
    /// </summary>
    public sealed class PathTweener : TweenerCore<Vector3>
    {
        readonly Transform transform;
        readonly Vector3[] waypoints;
        readonly PathType pathType;
        readonly int resolution;
        readonly List<Vector3> samples = new List<Vector3>();
        readonly List<float> lengths = new List<float>();
        AxisConstraint lockPosition;
        AxisConstraint lockRotation;
        float lookAhead = -1f;

        internal PathTweener(Transform transform, Vector3[] waypoints, float duration, PathType pathType, int resolution)
            : base(() => transform.position, null, Vector3.zero, duration, Lerps.Vector3)
        {
            this.transform = transform;
            this.waypoints = waypoints ?? new Vector3[0];
            this.pathType = pathType;
            this.resolution = Math.Max(1, resolution);
            onStartup = Build;
        }

        /// <summary>Position axes to leave untouched, and rotation axes to leave untouched when looking ahead.</summary>
        public PathTweener SetOptions(AxisConstraint lockPosition, AxisConstraint lockRotation = AxisConstraint.None)
        {
            this.lockPosition = lockPosition;
            this.lockRotation = lockRotation;
            return this;
        }

        /// <summary>Makes the transform face the point lookAhead (0..1 of the path) further on.</summary>
        public PathTweener SetLookAt(float lookAhead, Vector3? forwardDirection = null, Vector3? up = null)
        {
            // forwardDirection and up are ignored in this stub, whereas DOTween uses them to
            // orient the transform along the path.
            this.lookAhead = Mathf.Clamp01(lookAhead);
            return this;
        }

        void Build()
        {
            List<Vector3> points = new List<Vector3> { startValue };
            points.AddRange(waypoints);
            samples.Clear();
            lengths.Clear();
            samples.Add(points[0]);
            for (int i = 0; i < points.Count - 1; i++)
            {
                if (pathType == PathType.CatmullRom)
                {
                    Vector3 p0 = points[Math.Max(0, i - 1)];
                    Vector3 p3 = points[Math.Min(points.Count - 1, i + 2)];
                    for (int s = 1; s <= resolution; s++)
                    {
                        samples.Add(CatmullRom(p0, points[i], points[i + 1], p3, (float)s / resolution));
                    }
                }
                else
                {
                    samples.Add(points[i + 1]);
                }
            }
            float total = 0f;
            lengths.Add(0f);
            for (int i = 1; i < samples.Count; i++)
            {
                total += Vector3.Distance(samples[i - 1], samples[i]);
                lengths.Add(total);
            }
            endValue = samples[samples.Count - 1];
        }

        static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float t2 = t * t;
            float t3 = t2 * t;
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }

        Vector3 PointAt(float progress)
        {
            float total = lengths[lengths.Count - 1];
            if (samples.Count == 1 || total <= 0f)
            {
                return samples[samples.Count - 1];
            }
            float d = Mathf.Clamp01(progress) * total;
            int i = 1;
            while (i < lengths.Count - 1 && lengths[i] < d)
            {
                i++;
            }
            float segment = lengths[i] - lengths[i - 1];
            float f = segment > 0f ? (d - lengths[i - 1]) / segment : 1f;
            return Lerps.Vector3(samples[i - 1], samples[i], f);
        }

        internal override void Apply(int loop, float position)
        {
            float progress = Mathf.Clamp01(EasedProgress(loop, position));
            Vector3 p = PointAt(progress);
            Vector3 current = transform.position;
            // Z is always written, both here and in the rotation below, because this stub's
            // AxisConstraint has no Z flag, so Z position and Z rotation can never be locked as
            // they can in DOTween.
            transform.position = new Vector3(
                (lockPosition & AxisConstraint.X) != 0 ? current.x : p.x,
                (lockPosition & AxisConstraint.Y) != 0 ? current.y : p.y,
                p.z);
            if (lookAhead < 0f || samples.Count < 2)
            {
                return;
            }
            Vector3 ahead = PointAt(Math.Min(1f, progress + lookAhead));
            Vector3 dir = ahead - p;
            if (dir.sqrMagnitude < 1e-8f)
            {
                dir = samples[samples.Count - 1] - samples[samples.Count - 2];
            }
            if (dir.sqrMagnitude < 1e-8f)
            {
                return;
            }
            Vector3 look = Quaternion.LookRotation(dir).eulerAngles;
            Vector3 now = transform.rotation.eulerAngles;
            transform.rotation = Quaternion.Euler(
                (lockRotation & AxisConstraint.X) != 0 ? now.x : look.x,
                (lockRotation & AxisConstraint.Y) != 0 ? now.y : look.y,
                look.z);
        }
    }
}
