// Stand-in for the Unity engine (UnityEngine.Networking low-level transport): real UDP on this
// machine. Each host is a socket bound to this device's loopback address (NetworkTransport.address,
// set by the host program: two processes bind the same port numbers on different addresses) and the
// port the code names. Connections, acknowledged in-order delivery (every channel is treated as
// ReliableSequenced), keep-alives, disconnect timeouts and broadcast discovery are datagrams; they
// are pumped on the caller's thread whenever the code receives. Broadcasts go to the loopback
// broadcast address only (127.255.255.255), never to a LAN or public address.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;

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
        NoResources = 4,
        Timeout = 6,
        MessageToLong = 7,
        WrongOperation = 8,
        DNSFailure = 11,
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
        /// <summary>This device's loopback address: every host binds its socket there (a setting of the host program).</summary>
        public static string address = "127.0.0.1";

        static readonly IPAddress loopbackBroadcast = IPAddress.Parse("127.255.255.255");
        /// <summary>
        /// Resend, keep-alive and disconnect timing, and the largest message, are fixed here for
        /// every host and connection, whereas Unity reads them from ConnectionConfig settings
        /// (ResendTimeout, PingTimeout, DisconnectTimeout, PacketSize); this config carries only
        /// its channel list.
        /// </summary>
        const int resendMs = 100, keepAliveMs = 500, timeoutMs = 3000, header = 13, maxMessage = 1400;

        /// <summary>A datagram: this kind, three ints (a, b, c), then the payload.</summary>
        enum Kind : byte { Connect, Accept, Disconnect, Data, Ack, KeepAlive, Broadcast }

        sealed class Connection
        {
            public int id, token;
            public IPEndPoint remote;
            public bool accepted;
            /// <summary>Our last sequence number sent, and the peer's last one delivered in order.</summary>
            public int sentSeq, deliveredSeq;
            public readonly SortedDictionary<int, byte[]> unacked = new SortedDictionary<int, byte[]>();
            public long heard, sent;
        }

        sealed class Host
        {
            public Socket socket, broadcastSocket;
            public HostTopology topology;
            public int nextConnectionId = 1;
            public readonly Dictionary<int, Connection> connections = new Dictionary<int, Connection>();
            public readonly Queue<Event> events = new Queue<Event>();
            public int broadcastKey, broadcastVersion, broadcastSubversion;
            /// <summary>What this host broadcasts, where and how often; no packet when it does not.</summary>
            public int broadcastPort, broadcastInterval;
            public byte[] broadcastPacket;
            public long broadcastAt;
            /// <summary>The last broadcast this host delivered; null until one arrives.</summary>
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
            public IPEndPoint from;
        }

        static bool initialized;
        static int nextHostId;
        static readonly SortedDictionary<int, Host> hosts = new SortedDictionary<int, Host>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static readonly System.Random random = new System.Random();
        static readonly byte[] datagram = new byte[65536];

        static NetworkTransport()
        {
            Engine.ResetEvent += () =>
            {
                foreach (var host in hosts.Values)
                {
                    foreach (var c in host.connections.Values) Post(host, c.remote, Kind.Disconnect, 0, 0, 0);
                    host.socket.Close();
                    if (host.broadcastSocket != null) host.broadcastSocket.Close();
                }
                initialized = false;
                nextHostId = 0;
                hosts.Clear();
            };
        }

        public static void Init()
        {
            initialized = true;
        }

        /// <summary>Opens a host on this device's address and the port (0: any); -1 if not initialized or the port is taken.</summary>
        public static int AddHost(HostTopology topology, int port)
        {
            IPAddress local;
            if (!initialized || !IPAddress.TryParse(address, out local) || !IPAddress.IsLoopback(local))
            {
                Debug.LogError("NetworkTransport.AddHost: not initialized, or the address " + address + " is not a loopback address");
                return -1;
            }
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                socket.Bind(new IPEndPoint(local, port));
            }
            catch (SocketException e)
            {
                socket.Close();
                Debug.LogError("NetworkTransport.AddHost: cannot open socket on " + address + ":" + port + ": " + e.Message);
                return -1;
            }
            hosts[nextHostId] = new Host { socket = socket, topology = topology };
            return nextHostId++;
        }

        /// <summary>Starts a connection; a ConnectEvent follows when the peer accepts, a Timeout DisconnectEvent when it does not.</summary>
        public static int Connect(int hostId, string address, int port, int exeptionConnectionId, out byte error)
        {
            var host = Find(hostId, out error);
            IPAddress remote;
            if (host == null) return 0;
            if (!IPAddress.TryParse(address, out remote))
            {
                error = (byte)NetworkError.DNSFailure;
                return 0;
            }
            var c = Open(host, new IPEndPoint(remote, port), random.Next(), false);
            Post(host, c.remote, Kind.Connect, c.token, 0, 0);
            return c.id;
        }

        public static NetworkEventType Receive(out int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            Pump();
            var host = hosts.FirstOrDefault(h => h.Value.events.Count > 0);
            hostId = host.Value == null ? -1 : host.Key;
            return Deliver(host.Value, out connectionId, out channelId, buffer, bufferSize, out receivedSize, out error);
        }

        public static NetworkEventType ReceiveFromHost(int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            Pump();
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
            if (e.type == NetworkEventType.BroadcastEvent)
            {
                host.receivedAddress = e.from.Address.ToString();
                host.receivedPort = e.from.Port;
                host.receivedMessage = e.data;
            }
            else if (e.data != null)
            {
                receivedSize = e.data.Length;
                if (receivedSize > bufferSize)
                {
                    error = (byte)NetworkError.MessageToLong;
                    return e.type;
                }
                Array.Copy(e.data, buffer, receivedSize);
            }
            return e.type;
        }

        public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
        {
            var host = Find(hostId, out error);
            Connection c;
            if (host == null) return false;
            if (channelId < 0 || channelId >= host.topology.config.channels.Count) error = (byte)NetworkError.WrongChannel;
            else if (!host.connections.TryGetValue(connectionId, out c) || !c.accepted) error = (byte)NetworkError.WrongConnection;
            else if (size > maxMessage) error = (byte)NetworkError.MessageToLong;
            else
            {
                var packet = Pack(Kind.Data, ++c.sentSeq, channelId, 0, buffer, size);
                c.unacked[c.sentSeq] = packet;
                Post(host, c.remote, packet);
                c.sent = clock.ElapsedMilliseconds;
            }
            return error == (byte)NetworkError.Ok;
        }

        /// <summary>Lets the host receive broadcasts with these credentials, through a second socket on the loopback broadcast address.</summary>
        public static bool SetBroadcastCredentials(int hostId, int key, int version, int subversion, out byte error)
        {
            var host = Find(hostId, out error);
            if (host == null) return false;
            host.broadcastKey = key;
            host.broadcastVersion = version;
            host.broadcastSubversion = subversion;
            if (host.broadcastSocket != null) return true;
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                socket.Bind(new IPEndPoint(loopbackBroadcast, ((IPEndPoint)host.socket.LocalEndPoint).Port));
                host.broadcastSocket = socket;
                return true;
            }
            catch (SocketException)
            {
                socket.Close();
                error = (byte)NetworkError.NoResources;
                return false;
            }
        }

        /// <summary>Broadcasts the payload from this host to the broadcast port every timeout milliseconds.</summary>
        public static bool StartBroadcastDiscovery(int hostId, int broadcastPort, int key, int version, int subversion, byte[] buffer, int size, int timeout, out byte error)
        {
            var host = Find(hostId, out error);
            if (host == null) return false;
            host.socket.EnableBroadcast = true;
            host.broadcastPort = broadcastPort;
            host.broadcastInterval = Math.Max(timeout, 1);
            host.broadcastPacket = Pack(Kind.Broadcast, key, version, subversion, buffer, size);
            host.broadcastAt = 0;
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
            Array.Copy(host.receivedMessage, buffer, receivedSize);
        }

        static Host Find(int hostId, out byte error)
        {
            Host host;
            var found = hosts.TryGetValue(hostId, out host);
            error = (byte)(found ? NetworkError.Ok : NetworkError.WrongHost);
            return found ? host : null;
        }

        /// <summary>Reads every waiting datagram, then resends, keeps alive, times out and broadcasts as due.</summary>
        static void Pump()
        {
            long now = clock.ElapsedMilliseconds;
            foreach (var host in hosts.Values)
            {
                Read(host, host.socket, now);
                if (host.broadcastSocket != null) Read(host, host.broadcastSocket, now);
                foreach (var c in host.connections.Values.ToArray())
                {
                    if (now - c.heard > timeoutMs) Close(host, c, NetworkError.Timeout);
                    else if (!c.accepted && now - c.sent >= resendMs) Post(host, c.remote, Kind.Connect, c.token, 0, 0);
                    else if (c.unacked.Count > 0 && now - c.sent >= resendMs) foreach (var packet in c.unacked.Values) Post(host, c.remote, packet);
                    else if (c.accepted && now - c.sent >= keepAliveMs) Post(host, c.remote, Kind.KeepAlive, 0, 0, 0);
                    else continue;
                    c.sent = now;
                }
                if (host.broadcastPacket != null && now >= host.broadcastAt)
                {
                    Post(host, new IPEndPoint(loopbackBroadcast, host.broadcastPort), host.broadcastPacket);
                    host.broadcastAt = now + host.broadcastInterval;
                }
            }
        }

        static void Read(Host host, Socket socket, long now)
        {
            while (socket.Available > 0)
            {
                EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                int size;
                try
                {
                    size = socket.ReceiveFrom(datagram, ref sender);
                }
                catch (SocketException)
                {
                    return;
                }
                if (size >= header) Handle(host, (IPEndPoint)sender, size, now);
            }
        }

        static void Handle(Host host, IPEndPoint from, int size, long now)
        {
            var kind = (Kind)datagram[0];
            int a = BitConverter.ToInt32(datagram, 1), b = BitConverter.ToInt32(datagram, 5), c = BitConverter.ToInt32(datagram, 9);
            var payload = datagram.Skip(header).Take(size - header).ToArray();
            var connection = host.connections.Values.FirstOrDefault(x => x.remote.Equals(from));
            if (kind == Kind.Broadcast)
            {
                if (host.broadcastSocket != null && a == host.broadcastKey && b == host.broadcastVersion && c == host.broadcastSubversion)
                {
                    host.events.Enqueue(new Event { type = NetworkEventType.BroadcastEvent, data = payload, from = from });
                }
                return;
            }
            if (kind == Kind.Connect)
            {
                // A new token from a known peer is a new connection (the peer started again).
                if (connection != null && connection.token != a)
                {
                    Close(host, connection, NetworkError.Ok);
                    connection = null;
                }
                if (connection == null)
                {
                    if (host.connections.Count >= host.topology.maxConnections) return;
                    connection = Open(host, from, a, true);
                    host.events.Enqueue(new Event { type = NetworkEventType.ConnectEvent, connectionId = connection.id });
                }
                connection.heard = now;
                Post(host, from, Kind.Accept, a, 0, 0);
                return;
            }
            if (connection == null) return;
            connection.heard = now;
            switch (kind)
            {
                case Kind.Accept:
                    if (connection.accepted || a != connection.token) break;
                    connection.accepted = true;
                    host.events.Enqueue(new Event { type = NetworkEventType.ConnectEvent, connectionId = connection.id });
                    break;
                case Kind.Disconnect:
                    Close(host, connection, NetworkError.Ok);
                    break;
                case Kind.Data:
                    // In order only: a later one waits for its resend; an earlier one is acknowledged again.
                    if (!connection.accepted) break;
                    if (a == connection.deliveredSeq + 1)
                    {
                        connection.deliveredSeq = a;
                        host.events.Enqueue(new Event { type = NetworkEventType.DataEvent, connectionId = connection.id, channelId = b, data = payload });
                    }
                    Post(host, from, Kind.Ack, connection.deliveredSeq, 0, 0);
                    break;
                case Kind.Ack:
                    foreach (var seq in connection.unacked.Keys.Where(seq => seq <= a).ToArray()) connection.unacked.Remove(seq);
                    break;
            }
        }

        static Connection Open(Host host, IPEndPoint remote, int token, bool accepted)
        {
            long now = clock.ElapsedMilliseconds;
            var c = new Connection { id = host.nextConnectionId++, token = token, remote = remote, accepted = accepted, heard = now, sent = now };
            host.connections[c.id] = c;
            return c;
        }

        static void Close(Host host, Connection c, NetworkError error)
        {
            host.connections.Remove(c.id);
            host.events.Enqueue(new Event { type = NetworkEventType.DisconnectEvent, connectionId = c.id, error = error });
        }

        static byte[] Pack(Kind kind, int a, int b, int c, byte[] payload, int size)
        {
            var packet = new byte[header + size];
            packet[0] = (byte)kind;
            BitConverter.GetBytes(a).CopyTo(packet, 1);
            BitConverter.GetBytes(b).CopyTo(packet, 5);
            BitConverter.GetBytes(c).CopyTo(packet, 9);
            if (size > 0) Array.Copy(payload, 0, packet, header, size);
            return packet;
        }

        static void Post(Host host, IPEndPoint to, Kind kind, int a, int b, int c)
        {
            Post(host, to, Pack(kind, a, b, c, null, 0));
        }

        static void Post(Host host, IPEndPoint to, byte[] packet)
        {
            try
            {
                host.socket.SendTo(packet, to);
            }
            catch (SocketException)
            {
                // Lost like any datagram: resends and timeouts take care of it.
            }
        }
    }
}
