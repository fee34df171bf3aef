// Stand-in for the Unity engine (UnityEngine.Networking low-level transport): hosts, channels,
// connections and broadcast settings are held, but no datagram travels yet. So a connection attempt
// ends as a timed-out disconnect, a send finds no connection, and no broadcast is ever received.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
    public enum QosType
    {
        ReliableSequenced = 5,
    }

    public enum NetworkEventType
    {
        DataEvent = 0,
        ConnectEvent = 1,
        DisconnectEvent = 2,
        Nothing = 3,
        BroadcastEvent = 4,
    }

    public enum NetworkError
    {
        Ok = 0,
        WrongHost = 1,
        WrongConnection = 2,
        WrongChannel = 3,
        Timeout = 6,
        WrongOperation = 8,
    }

    public class ConnectionConfig
    {
        internal readonly List<QosType> channels = new List<QosType>();

        public byte AddChannel(QosType value)
        {
            channels.Add(value);
            return (byte)(channels.Count - 1);
        }
    }

    public class HostTopology
    {
        internal readonly ConnectionConfig config;
        internal readonly int maxConnections;

        public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections)
        {
            config = defaultConfig;
            maxConnections = maxDefaultConnections;
        }
    }

    public static class NetworkTransport
    {
        sealed class Host
        {
            public int port;
            public HostTopology topology;
            public int nextConnectionId = 1;
            public readonly HashSet<int> connected = new HashSet<int>();
            public readonly Queue<Event> events = new Queue<Event>();
            public int broadcastKey, broadcastVersion, broadcastSubversion;
            /// <summary>What this host broadcasts (port, payload, interval in ms); no payload when it does not.</summary>
            public int broadcastPort, broadcastInterval;
            public byte[] broadcastPayload;
            /// <summary>The last broadcast this host received; null until one arrives.</summary>
            public string receivedAddress;
            public int receivedPort;
            public byte[] receivedMessage;
        }

        struct Event
        {
            public NetworkEventType type;
            public int connectionId, channelId;
            public byte[] data;
            public NetworkError error;
        }

        static bool initialized;
        static int nextHostId;
        static readonly SortedDictionary<int, Host> hosts = new SortedDictionary<int, Host>();

        static NetworkTransport()
        {
            Engine.ResetEvent += () =>
            {
                initialized = false;
                nextHostId = 0;
                hosts.Clear();
            };
        }

        public static void Init()
        {
            initialized = true;
        }

        /// <summary>Opens a host on the port (0: any); -1 if the transport is not initialized or the port is taken.</summary>
        public static int AddHost(HostTopology topology, int port)
        {
            if (!initialized)
            {
                Debug.LogError("NetworkTransport.AddHost: the transport is not initialized");
                return -1;
            }
            if (port != 0 && hosts.Values.Any(h => h.port == port))
            {
                Debug.LogError("NetworkTransport.AddHost: cannot open socket on port " + port + ", it is in use");
                return -1;
            }
            hosts[nextHostId] = new Host { port = port, topology = topology };
            return nextHostId++;
        }

        /// <summary>Starts a connection; with no datagrams yet, it ends as a DisconnectEvent with a Timeout error.</summary>
        public static int Connect(int hostId, string address, int port, int exeptionConnectionId, out byte error)
        {
            var host = Find(hostId, out error);
            if (host == null) return 0;
            var connectionId = host.nextConnectionId++;
            host.events.Enqueue(new Event { type = NetworkEventType.DisconnectEvent, connectionId = connectionId, error = NetworkError.Timeout });
            return connectionId;
        }

        public static NetworkEventType Receive(out int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            var host = hosts.FirstOrDefault(h => h.Value.events.Count > 0);
            hostId = host.Value == null ? -1 : host.Key;
            return Deliver(host.Value, out connectionId, out channelId, buffer, bufferSize, out receivedSize, out error);
        }

        public static NetworkEventType ReceiveFromHost(int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            var host = Find(hostId, out error);
            if (host == null)
            {
                connectionId = channelId = receivedSize = 0;
                return NetworkEventType.Nothing;
            }
            return Deliver(host, out connectionId, out channelId, buffer, bufferSize, out receivedSize, out error);
        }

        static NetworkEventType Deliver(Host host, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            connectionId = channelId = receivedSize = 0;
            error = (byte)NetworkError.Ok;
            if (host == null || host.events.Count == 0) return NetworkEventType.Nothing;
            var e = host.events.Dequeue();
            connectionId = e.connectionId;
            channelId = e.channelId;
            error = (byte)e.error;
            if (e.type == NetworkEventType.ConnectEvent) host.connected.Add(e.connectionId);
            if (e.type == NetworkEventType.DisconnectEvent) host.connected.Remove(e.connectionId);
            if (e.data != null)
            {
                receivedSize = e.data.Length;
                if (receivedSize > bufferSize)
                {
                    error = (byte)NetworkError.WrongOperation;
                    return e.type;
                }
                System.Array.Copy(e.data, buffer, receivedSize);
            }
            return e.type;
        }

        public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
        {
            var host = Find(hostId, out error);
            if (host == null) return false;
            if (channelId < 0 || channelId >= host.topology.config.channels.Count) error = (byte)NetworkError.WrongChannel;
            else if (!host.connected.Contains(connectionId)) error = (byte)NetworkError.WrongConnection;
            return error == (byte)NetworkError.Ok;
        }

        public static bool SetBroadcastCredentials(int hostId, int key, int version, int subversion, out byte error)
        {
            var host = Find(hostId, out error);
            if (host == null) return false;
            host.broadcastKey = key;
            host.broadcastVersion = version;
            host.broadcastSubversion = subversion;
            return true;
        }

        /// <summary>Holds what the host would broadcast every timeout milliseconds.</summary>
        public static bool StartBroadcastDiscovery(int hostId, int broadcastPort, int key, int version, int subversion, byte[] buffer, int size, int timeout, out byte error)
        {
            var host = Find(hostId, out error);
            if (host == null) return false;
            host.broadcastPort = broadcastPort;
            host.broadcastKey = key;
            host.broadcastVersion = version;
            host.broadcastSubversion = subversion;
            host.broadcastPayload = buffer.Take(size).ToArray();
            host.broadcastInterval = timeout;
            return true;
        }

        public static void GetBroadcastConnectionInfo(int hostId, out string address, out int port, out byte error)
        {
            var host = Find(hostId, out error);
            address = null;
            port = 0;
            if (host == null) return;
            if (host.receivedMessage == null)
            {
                error = (byte)NetworkError.WrongOperation;
                return;
            }
            address = host.receivedAddress;
            port = host.receivedPort;
        }

        public static void GetBroadcastConnectionMessage(int hostId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            var host = Find(hostId, out error);
            receivedSize = 0;
            if (host == null) return;
            if (host.receivedMessage == null || host.receivedMessage.Length > bufferSize)
            {
                error = (byte)NetworkError.WrongOperation;
                return;
            }
            receivedSize = host.receivedMessage.Length;
            System.Array.Copy(host.receivedMessage, buffer, receivedSize);
        }

        static Host Find(int hostId, out byte error)
        {
            Host host;
            var found = hosts.TryGetValue(hostId, out host);
            error = (byte)(found ? NetworkError.Ok : NetworkError.WrongHost);
            return found ? host : null;
        }
    }
}
