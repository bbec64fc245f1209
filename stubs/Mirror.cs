// Stand-in for the Mirror networking library (no registry here serves it), in host mode: the server and the host's
// own client in one process. There is no weaver: an Rpc or Command called on the server just runs its body,
// and whoever plays the host sets isServer and isLocalPlayer and calls SyncVar hooks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isServer;
        public bool isLocalPlayer;
    }

    public class NetworkIdentity : MonoBehaviour { }

    public class NetworkConnection
    {
        public int connectionId;
        public NetworkIdentity identity;
    }

    public static class NetworkServer
    {
        public static readonly Dictionary<int, NetworkConnection> connections = new Dictionary<int, NetworkConnection>();
    }

    /// <summary>
    /// A plain Dictionary here, unlike Mirror's, which sends each change to clients.
    /// </summary>
    public class SyncDictionary<TKey, TValue> : Dictionary<TKey, TValue> { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class TargetRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute { }
}
