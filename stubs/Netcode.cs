// Stand-in for Unity's Netcode for GameObjects (Unity.Netcode), its Unity Transport (Unity.Netcode.Transports.UTP) and the
// Facepunch transport (Netcode.Transports.Facepunch). One process plays the whole network and no second peer exists:
// StartHost makes it server and client, StartClient a client, and an RPC method runs where it is called, as on a host.
// The transports only hold what they are given, and a NetworkVariable only holds its value. Unity.Collections'
// FixedString64Bytes, the string that a NetworkVariable carries, is here too.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton;
        public GameObject PlayerPrefab;
        public bool IsListening;
        public bool IsServer;
        public bool IsHost;
        public bool IsClient;
        public ulong LocalClientId;
        public NetworkClient LocalClient = new NetworkClient();
        public event Action OnServerStarted;
        public event Action<ulong> OnClientConnectedCallback;

        public NetworkManager()
        {
            Singleton = this;
        }

        public bool StartHost()
        {
            return Begin(true);
        }

        public bool StartClient()
        {
            return Begin(false);
        }

        // Spawns the scene's NetworkObjects, then the local client's player, then tells who listens.
        bool Begin(bool host)
        {
            if (IsListening)
            {
                Debug.LogWarning("Cannot start " + (host ? "host" : "client") + " while an instance is already running");
                return false;
            }
            IsListening = IsClient = true;
            IsHost = IsServer = host;
            LocalClientId = host ? 0UL : 1UL;
            foreach (NetworkObject sceneObject in Engine.Objects(true).SelectMany(o => o.GetComponents<NetworkObject>()).ToList())
            {
                sceneObject.Spawn();
            }
            LocalClient.PlayerObject = Instantiate(PlayerPrefab).GetComponent<NetworkObject>();
            LocalClient.PlayerObject.SpawnAsPlayerObject(LocalClientId);
            if (host)
            {
                OnServerStarted?.Invoke();
            }
            OnClientConnectedCallback?.Invoke(LocalClientId);
            return true;
        }
    }

    public class NetworkClient
    {
        public NetworkObject PlayerObject;
    }

    public class NetworkObject : MonoBehaviour
    {
        public ulong OwnerClientId;
        public bool IsSpawned;

        public bool IsOwner => NetworkManager.Singleton != null && OwnerClientId == NetworkManager.Singleton.LocalClientId;

        public void Spawn()
        {
            if (IsSpawned)
            {
                return;
            }
            IsSpawned = true;
            foreach (NetworkBehaviour behaviour in gameObject.GetComponents<NetworkBehaviour>())
            {
                behaviour.OnNetworkSpawn();
            }
        }

        public void SpawnAsPlayerObject(ulong clientId)
        {
            OwnerClientId = clientId;
            Spawn();
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;

        public bool IsOwner => GetComponent<NetworkObject>().IsOwner;

        public bool IsClient => NetworkManager != null && NetworkManager.IsClient;

        public virtual void OnNetworkSpawn()
        {
        }
    }

    public class NetworkVariable<T>
    {
        /// <summary>
        /// This is a plain field: any code may write it, and no change is reported. Netcode's Value
        /// is a property that only the server may write by default, and it raises OnValueChanged.
        /// </summary>
        public T Value;

        public NetworkVariable(T value = default)
        {
            Value = value;
        }
    }

    public enum SendTo
    {
        Server
    }

    public class RpcAttribute : Attribute
    {
        public RpcAttribute(SendTo target) { }
    }

    public class ClientRpcAttribute : Attribute
    {
    }

    public struct ClientRpcParams
    {
        public ClientRpcSendParams Send;
    }

    public struct ClientRpcSendParams
    {
        public IReadOnlyList<ulong> TargetClientIds;
    }
}

namespace Unity.Collections
{
    public struct FixedString64Bytes
    {
        readonly string value;

        /// <summary>
        /// Holds a string of any length, while the real type has a fixed 64-byte capacity.
        /// </summary>
        public FixedString64Bytes(string source)
        {
            value = source;
        }

        public static implicit operator FixedString64Bytes(string source) => new FixedString64Bytes(source);

        public override string ToString() => value ?? "";
    }
}

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        public string Address;
        public ushort Port;

        public void SetConnectionData(string ipv4Address, ushort port)
        {
            Address = ipv4Address;
            Port = port;
        }
    }
}

namespace Netcode.Transports.Facepunch
{
    public class FacepunchTransport : MonoBehaviour
    {
        public ulong targetSteamId;
    }
}
