// Stand-in for DOTween (DG.Tweening), written for this game's calls.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Creates tweens and sequences and controls them by id or target.</summary>
    public static class DOTween
    {
        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Register(new TweenerCore<float>(getter, setter, endValue, duration, Lerps.Float));
        }

        public static TweenerCore<Color> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Register(new TweenerCore<Color>(getter, setter, endValue, duration, Lerps.Color));
        }

        /// <summary>A virtual tween: feeds the setter from startValue to endValue.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            TweenerCore<float> t = new TweenerCore<float>(null, setter, endValue, duration, Lerps.Float);
            t.startValue = startValue;
            t.hasStartValue = true;
            return Register(t);
        }

        public static DG.Tweening.Sequence Sequence()
        {
            return Register(new DG.Tweening.Sequence());
        }

        /// <summary>Kills the tweens with this id or target, completing them first if asked; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in TweenManager.Find(targetOrId))
            {
                if (complete)
                {
                    t.Complete();
                }
                if (t.active)
                {
                    t.Kill();
                }
                n++;
            }
            return n;
        }

        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (Tween t in TweenManager.Find(null))
            {
                if (complete)
                {
                    t.Complete();
                }
                if (t.active)
                {
                    t.Kill();
                }
                n++;
            }
            return n;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (Tween t in TweenManager.Find(targetOrId))
            {
                if (!alsoCheckIfIsPlaying || t.isPlaying)
                {
                    return true;
                }
            }
            return false;
        }

        public static int Pause(object targetOrId)
        {
            int n = 0;
            foreach (Tween t in TweenManager.Find(targetOrId))
            {
                if (t.isPlaying)
                {
                    t.isPlaying = false;
                    n++;
                }
            }
            return n;
        }

        public static int Play(object targetOrId)
        {
            int n = 0;
            foreach (Tween t in TweenManager.Find(targetOrId))
            {
                if (!t.isPlaying && !t.isComplete)
                {
                    t.isPlaying = true;
                    n++;
                }
            }
            return n;
        }

        /// <summary>Pre-sizing only; tweens are kept in a growing list here.</summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
        }

        internal static T Register<T>(T t) where T : Tween
        {
            TweenManager.Add(t);
            return t;
        }
    }

    /// <summary>Unclamped interpolation of the animated value types (eases may overshoot).</summary>
    internal static class Lerps
    {
        internal static float Float(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static Vector2 Vector2(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        internal static Vector3 Vector3(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        internal static Color Color(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }
}
