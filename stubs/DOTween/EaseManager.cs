// Stand-in for DOTween (DG.Tweening), written for this game's calls.
using System;

namespace DG.Tweening.Core.Easing
{
    /// <summary>Maps a linear progress (0..1) to the eased progress of each Ease.</summary>
    internal static class EaseManager
    {
        /// <summary>
        /// Back eases always use this fixed overshoot in this stub, whereas DOTween lets SetEase
        /// pass a different overshoot value.
        /// </summary>
        const float BackOvershoot = 1.70158f;
        const float HalfPi = (float)(Math.PI / 2.0);

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * HalfPi);
                case Ease.OutSine: return (float)Math.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad: return PowIn(t, 2);
                case Ease.OutQuad: return PowOut(t, 2);
                case Ease.InOutQuad: return PowInOut(t, 2);
                case Ease.InCubic: return PowIn(t, 3);
                case Ease.OutCubic: return PowOut(t, 3);
                case Ease.InOutCubic: return PowInOut(t, 3);
                case Ease.InQuart: return PowIn(t, 4);
                case Ease.OutQuart: return PowOut(t, 4);
                case Ease.InOutQuart: return PowInOut(t, 4);
                case Ease.InQuint: return PowIn(t, 5);
                case Ease.OutQuint: return PowOut(t, 5);
                case Ease.InOutQuint: return PowInOut(t, 5);
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * t - 10.0);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);
                case Ease.InOutExpo:
                    if (t <= 0f || t >= 1f)
                    {
                        return t <= 0f ? 0f : 1f;
                    }
                    return t < 0.5f
                        ? 0.5f * (float)Math.Pow(2.0, 20.0 * t - 10.0)
                        : 1f - 0.5f * (float)Math.Pow(2.0, -20.0 * t + 10.0);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(Math.Max(0.0, 1.0 - t * t));
                case Ease.OutCirc: return (float)Math.Sqrt(Math.Max(0.0, 1.0 - (t - 1.0) * (t - 1.0)));
                case Ease.InOutCirc:
                    return t < 0.5f
                        ? 0.5f * (1f - (float)Math.Sqrt(Math.Max(0.0, 1.0 - 4.0 * t * t)))
                        : 0.5f * ((float)Math.Sqrt(Math.Max(0.0, 1.0 - Math.Pow(-2.0 * t + 2.0, 2.0))) + 1f);
                case Ease.InElastic: return 1f - OutElastic(1f - t);
                case Ease.OutElastic: return OutElastic(t);
                case Ease.InOutElastic:
                    return t < 0.5f ? 0.5f * (1f - OutElastic(1f - 2f * t)) : 0.5f * OutElastic(2f * t - 1f) + 0.5f;
                case Ease.InBack: return InBack(t, BackOvershoot);
                case Ease.OutBack: return 1f - InBack(1f - t, BackOvershoot);
                case Ease.InOutBack:
                    {
                        float s = BackOvershoot * 1.525f;
                        return t < 0.5f ? 0.5f * InBack(2f * t, s) : 0.5f * (2f - InBack(2f - 2f * t, s));
                    }
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce:
                    return t < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * t)) : 0.5f * OutBounce(2f * t - 1f) + 0.5f;
                // Ease.Unset always gives OutQuad in this stub, whereas DOTween maps Unset to its
                // settable default ease, which is OutQuad unless changed.
                default: return PowOut(t, 2);
            }
        }

        static float PowIn(float t, int n)
        {
            return (float)Math.Pow(t, n);
        }

        static float PowOut(float t, int n)
        {
            return 1f - (float)Math.Pow(1f - t, n);
        }

        static float PowInOut(float t, int n)
        {
            return t < 0.5f ? 0.5f * (float)Math.Pow(2f * t, n) : 1f - 0.5f * (float)Math.Pow(2f - 2f * t, n);
        }

        static float InBack(float t, float s)
        {
            return t * t * ((s + 1f) * t - s);
        }

        // Decaying sine that overshoots around 1 with a period of 0.3 of the duration.
        static float OutElastic(float t)
        {
            if (t <= 0f || t >= 1f)
            {
                return t <= 0f ? 0f : 1f;
            }
            // The elastic period is fixed at 0.3 in this stub and amplitude is not adjustable,
            // whereas DOTween lets SetEase pass an amplitude and a period.
            const double period = 0.3;
            return (float)(Math.Pow(2.0, -10.0 * t) * Math.Sin((t - period / 4.0) * (2.0 * Math.PI) / period) + 1.0);
        }

        static float OutBounce(float t)
        {
            const float k = 7.5625f;
            if (t < 1f / 2.75f)
            {
                return k * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return k * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return k * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return k * t * t + 0.984375f;
        }
    }
}
