// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Finds and calls Unity messages (Update, SendMessage targets...) by name on any access level and any return type.
    internal static class Messages
    {
        internal static readonly object[] NoArgs = new object[0];

        static readonly Dictionary<(Type, string), List<MethodInfo>> cache = new Dictionary<(Type, string), List<MethodInfo>>();

        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static List<MethodInfo> Candidates(Type type, string name)
        {
            List<MethodInfo> list;
            if (cache.TryGetValue((type, name), out list))
            {
                return list;
            }
            list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1)
                    {
                        continue;
                    }
                    bool hidden = false;
                    foreach (MethodInfo known in list)
                    {
                        if (SameParameters(known, m))
                        {
                            hidden = true;
                            break;
                        }
                    }
                    if (!hidden)
                    {
                        list.Add(m);
                    }
                }
            }
            cache[(type, name)] = list;
            return list;
        }

        static bool SameParameters(MethodInfo a, MethodInfo b)
        {
            ParameterInfo[] pa = a.GetParameters();
            ParameterInfo[] pb = b.GetParameters();
            if (pa.Length != pb.Length)
            {
                return false;
            }
            for (int i = 0; i < pa.Length; i++)
            {
                if (pa[i].ParameterType != pb[i].ParameterType)
                {
                    return false;
                }
            }
            return true;
        }

        internal static bool Has(object target, string name)
        {
            return Candidates(target.GetType(), name).Count > 0;
        }

        static MethodInfo Pick(Type type, string name, object[] args, out object[] callArgs)
        {
            List<MethodInfo> list = Candidates(type, name);
            callArgs = NoArgs;
            if (args.Length == 1)
            {
                object value = args[0];
                foreach (MethodInfo m in list)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1)
                    {
                        Type pt = ps[0].ParameterType;
                        if (value == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(value))
                        {
                            callArgs = args;
                            return m;
                        }
                    }
                }
            }
            foreach (MethodInfo m in list)
            {
                if (m.GetParameters().Length == 0)
                {
                    return m;
                }
            }
            if (args.Length == 0)
            {
                foreach (MethodInfo m in list)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && ps[0].IsOptional)
                    {
                        callArgs = new object[] { ps[0].DefaultValue };
                        return m;
                    }
                }
            }
            return null;
        }

        // Calls the message if the target has it. Exceptions thrown by the receiver are logged (as the engine does),
        // unless rethrow is set. Returns the method's return value (null for void or when not found).
        internal static object Invoke(object target, string name, object[] args, bool rethrow)
        {
            bool found;
            return Invoke(target, name, args, rethrow, out found);
        }

        internal static object Invoke(object target, string name, object[] args, bool rethrow, out bool found)
        {
            object[] callArgs;
            MethodInfo m = Pick(target.GetType(), name, args, out callArgs);
            found = m != null;
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(target, callArgs);
            }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException ?? e;
                if (rethrow)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(inner).Throw();
                }
                Debug.LogException(inner, target as Object);
                return null;
            }
        }

        // Engine message: called, a returned IEnumerator runs as a coroutine (e.g. IEnumerator Start()).
        internal static void Send(MonoBehaviour target, string name)
        {
            if (!Has(target, name))
            {
                return;
            }
            object result = Invoke(target, name, NoArgs, false);
            System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
            if (routine != null && !target.destroyed && target.gameObject.activeInHierarchy)
            {
                PlayerLoopDriver.StartCoroutine(target, routine, null);
            }
        }
    }
}
