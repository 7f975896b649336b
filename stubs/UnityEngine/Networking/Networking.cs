// Stand-in for Unity's old networking layer (UnityEngine.Networking, the UNET high-level API); no
// game server is rebuilt. This one process is the server and holds the local player: nothing goes
// over a network, a [Command] method runs at once where it is called, a [ClientRpc] method runs
// here, and a [SyncVar] field is a plain field. The player object of a connection is its local
// player.
using System;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SyncVarAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ClientRpcAttribute : Attribute
    {
    }

    /// <summary>A client's connection to the server; its player object is the client's local player.</summary>
    public class NetworkConnection
    {
        public NetworkIdentity playerIdentity { get; internal set; }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkConnection connectionToClient { get; internal set; }
        public short playerControllerId { get; internal set; }

        /// <summary>This process is the server of every networked object.</summary>
        public bool isServer
        {
            get { return true; }
        }

        public bool isLocalPlayer
        {
            get { return connectionToClient != null && connectionToClient.playerIdentity == this; }
        }
    }

    /// <summary>A script of a networked object; the object's NetworkIdentity tells its roles.</summary>
    public class NetworkBehaviour : MonoBehaviour
    {
        NetworkIdentity Identity
        {
            get { return GetComponent<NetworkIdentity>(); }
        }

        public bool isServer
        {
            get { return Identity != null && Identity.isServer; }
        }

        public bool isLocalPlayer
        {
            get { return Identity != null && Identity.isLocalPlayer; }
        }
    }

    /// <summary>Marks where players start.</summary>
    public class NetworkStartPosition : MonoBehaviour
    {
    }

    public static class NetworkServer
    {
        /// <summary>Spawns the object on the clients; here the server's own copy is the only one.</summary>
        public static void Spawn(GameObject obj)
        {
            if (obj.GetComponent<NetworkIdentity>() == null)
            {
                Debug.LogError("SpawnObject " + obj.name + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj.name);
            }
        }

        /// <summary>Makes the object the connection's player: from now on it is the local player.</summary>
        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            NetworkIdentity identity = player.GetComponent<NetworkIdentity>();
            if (identity == null)
            {
                Debug.LogError("AddPlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to " + player.name);
                return false;
            }
            identity.connectionToClient = conn;
            identity.playerControllerId = playerControllerId;
            conn.playerIdentity = identity;
            Spawn(player);
            return true;
        }

        /// <summary>The object takes over from the connection's player object, which stays as a plain object.</summary>
        public static bool ReplacePlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            return AddPlayerForConnection(conn, player, playerControllerId);
        }
    }
}
