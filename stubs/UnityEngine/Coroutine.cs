// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum WaitKind
        {
            None,
            NextFrame,
            Seconds,
            EndOfFrame,
            FixedUpdate,
            Coroutine,
            Async
        }

        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal WaitKind wait;
        internal int waitFrame;
        internal float waitUntil;
        internal Coroutine waitCoroutine;
        internal AsyncOperation waitAsync;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Action onDone;
        internal int completeFrame = int.MaxValue;
        bool finished;
        Action<AsyncOperation> completedHandlers;

        public bool isDone
        {
            get { return finished; }
        }

        public float progress
        {
            // Here progress jumps between fixed values: 0 until done while activation is allowed,
            // 0.9 while activation is held back, and 1 once done. Unity reports the load's actual
            // fraction along the way.
            get { return finished ? 1f : (allowSceneActivation ? 0f : 0.9f); }
        }

        public bool allowSceneActivation { get; set; } = true;

        internal void Complete()
        {
            if (finished)
            {
                return;
            }
            finished = true;
            if (onDone != null)
            {
                onDone();
            }
            if (completedHandlers != null)
            {
                completedHandlers(this);
            }
        }
    }
}
