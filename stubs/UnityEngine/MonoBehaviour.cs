// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;

        public static void print(object message)
        {
            Debug.Log(message);
        }
        internal bool started;
        internal bool enableCalled;

        internal override void OnEnabledChanged()
        {
            PlayerLoopDriver.BehaviourEnabledChanged(this);
        }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return PlayerLoopDriver.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result = value == null
                ? Messages.Invoke(this, methodName, Messages.NoArgs, true)
                : Messages.Invoke(this, methodName, new object[] { value }, true);
            IEnumerator routine = result as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return PlayerLoopDriver.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            PlayerLoopDriver.StopCoroutines(this, routine, null, null);
        }

        public void StopCoroutine(Coroutine routine)
        {
            PlayerLoopDriver.StopCoroutines(this, null, routine, null);
        }

        public void StopCoroutine(string methodName)
        {
            PlayerLoopDriver.StopCoroutines(this, null, null, methodName);
        }

        public void StopAllCoroutines()
        {
            PlayerLoopDriver.StopAllCoroutines(this);
        }

        // ---- invokes ----

        public void Invoke(string methodName, float time)
        {
            PlayerLoopDriver.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            PlayerLoopDriver.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            PlayerLoopDriver.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            PlayerLoopDriver.CancelInvokes(this, methodName);
        }
    }
}
