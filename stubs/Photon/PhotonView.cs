// Stand-in for Photon PUN classic's PhotonView and what goes with it (Photon.MonoBehaviour, PunRPC,
// PhotonMessageInfo, PhotonStream and PUN's extension methods): views are registered by ID, and an
// RPC to All runs the [PunRPC] methods of the view's components at once, by reflection; with one
// client in the process, an RPC to Others reaches nobody.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum PhotonTargets
{
    All,
    Others,
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public struct PhotonMessageInfo
{
    public readonly double timestamp;

    internal PhotonMessageInfo(double timestamp)
    {
        this.timestamp = timestamp;
    }
}

/// <summary>The values one OnPhotonSerializeView writes or reads, in order.</summary>
public class PhotonStream
{
    readonly List<object> values = new List<object>();
    int read;

    public bool isWriting { get; }
    public bool isReading => !isWriting;
    public void SendNext(object obj) => values.Add(obj);
    public object ReceiveNext() => values[read++];
}

public class PhotonView : MonoBehaviour
{
    static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();

    int id;
    int ownerId;                 // actor number of the owner; 0 for a scene object, which the master client controls
    object[] data;
    [NonSerialized] MonoBehaviour[] rpcTargets;

    public static PhotonView Find(int viewID) => views.TryGetValue(viewID, out var v) && v != null ? v : null;

    public int viewID
    {
        get => id;
        set
        {
            if (id != 0 && views.TryGetValue(id, out var old) && ReferenceEquals(old, this)) views.Remove(id);
            id = value;
            if (value != 0) views[value] = this;
        }
    }

    internal void Set(int viewId, int owner, object[] instantiationData)
    {
        id = viewId;
        ownerId = owner;
        data = instantiationData;
    }

    public object[] instantiationData => data;
    public PhotonPlayer owner => PhotonNetwork.FindPlayer(ownerId);
    public bool isMine => ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID;

    void OnDestroy()
    {
        viewID = 0;
    }

    public void RefreshRpcMonoBehaviourCache()
    {
        rpcTargets = GetComponents<MonoBehaviour>();
    }

    /// <summary>Runs the [PunRPC] method on this client when it is among the targets.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!PhotonNetwork.CanSend)
        {
            Debug.LogError("PhotonView.RPC: '" + methodName + "' can only be sent in a room.");
            return;
        }
        if (target != PhotonTargets.All) return;
        if (!PhotonNetwork.UseRpcMonoBehaviourCache || rpcTargets == null) RefreshRpcMonoBehaviourCache();
        var args = parameters ?? new object[0];
        var info = new PhotonMessageInfo(PhotonNetwork.time);
        bool found = false;
        foreach (var mb in rpcTargets)
            if (mb != null && Call(mb, methodName, args, info)) found = true;
        if (!found) Debug.LogError("PhotonView.RPC: no [PunRPC] method '" + methodName + "' takes these arguments on " + name + ".");
    }

    static bool Call(MonoBehaviour target, string methodName, object[] args, PhotonMessageInfo info)
    {
        const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var m in t.GetMethods(Methods))
            {
                if (m.Name != methodName || !m.IsDefined(typeof(PunRPC), true)) continue;
                var ps = m.GetParameters();
                var call = args;
                if (ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(PhotonMessageInfo))
                {
                    call = new object[ps.Length];
                    args.CopyTo(call, 0);
                    call[args.Length] = info;
                }
                if (!Fits(ps, call)) continue;
                m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, call, null);
                return true;
            }
        return false;
    }

    static bool Fits(ParameterInfo[] ps, object[] args)
    {
        if (ps.Length != args.Length) return false;
        for (int i = 0; i < ps.Length; i++)
            if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
        return true;
    }
}

namespace Photon
{
    /// <summary>A behaviour with a shortcut to the PhotonView on its GameObject.</summary>
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        PhotonView photonViewCache;

        public PhotonView photonView
        {
            get
            {
                if (photonViewCache == null) photonViewCache = GetComponent<PhotonView>();
                return photonViewCache;
            }
        }
    }
}

public static class PhotonExtensions
{
    public static PhotonView GetPhotonView(this GameObject go) => go.GetComponent<PhotonView>();

    /// <summary>True when the two points are less than precision apart.</summary>
    public static bool AlmostEquals(this Vector3 target, Vector3 second, float precision) =>
        (target - second).sqrMagnitude < precision * precision;

    /// <summary>Copies every entry of addHash into target, replacing the values of keys it already has.</summary>
    public static void Merge(this IDictionary target, IDictionary addHash)
    {
        if (addHash == null || ReferenceEquals(target, addHash)) return;
        foreach (DictionaryEntry e in addHash) target[e.Key] = e.Value;
    }
}
