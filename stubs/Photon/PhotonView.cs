// Stand-in for Photon PUN (global namespace), written for this game's calls.
// RPCs are delivered on this machine only: to the view's own GameObject, when the target includes
// the local player (All*, MasterClient while the local player is master, or the local player itself).
// "Others" never reaches anyone, since the local network has no other player. Outside a room
// (and not in offline mode) no RPC is sent at all.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

public class PhotonView : UnityEngine.MonoBehaviour
{
    /// <summary>View ids per owner: ownerId * MaxViewIds + n (n from 1); scene views have owner 0.</summary>
    internal const int MaxViewIds = 1000;

    private static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();

    private int id;

    /// <summary>The network id. Setting it registers the view for Find.</summary>
    public int viewID
    {
        get { return id; }
        set
        {
            PhotonView registered;
            if (id != 0 && views.TryGetValue(id, out registered) && ReferenceEquals(registered, this))
            {
                views.Remove(id);
            }
            id = value;
            if (id != 0)
            {
                views[id] = this;
            }
        }
    }

    /// <summary>The actor number of the owner; 0 for a scene object (owned by the room's master).</summary>
    public int ownerId
    {
        get { return id / MaxViewIds; }
    }

    /// <summary>
    /// Whether the local player controls this object: it owns it, or it is a scene object and the
    /// local player is the master client, or the network runs in offline mode.
    /// </summary>
    public bool isMine
    {
        get
        {
            if (PhotonNetwork.offlineMode)
            {
                return true;
            }
            int owner = ownerId;
            if (owner == 0)
            {
                return PhotonNetwork.isMasterClient;
            }
            return owner == PhotonNetwork.player.ID;
        }
    }

    public static PhotonView Find(int viewID)
    {
        PhotonView view;
        if (!views.TryGetValue(viewID, out view))
        {
            return null;
        }
        if (view == null)
        {
            views.Remove(viewID);
            return null;
        }
        return view;
    }

    public static PhotonView Get(UnityEngine.Component component)
    {
        return component == null ? null : component.GetComponent<PhotonView>();
    }

    internal static bool IsUsed(int viewID)
    {
        return Find(viewID) != null;
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!CanSend(methodName))
        {
            return;
        }
        bool reachesLocal;
        switch (target)
        {
            case PhotonTargets.All:
            case PhotonTargets.AllBuffered:
            case PhotonTargets.AllViaServer:
            case PhotonTargets.AllBufferedViaServer:
                reachesLocal = true;
                break;
            case PhotonTargets.MasterClient:
                reachesLocal = PhotonNetwork.isMasterClient;
                break;
            default:
                reachesLocal = false;
                break;
        }
        if (reachesLocal)
        {
            Execute(methodName, parameters);
        }
    }

    private bool CanSend(string methodName)
    {
        if (PhotonNetwork.room == null && !PhotonNetwork.offlineMode)
        {
            UnityEngine.Debug.LogWarning("PhotonView.RPC '" + methodName + "' was not sent: not in a room.");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Calls the [PunRPC] method of that name on every component of this GameObject that has one
    /// taking these arguments (a last PhotonMessageInfo parameter is filled in).
    /// </summary>
    private void Execute(string methodName, object[] parameters)
    {
        if (parameters == null)
        {
            parameters = new object[0];
        }
        bool named = false;
        bool called = false;
        PhotonMessageInfo info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.Clock, this);
        foreach (UnityEngine.MonoBehaviour behaviour in GetComponents<UnityEngine.MonoBehaviour>())
        {
            if (behaviour == null)
            {
                continue;
            }
            for (Type type = behaviour.GetType(); type != null && type != typeof(UnityEngine.MonoBehaviour); type = type.BaseType)
            {
                MethodInfo match = null;
                object[] callArgs = null;
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != methodName || !Attribute.IsDefined(method, typeof(PunRPC), true))
                    {
                        continue;
                    }
                    named = true;
                    callArgs = Arguments(method.GetParameters(), parameters, info);
                    if (callArgs != null)
                    {
                        match = method;
                        break;
                    }
                }
                if (match == null)
                {
                    continue;
                }
                called = true;
                try
                {
                    match.Invoke(behaviour, callArgs);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                }
                break;
            }
        }
        if (!called)
        {
            if (named)
            {
                UnityEngine.Debug.LogError("PhotonView " + id + ": the [PunRPC] method '" + methodName + "' does not take the " + parameters.Length + " argument(s) sent.");
            }
            else
            {
                UnityEngine.Debug.LogError("PhotonView " + id + ": no method '" + methodName + "' marked [PunRPC] on '" + gameObject.name + "'.");
            }
        }
    }

    private static object[] Arguments(ParameterInfo[] ps, object[] args, PhotonMessageInfo info)
    {
        bool withInfo = ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo);
        if (ps.Length != args.Length && !withInfo)
        {
            return null;
        }
        for (int i = 0; i < args.Length; i++)
        {
            Type t = ps[i].ParameterType;
            if (args[i] == null)
            {
                if (t.IsValueType && Nullable.GetUnderlyingType(t) == null)
                {
                    return null;
                }
            }
            else if (!t.IsInstanceOfType(args[i]))
            {
                return null;
            }
        }
        if (!withInfo)
        {
            return args;
        }
        object[] full = new object[ps.Length];
        Array.Copy(args, full, args.Length);
        full[args.Length] = info;
        return full;
    }

    private void OnDestroy()
    {
        PhotonView registered;
        if (id != 0 && views.TryGetValue(id, out registered) && ReferenceEquals(registered, this))
        {
            views.Remove(id);
        }
    }
}
