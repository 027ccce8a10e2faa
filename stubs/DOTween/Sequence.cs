// Stand-in for DOTween (DG.Tweening), written for this game's calls.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    /// <summary>A timeline of tweens and intervals played as one tween (linear ease by default).</summary>
    public sealed class Sequence : Tween
    {
        struct Item
        {
            internal float at;
            internal Tween tween;
        }

        readonly List<Item> items = new List<Item>();

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        /// <summary>Adds a tween at the end of the timeline.</summary>
        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        /// <summary>Adds a pause at the end of the timeline.</summary>
        public Sequence AppendInterval(float interval)
        {
            duration += Math.Max(0f, interval);
            return this;
        }

        /// <summary>Adds a tween at a given time of the timeline; it stops being updated on its own.</summary>
        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null || t == this)
            {
                return this;
            }
            t.sequenceParent = this;
            TweenManager.Remove(t);
            items.Add(new Item { at = atPosition, tween = t });
            float end = atPosition + t.delay + (t.loops < 0 ? t.duration : t.FullDuration);
            if (end > duration)
            {
                duration = end;
            }
            return this;
        }

        internal override void Startup()
        {
        }

        internal override void Apply(int loop, float position)
        {
            float time = EasedProgress(loop, position) * duration;
            for (int i = 0; i < items.Count; i++)
            {
                Tween child = items[i].tween;
                float local = time - items[i].at - child.delay;
                if (local < 0f && !child.started)
                {
                    continue;
                }
                child.delayElapsed = child.delay;
                child.isPlaying = true;
                child.Goto(Math.Min(local, child.FullDuration));
            }
        }

        internal override void Kill()
        {
            base.Kill();
            foreach (Item item in items)
            {
                item.tween.Kill();
            }
        }
    }
}
