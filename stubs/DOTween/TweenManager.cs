// Stand-in for DOTween (DG.Tweening), written for this game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    /// <summary>Keeps the running tweens and advances them each frame from the hidden "[DOTween]" object.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent component;

        internal static void Add(Tween t)
        {
            if (component == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                component = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        /// <summary>The live top-level tweens whose id or target is the given object (all of them for null).</summary>
        internal static List<Tween> Find(object targetOrId)
        {
            List<Tween> found = new List<Tween>();
            foreach (Tween t in tweens)
            {
                if (t.active && (targetOrId == null || Equals(t.id, targetOrId) || Equals(t.target, targetOrId)))
                {
                    found.Add(t);
                }
            }
            return found;
        }

        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.sequenceParent != null)
                {
                    continue;
                }
                UnityEngine.Object unityTarget = t.target as UnityEngine.Object;
                if (!ReferenceEquals(unityTarget, null) && unityTarget == null)
                {
                    t.Kill();
                    continue;
                }
                try
                {
                    t.Advance(t.isIndependentUpdate ? unscaledDeltaTime : deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogError("DOTween: a tween was killed because its update failed: " + e);
                    t.Kill();
                }
            }
            tweens.RemoveAll(t => !t.active || t.sequenceParent != null);
        }

        internal static void Clear()
        {
            foreach (Tween t in tweens)
            {
                t.active = false;
                t.isPlaying = false;
            }
            tweens.Clear();
        }
    }

    /// <summary>The hidden object that ties the tweens to the player loop.</summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            // This stub drives every tween from Update alone, so all of them follow Update timing,
            // unlike DOTween, which can also run tweens in LateUpdate or FixedUpdate.
            TweenManager.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }

        void OnDestroy()
        {
            TweenManager.Clear();
        }
    }
}
