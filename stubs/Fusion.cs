// Stand-in for Photon Fusion 2's types (Fusion, Fusion.Sockets, Fusion.Statistics, Fusion.Addons.Physics): the plain
// data that works for real (NetworkBool, NetworkString, NetworkButtons, PlayerRef, NetworkId, TickTimer), the
// behaviours and the attributes the scripts carry. There is no weaver: [Networked] properties are ordinary properties
// of the one instance, and an [Rpc] method runs at once in the instance that calls it. The runner is in FusionRunner.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fusion.Sockets;
using UnityEngine;

namespace Fusion
{
    public class NetworkedAttribute : Attribute { }
    public class CapacityAttribute : Attribute { public CapacityAttribute(int length) { } }
    public class WeaverGeneratedAttribute : Attribute { }
    public class PreserveInPluginAttribute : Attribute { }
    public class NetworkInputWeavedAttribute : Attribute { public NetworkInputWeavedAttribute(int wordCount) { } }

    public class OnChangedRenderAttribute : Attribute
    {
        public readonly string MethodName;
        public OnChangedRenderAttribute(string methodName) { MethodName = methodName; }
    }

    public enum RpcSources { StateAuthority, InputAuthority }
    public enum RpcTargets { StateAuthority, All }
    public enum RpcHostMode { SourceIsServer, SourceIsHostPlayer }

    public class RpcAttribute : Attribute
    {
        public RpcHostMode HostMode { get; set; }
        public RpcAttribute(RpcSources sources, RpcTargets targets) { }
    }

    public struct RpcInfo
    {
        public PlayerRef Source;
    }

    public enum GameMode { Host, Client }
    public enum ShutdownReason { Ok, Error, GameNotFound, GameIdAlreadyExists, GameIsFull, GameClosed }

    public unsafe interface IElementReaderWriter<T>
    {
        T Read(byte* data, int index);
        void Write(byte* data, int index, T val);
        int GetElementWordCount();
        int GetElementHashCode(T val);
    }

    public struct PlayerRef
    {
        public int PlayerId;
        public PlayerRef(int playerId) { PlayerId = playerId; }
        public static PlayerRef None => default;
        public static bool operator ==(PlayerRef a, PlayerRef b) => a.PlayerId == b.PlayerId;
        public static bool operator !=(PlayerRef a, PlayerRef b) => a.PlayerId != b.PlayerId;
        public override bool Equals(object o) => o is PlayerRef p && p == this;
        public override int GetHashCode() => PlayerId;
    }

    public struct NetworkId
    {
        public uint Raw;
    }

    public struct NetworkBool
    {
        readonly bool value;
        NetworkBool(bool value) { this.value = value; }
        public static implicit operator bool(NetworkBool b) => b.value;
        public static implicit operator NetworkBool(bool b) => new(b);
    }

    public struct _16 { }

    public struct NetworkString<TSize>
    {
        readonly string value;
        NetworkString(string value) { this.value = value; }
        public static implicit operator NetworkString<TSize>(string s) => new(s);
        public override string ToString() => value ?? "";
    }

    public struct NetworkButtons
    {
        int bits;
        public NetworkButtons(int buttons) { bits = buttons; }
        public int Bits => bits;
        public bool IsSet<T>(T button) where T : struct, Enum => (bits & 1 << Convert.ToInt32(button)) != 0;
        public bool WasPressed<T>(NetworkButtons previous, T button) where T : struct, Enum => IsSet(button) && !previous.IsSet(button);

        public void Set<T>(T button, bool state) where T : struct, Enum
        {
            int mask = 1 << Convert.ToInt32(button);
            bits = state ? bits | mask : bits & ~mask;
        }
    }

    public struct TickTimer
    {
        int target;
        public static TickTimer None => default;
        public bool IsRunning => target > 0;
        public static TickTimer CreateFromSeconds(NetworkRunner runner, float delayInSeconds) =>
            new() { target = runner.Tick + (int)Math.Ceiling(delayInSeconds / runner.DeltaTime - 1e-3) };
        public bool Expired(NetworkRunner runner) => IsRunning && runner.Tick >= target;
        public bool ExpiredOrNotRunning(NetworkRunner runner) => !IsRunning || Expired(runner);
        public float? RemainingTime(NetworkRunner runner) => IsRunning ? Math.Max(0, target - runner.Tick) * runner.DeltaTime : null;
    }

    /// <summary>With no weaver, a dictionary property has no storage of its own: its entries are kept per key and
    /// value type for the running session and emptied when the host's runner shuts down.</summary>
    public struct NetworkDictionary<K, V> : IEnumerable<KeyValuePair<K, V>>
    {
        static readonly Dictionary<K, V> entries = Register();

        static Dictionary<K, V> Register()
        {
            var d = new Dictionary<K, V>();
            NetworkRunner.SessionEnded += d.Clear;
            return d;
        }

        public int Count => entries.Count;
        public bool Add(K key, V value) => entries.TryAdd(key, value);
        public bool Remove(K key) => entries.Remove(key);
        public bool TryGet(K key, out V value) => entries.TryGetValue(key, out value);
        public IEnumerator<KeyValuePair<K, V>> GetEnumerator() => entries.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface INetworkInput { }

    public class NetworkInput
    {
        internal byte[] data;
        public void Set<T>(T input) where T : struct, INetworkInput =>
            data = System.Runtime.InteropServices.MemoryMarshal.AsBytes(new ReadOnlySpan<T>(in input)).ToArray();
    }

    public struct NetworkPrefabRef
    {
        public readonly string Name;
        public NetworkPrefabRef(string name) { Name = name; }
    }

    /// <summary>The project's prefab table: the prefab that each NetworkPrefabRef spawns.</summary>
    public static class NetworkPrefabTable
    {
        public static readonly Dictionary<string, GameObject> Prefabs = new();
    }

    public struct SceneRef
    {
        int index;
        public static SceneRef FromIndex(int index) => new() { index = index + 1 };
        public bool IsValid => index > 0;
    }

    public struct NetworkSceneInfo
    {
        /// <summary>
        /// The body is empty, so the scene is not recorded, whereas Fusion's NetworkSceneInfo adds
        /// the scene to its list.
        /// </summary>
        public void AddSceneRef(SceneRef sceneRef, UnityEngine.SceneManagement.LoadSceneMode mode) { }
    }

    public class NetworkSceneManagerDefault : Behaviour { }

    public class SessionInfo
    {
        public string Name { get; internal set; }
    }

    public class StartGameArgs
    {
        public GameMode GameMode;
        public string SessionName;
        public SceneRef Scene;
        public NetworkSceneManagerDefault SceneManager;
    }

    public class StartGameResult
    {
        public bool Ok => ShutdownReason == ShutdownReason.Ok;
        public ShutdownReason ShutdownReason { get; internal set; }
        public string ErrorMessage { get; internal set; }
    }

    public class NetworkObject : Behaviour
    {
        public NetworkId Id { get; internal set; }
        public NetworkRunner Runner { get; internal set; }
        public PlayerRef InputAuthority { get; internal set; }
        public bool HasStateAuthority => Runner != null && Runner.IsServer;
        public bool HasInputAuthority => Runner != null && InputAuthority != PlayerRef.None && InputAuthority == Runner.LocalPlayer;
    }

    public class SimulationBehaviour : MonoBehaviour
    {
        public NetworkRunner Runner { get; internal set; }
    }

    public abstract class NetworkBehaviour : SimulationBehaviour
    {
        internal Dictionary<string, object> rendered;
        /// <summary>
        /// Looks only on this behaviour's own object, on each access. Fusion also binds
        /// NetworkBehaviours that sit on children of a NetworkObject.
        /// </summary>
        public NetworkObject Object => GetComponent<NetworkObject>();
        public bool HasStateAuthority => Object != null && Object.HasStateAuthority;
        public bool HasInputAuthority => Object != null && Object.HasInputAuthority;
        public virtual void Spawned() { }
        public virtual void FixedUpdateNetwork() { }
        public virtual void Render() { }
        public bool GetInput<T>(out T input) where T : struct, INetworkInput => Runner.GetInput(Object.InputAuthority, out input);
    }

    public interface IBeforeUpdate { void BeforeUpdate(); }
    public interface IPlayerJoined { void PlayerJoined(PlayerRef player); }
    public interface IPlayerLeft { void PlayerLeft(PlayerRef player); }

    public class NetworkRunnerCallbackArgs
    {
        public class ConnectRequest { }
    }

    public class HostMigrationToken { }
    public struct SimulationMessagePtr { }
    public struct ReliableKey { }

    public interface INetworkRunnerCallbacks
    {
        void OnConnectedToServer(NetworkRunner runner);
        void OnConnectFailed(NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason);
        void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token);
        void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data);
        void OnDisconnectedFromServer(NetworkRunner runner, NetDisconnectReason reason);
        void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken);
        void OnInput(NetworkRunner runner, NetworkInput input);
        void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input);
        void OnObjectEnterAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player);
        void OnObjectExitAOI(NetworkRunner runner, NetworkObject obj, PlayerRef player);
        void OnPlayerJoined(NetworkRunner runner, PlayerRef player);
        void OnPlayerLeft(NetworkRunner runner, PlayerRef player);
        void OnReliableDataProgress(NetworkRunner runner, PlayerRef player, ReliableKey key, float progress);
        void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ReliableKey key, ArraySegment<byte> data);
        void OnSceneLoadDone(NetworkRunner runner);
        void OnSceneLoadStart(NetworkRunner runner);
        void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList);
        void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason);
        void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message);
    }
}

namespace Fusion.Sockets
{
    public struct NetAddress { }
    public enum NetConnectFailedReason { }
    public enum NetDisconnectReason { }
}

namespace Fusion.Statistics
{
    internal class Namespace { }
}

namespace Fusion.Addons.Physics
{
    public class NetworkRigidbody2D : NetworkBehaviour
    {
        public Rigidbody2D Rigidbody => GetComponent<Rigidbody2D>();
        public Vector3 RBPosition => Rigidbody.position;
        /// <summary>
        /// Only moves the Rigidbody2D. It takes no rotation and does not reset interpolation, as
        /// Fusion's physics add-on does on a teleport.
        /// </summary>
        public void Teleport(Vector3? position = null) => Rigidbody.position = position ?? Rigidbody.position;
    }
}
