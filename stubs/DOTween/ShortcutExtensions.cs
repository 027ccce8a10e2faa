// Stand-in for DOTween (DG.Tweening), written for this game's calls.
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>The DO... shortcuts: tweens bound to a component's or material's property, with it as target.</summary>
    public static class ShortcutExtensions
    {
        // ---- Transform ----

        public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.position, v => target.position = Snap(v, snapping), endValue, duration, Lerps.Vector3);
        }

        public static TweenerCore<float> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.position.y, y =>
            {
                Vector3 p = target.position;
                target.position = new Vector3(p.x, snapping ? (float)Math.Round(y) : y, p.z);
            }, endValue, duration, Lerps.Float);
        }

        public static TweenerCore<Vector3> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration, Lerps.Vector3);
        }

        public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, Lerps.Vector3);
        }

        public static TweenerCore<float> DOScaleX(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localScale.x, x =>
            {
                Vector3 s = target.localScale;
                target.localScale = new Vector3(x, s.y, s.z);
            }, endValue, duration, Lerps.Float);
        }

        public static TweenerCore<float> DOScaleZ(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localScale.z, z =>
            {
                Vector3 s = target.localScale;
                target.localScale = new Vector3(s.x, s.y, z);
            }, endValue, duration, Lerps.Float);
        }

        /// <summary>Rotates to the given euler angles the short way round on each axis.</summary>
        public static TweenerCore<Vector3> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            TweenerCore<Vector3> t = Make(target, () => target.rotation.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration, Lerps.Vector3);
            t.onStartup = () => t.endValue = ShortestEuler(t.startValue, endValue);
            return t;
        }

        /// <summary>Turns to face a point; with an axis constraint only that euler axis turns.</summary>
        public static TweenerCore<Vector3> DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
        {
            TweenerCore<Vector3> t = Make(target, () => target.rotation.eulerAngles, v => target.rotation = Quaternion.Euler(v), towards, duration, Lerps.Vector3);
            t.onStartup = () =>
            {
                Vector3 dir = towards - target.position;
                Vector3 end = t.startValue;
                if (dir.sqrMagnitude > 0f)
                {
                    Vector3 look = Quaternion.LookRotation(dir, up ?? Vector3.up).eulerAngles;
                    end = new Vector3(
                        Keep(axisConstraint, AxisConstraint.X) ? look.x : t.startValue.x,
                        Keep(axisConstraint, AxisConstraint.Y) ? look.y : t.startValue.y,
                        axisConstraint == AxisConstraint.None ? look.z : t.startValue.z);
                }
                t.endValue = ShortestEuler(t.startValue, end);
            };
            return t;
        }

        public static TweenerCore<Vector3> DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return DOShakePosition(target, duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);
        }

        /// <summary>Shakes the local position through random offsets (vibrato per second), back to the start at the end.</summary>
        public static TweenerCore<Vector3> DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            TweenerCore<Vector3> t = Make(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), Vector3.zero, duration, Lerps.Vector3);
            int count = Math.Max(2, (int)(vibrato * duration));
            Vector3[] offsets = new Vector3[count + 1];
            Vector3 dir = UnityEngine.Random.onUnitSphere;
            float spread = Mathf.Clamp(randomness, 0f, 180f) / 180f;
            for (int i = 1; i < count; i++)
            {
                dir = (-dir + UnityEngine.Random.insideUnitSphere * (2f * spread)).normalized;
                float fade = fadeOut ? 1f - (float)i / count : 1f;
                offsets[i] = Vector3.Scale(dir, strength) * fade;
            }
            t.easeType = Ease.Linear;
            t.curve = e =>
            {
                float f = Mathf.Clamp01(e) * count;
                int i = Math.Min(count - 1, (int)f);
                return t.startValue + Lerps.Vector3(offsets[i], offsets[i + 1], f - i);
            };
            return t;
        }

        /// <summary>Moves through the waypoints (from the current position), straight or on a Catmull-Rom curve.</summary>
        public static PathTweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // pathMode and gizmoColor are ignored in this stub, whereas in DOTween they set the
            // path's orientation mode and the colour of its editor gizmo.
            PathTweener t = new PathTweener(target, path, duration, pathType, resolution);
            t.target = target;
            return DOTween.Register(t);
        }

        // ---- Light, Material, UI ----

        public static TweenerCore<float> DOIntensity(this Light target, float endValue, float duration)
        {
            return Make(target, () => target.intensity, v => target.intensity = v, endValue, duration, Lerps.Float);
        }

        public static TweenerCore<float> DOFade(this Material target, float endValue, float duration)
        {
            return Make(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration, Lerps.Float);
        }

        public static TweenerCore<float> DOFade(this Material target, float endValue, string property, float duration)
        {
            return Make(target, () => target.GetColor(property).a, a => target.SetColor(property, WithAlpha(target.GetColor(property), a)), endValue, duration, Lerps.Float);
        }

        public static TweenerCore<Color> DOColor(this Material target, Color endValue, string property, float duration)
        {
            return Make(target, () => target.GetColor(property), c => target.SetColor(property, c), endValue, duration, Lerps.Color);
        }

        public static TweenerCore<float> DOFloat(this Material target, float endValue, string property, float duration)
        {
            return Make(target, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration, Lerps.Float);
        }

        public static TweenerCore<Vector2> DOOffset(this Material target, Vector2 endValue, string property, float duration)
        {
            return Make(target, () => target.GetTextureOffset(property), v => target.SetTextureOffset(property, v), endValue, duration, Lerps.Vector2);
        }

        /// <summary>Fades an Image, a Text or a TextMeshPro text (any Graphic).</summary>
        public static TweenerCore<float> DOFade(this Graphic target, float endValue, float duration)
        {
            return Make(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration, Lerps.Float);
        }

        public static TweenerCore<Color> DOColor(this Graphic target, Color endValue, float duration)
        {
            return Make(target, () => target.color, c => target.color = c, endValue, duration, Lerps.Color);
        }

        public static TweenerCore<float> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Make(target, () => target.alpha, a => target.alpha = a, endValue, duration, Lerps.Float);
        }

        // ---- helpers ----

        static TweenerCore<T> Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            TweenerCore<T> t = new TweenerCore<T>(getter, setter, endValue, duration, lerp);
            t.target = target;
            return DOTween.Register(t);
        }

        static Color WithAlpha(Color c, float a)
        {
            return new Color(c.r, c.g, c.b, a);
        }

        static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
        }

        static bool Keep(AxisConstraint constraint, AxisConstraint axis)
        {
            return constraint == AxisConstraint.None || (constraint & axis) != 0;
        }

        internal static Vector3 ShortestEuler(Vector3 from, Vector3 to)
        {
            return new Vector3(from.x + Mathf.DeltaAngle(from.x, to.x), from.y + Mathf.DeltaAngle(from.y, to.y), from.z + Mathf.DeltaAngle(from.z, to.z));
        }
    }
}
