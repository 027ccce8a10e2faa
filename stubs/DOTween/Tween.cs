// Stand-in for DOTween (DG.Tweening), written for this game's calls.
using System;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
    /// <summary>
    /// A timed animation. Time runs after the delay; each loop lasts <see cref="duration"/>. The state is the
    /// elapsed time since the delay ended, and every change of it re-applies the value for that time.
    /// </summary>
    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal bool isIndependentUpdate;
        internal bool autoKill = true;
        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool started;
        internal float delayElapsed;
        internal float elapsed;
        internal Sequence sequenceParent;
        internal TweenCallback onStart;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        /// <summary>Reads the start values (called once, when the delay has run out).</summary>
        internal abstract void Startup();

        /// <summary>Sets the targets' values for the given loop and time inside it.</summary>
        internal abstract void Apply(int loop, float position);

        /// <summary>Eased progress for a loop and time: yoyo loops run backwards, incremental loops add the loop index.</summary>
        internal float EasedProgress(int loop, float position)
        {
            float p = duration > 0f ? Math.Min(1f, Math.Max(0f, position / duration)) : 1f;
            if (loopType == LoopType.Yoyo && (loop & 1) == 1)
            {
                p = 1f - p;
            }
            float eased = EaseManager.Evaluate(easeType, p);
            if (loopType == LoopType.Incremental)
            {
                eased += loop;
            }
            return eased;
        }

        /// <summary>Advances by a frame's time: first the delay, then the tween itself.</summary>
        internal void Advance(float deltaTime)
        {
            if (!active || !isPlaying || isComplete)
            {
                return;
            }
            if (delayElapsed < delay)
            {
                delayElapsed += deltaTime;
                if (delayElapsed < delay)
                {
                    return;
                }
                deltaTime = delayElapsed - delay;
            }
            Goto(elapsed + deltaTime);
        }

        /// <summary>Moves to a time after the delay, applying the value and raising the callbacks.</summary>
        internal void Goto(float time)
        {
            if (!active)
            {
                return;
            }
            float full = FullDuration;
            if (time < 0f)
            {
                time = 0f;
            }
            if (time >= full)
            {
                if (isComplete)
                {
                    return;
                }
                time = full;
            }
            else
            {
                isComplete = false;
            }
            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
                if (!active)
                {
                    return;
                }
            }
            elapsed = time;
            bool complete = time >= full;
            int loop;
            float position;
            if (complete)
            {
                loop = loops - 1;
                position = duration;
            }
            else if (duration <= 0f)
            {
                loop = 0;
                position = 0f;
            }
            else
            {
                loop = (int)(time / duration);
                position = time - loop * duration;
            }
            Apply(loop, position);
            onUpdate?.Invoke();
            if (complete && active)
            {
                isComplete = true;
                isPlaying = false;
                onComplete?.Invoke();
                if (autoKill && sequenceParent == null)
                {
                    Kill();
                }
            }
        }

        /// <summary>Goes to the end (not for infinite loops), raising the completion.</summary>
        internal void Complete()
        {
            if (!active || loops < 0 || isComplete)
            {
                return;
            }
            delayElapsed = delay;
            Goto(FullDuration);
        }

        /// <summary>Stops the tween for good; a sequence takes its children with it.</summary>
        internal virtual void Kill()
        {
            active = false;
            isPlaying = false;
        }
    }

    /// <summary>A tween that animates one value.</summary>
    public abstract class Tweener : Tween
    {
    }
}

namespace DG.Tweening.Core
{
    /// <summary>
    /// Animates a value of type T between a start value (read from the getter when the tween starts, unless given)
    /// and an end value, or along a custom curve (shakes, paths).
    /// </summary>
    public class TweenerCore<T> : Tweener
    {
        internal DOGetter<T> getter;
        internal DOSetter<T> setter;
        internal Func<T, T, float, T> lerp;
        internal T startValue;
        internal T endValue;
        internal bool hasStartValue;
        internal Func<float, T> curve;
        internal Action onStartup;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Startup()
        {
            if (!hasStartValue)
            {
                startValue = getter();
                hasStartValue = true;
            }
            onStartup?.Invoke();
        }

        internal override void Apply(int loop, float position)
        {
            float eased = EasedProgress(loop, position);
            setter(curve != null ? curve(eased) : lerp(startValue, endValue, eased));
        }
    }
}
