// Stand-in for Photon Fusion 2's NetworkRunner in host mode and for Photon's cloud: one game instance per process;
// other instances on this machine join it over loopback TCP, finding the host of a session name through a file in the
// temp folder that names its port. A client sends its join and then its input every tick; the host answers the join at
// once from its network thread. There is no state replication: a client's screen holds only its own scene, while the
// host holds state authority over every object, so the host's world is whole. One tick per frame, DeltaTime 1/60.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Fusion
{
    public class NetworkRunner : MonoBehaviour
    {
        public static readonly List<NetworkRunner> Instances = new();
        internal static event Action SessionEnded;
        static readonly Dictionary<Type, (PropertyInfo property, MethodInfo method)[]> onChanged = new();

        public bool ProvideInput;
        public bool IsRunning { get; private set; }
        public bool IsServer => mode == GameMode.Host;
        public bool IsClient => mode == GameMode.Client;
        public PlayerRef LocalPlayer { get; private set; }
        public SessionInfo SessionInfo { get; } = new();
        /// <summary>
        /// DeltaTime is fixed at 1/60 in this stub, whatever the settings, while Fusion derives it
        /// from the tick rate configured for the runner.
        /// </summary>
        public float DeltaTime => 1 / 60f;
        public int Tick { get; private set; }

        GameMode mode;
        string sessionFile;
        TcpListener listener;
        TcpClient host;
        int lastPlayer;
        uint lastId;
        readonly List<TcpClient> clients = new();
        readonly List<INetworkRunnerCallbacks> callbacks = new();
        readonly List<NetworkObject> objects = new();
        readonly List<PlayerRef> joined = new(), left = new();
        readonly Dictionary<PlayerRef, byte[]> inputs = new();
        readonly Dictionary<PlayerRef, Queue<byte[]>> sent = new();
        readonly ConcurrentQueue<Action> inbox = new();

        public void AddCallbacks(params INetworkRunnerCallbacks[] newCallbacks) => callbacks.AddRange(newCallbacks);

        public Task<StartGameResult> StartGame(StartGameArgs args)
        {
            mode = args.GameMode;
            SessionInfo.Name = args.SessionName;
            sessionFile = Path.Combine(Path.GetTempPath(), "fusion-session-" + args.SessionName);
            try
            {
                if (IsServer)
                {
                    if (Connect() is TcpClient other)
                    {
                        other.Close();
                        return Failed(ShutdownReason.GameIdAlreadyExists, "A host already serves " + args.SessionName);
                    }
                    listener = new TcpListener(IPAddress.Loopback, 0);
                    listener.Start();
                    File.WriteAllText(sessionFile, ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
                    new Thread(Accept) { IsBackground = true }.Start();
                    LocalPlayer = new PlayerRef(++lastPlayer);
                }
                else
                {
                    host = Connect();
                    if (host == null) return Failed(ShutdownReason.GameNotFound, "No host serves " + args.SessionName);
                    var stream = host.GetStream();
                    stream.WriteByte(1);
                    LocalPlayer = new PlayerRef(new BinaryReader(stream).ReadInt32());
                    new Thread(() => Watch(stream)) { IsBackground = true }.Start();
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException)
            {
                return Failed(ShutdownReason.Error, e.Message);
            }
            joined.Add(LocalPlayer);
            IsRunning = true;
            Instances.Add(this);
            if (args.SceneManager != null)
            {
                foreach (var o in FindObjectsOfType<NetworkObject>().Where(o => o.Runner == null)) Attach(o, PlayerRef.None);
            }
            return Task.FromResult(new StartGameResult());
        }

        static Task<StartGameResult> Failed(ShutdownReason reason, string message) =>
            Task.FromResult(new StartGameResult { ShutdownReason = reason, ErrorMessage = message });

        TcpClient Connect()
        {
            try
            {
                return new TcpClient("localhost", int.Parse(File.ReadAllText(sessionFile)));
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is FormatException)
            {
                return null;
            }
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    lock (clients) clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { }
        }

        void Serve(TcpClient client)
        {
            var player = PlayerRef.None;
            try
            {
                var stream = client.GetStream();
                if (stream.ReadByte() != 1) return;
                player = new PlayerRef(Interlocked.Increment(ref lastPlayer));
                new BinaryWriter(stream).Write(player.PlayerId);
                inbox.Enqueue(() =>
                {
                    joined.Add(player);
                    sent[player] = new Queue<byte[]>();
                });
                var reader = new BinaryReader(stream);
                while (true)
                {
                    var input = reader.ReadBytes(reader.ReadInt32());
                    inbox.Enqueue(() => sent[player].Enqueue(input));
                }
            }
            catch (Exception) { }
            finally
            {
                client.Close();
                if (player != PlayerRef.None) inbox.Enqueue(() => left.Add(player));
            }
        }

        void Watch(NetworkStream stream)
        {
            try
            {
                while (stream.ReadByte() >= 0) { }
            }
            catch (Exception) { }
            inbox.Enqueue(() => Shutdown(true, ShutdownReason.GameClosed));
        }

        void Attach(NetworkObject o, PlayerRef inputAuthority)
        {
            o.Id = new NetworkId { Raw = ++lastId };
            o.Runner = this;
            o.InputAuthority = inputAuthority;
            objects.Add(o);
            var behaviours = o.gameObject.components.OfType<NetworkBehaviour>().ToList();
            foreach (var b in behaviours) b.Runner = this;
            foreach (var b in behaviours)
            {
                Try(b.Spawned);
                b.rendered = OnChanged(b).ToDictionary(c => c.property.Name, c => c.property.GetValue(b));
            }
        }

        static (PropertyInfo property, MethodInfo method)[] OnChanged(NetworkBehaviour b)
        {
            var type = b.GetType();
            if (!onChanged.TryGetValue(type, out var list))
            {
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                onChanged[type] = list = type.GetProperties(all)
                    .Select(p => (p, p.GetCustomAttribute<OnChangedRenderAttribute>()))
                    .Where(x => x.Item2 != null)
                    .Select(x => (x.p, type.GetMethod(x.Item2.MethodName, all))).ToArray();
            }
            return list;
        }

        static void Try(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        IEnumerable<T> Spawned<T>()
        {
            objects.RemoveAll(o => o == null);
            return objects.Where(o => o.gameObject.activeInHierarchy).SelectMany(o => o.gameObject.components.OfType<T>()).ToList();
        }

        IEnumerable<INetworkRunnerCallbacks> Callbacks() => callbacks.Concat(gameObject.components.OfType<INetworkRunnerCallbacks>()).Distinct().ToList();

        void Update()
        {
            while (IsRunning && inbox.TryDequeue(out var action)) action();
            if (!IsRunning) return;
            foreach (var b in gameObject.components.OfType<IBeforeUpdate>().ToList()) Try(b.BeforeUpdate);
            Tick++;
            foreach (var p in joined.ToList()) foreach (var b in Spawned<IPlayerJoined>()) Try(() => b.PlayerJoined(p));
            foreach (var p in left.ToList()) foreach (var b in Spawned<IPlayerLeft>()) Try(() => b.PlayerLeft(p));
            joined.Clear();
            left.Clear();
            if (ProvideInput)
            {
                var input = new NetworkInput();
                foreach (var c in Callbacks()) Try(() => c.OnInput(this, input));
                if (input.data != null) Send(input.data);
            }
            foreach (var (player, queue) in sent)
            {
                while (queue.Count > 4) queue.Dequeue();
                if (queue.Count > 0) inputs[player] = queue.Dequeue();
            }
            foreach (var b in Spawned<NetworkBehaviour>()) Try(b.FixedUpdateNetwork);
            foreach (var b in Spawned<NetworkBehaviour>())
            {
                foreach (var (property, method) in OnChanged(b))
                {
                    var value = property.GetValue(b);
                    if (!Equals(value, b.rendered[property.Name]))
                    {
                        b.rendered[property.Name] = value;
                        Try(() => method.Invoke(b, null));
                    }
                }
                Try(b.Render);
            }
        }

        void Send(byte[] input)
        {
            if (IsServer)
            {
                inputs[LocalPlayer] = input;
                return;
            }
            try
            {
                var writer = new BinaryWriter(host.GetStream());
                writer.Write(input.Length);
                writer.Write(input);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
        }

        internal bool GetInput<T>(PlayerRef player, out T input) where T : struct, INetworkInput
        {
            bool found = inputs.TryGetValue(player, out var data);
            input = found ? MemoryMarshal.Read<T>(data) : default;
            return found;
        }

        public NetworkObject Spawn(NetworkPrefabRef prefab, Vector3? position = null, Quaternion? rotation = null, PlayerRef? inputAuthority = null)
        {
            var o = Instantiate(NetworkPrefabTable.Prefabs[prefab.Name]).GetComponent<NetworkObject>();
            // This stub ignores the rotation argument and sets only the position, unlike Fusion,
            // which spawns the object with the given rotation.
            o.transform.position = position ?? Vector3.zero;
            Attach(o, inputAuthority ?? PlayerRef.None);
            return o;
        }

        public void Despawn(NetworkObject networkObject)
        {
            // This stub only removes the object and destroys its GameObject, with no Despawned
            // call on its NetworkBehaviours; Fusion calls Despawned on each of them before the
            // object goes away.
            objects.Remove(networkObject);
            Destroy(networkObject.gameObject);
        }

        public NetworkObject FindObject(NetworkId networkId) => objects.FirstOrDefault(o => o != null && o.Id.Raw == networkId.Raw);

        public Task Shutdown(bool destroyGameObject = true, ShutdownReason shutdownReason = ShutdownReason.Ok, bool forceShutdownProcedure = false)
        {
            if (!IsRunning) return Task.CompletedTask;
            IsRunning = false;
            Instances.Remove(this);
            host?.Close();
            if (IsServer)
            {
                listener.Stop();
                File.Delete(sessionFile);
                lock (clients) clients.ForEach(c => c.Close());
                SessionEnded?.Invoke();
            }
            foreach (var c in Callbacks()) Try(() => c.OnShutdown(this, shutdownReason));
            if (destroyGameObject) Destroy(gameObject);
            return Task.CompletedTask;
        }
    }
}
