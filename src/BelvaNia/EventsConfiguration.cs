/*
 * Sets up the event relay in one of three modes and pumps it every frame. SetQueues must supply
 * the local and remote queues before StartLocal, StartServer or StartSpectator wires listeners
 * onto them. Local mode delivers both queues on this device. Server mode also forwards remote
 * events to connected spectators. Spectator mode delivers only local events and receives the
 * host's events over the network. Update polls discovery, server and client, then flushes the
 * status, remote and local queues.
 */
using EvbeDex;
using UnityEngine;
using UnityEngine.Networking;
using System.Net.Sockets;

namespace BelvaNia {
  // Flushes the queues before the other scripts' Update, so that a signal queued in physics (a
  // hammer hit) is handled before the hammer clears its force for the next frame.
  [DefaultExecutionOrder(-100)]
  public class EventsConfiguration : SingleInstanceBehavior<EventsConfiguration> {
    public string serverHost = "localhost";
    const int portNumber = 10001;
    SerializedEventsQueue localQueue, remoteQueue;
    bool running = false;
    EventServer server;
    EventClient client;
    ServerDiscovery discovery;
    // The event queue that handles serializing/deserializing the above events.
    public static SerializedEventsQueue eventSystemQueue = new SerializedEventsQueue("eventSystem");

    // Events
    public static Signal newClient = new Signal(65000, eventSystemQueue);
    /// <summary>
    /// These status signals share eventSystemQueue with newClient; Start attaches that queue's
    /// delivery listener.
    /// </summary>
    public static Signal connectedToServer = new Signal(65001, eventSystemQueue);
    public static Signal eventSystemReady = new Signal(65002, eventSystemQueue);
    public static Signal<ServerInfo> serverDiscovered = new Signal<ServerInfo>(65003, eventSystemQueue);

    [System.Serializable]
    public struct ServerInfo {
      public string host;
      public int port;
      public string description;
    }

    void Start() {
      eventSystemQueue.listeners += SerializedEventsQueue.SendEvents;
    }

    /// Supports sending events before network connection established.
    /// I.e. events fired before the instance is ready. The traffic on this queue should be very low.
    public void SetQueues(SerializedEventsQueue localQueue, SerializedEventsQueue remoteQueue) {
      this.localQueue = localQueue;
      this.remoteQueue = remoteQueue;
    }

    // Note: no remote events
    public void StartLocal() {
      localQueue.listeners += SerializedEventsQueue.SendEvents;
      remoteQueue.listeners += SerializedEventsQueue.SendEvents;
      SetRunning();
    }

    public void StartServer() {
      // Remote events get two listeners: the server forwards each batch to spectators, and
      // SendEvents also handles it on this device.
      server = new EventServer(portNumber);
      localQueue.listeners += SerializedEventsQueue.SendEvents;
      remoteQueue.listeners += server.SendOutgoingEvents;
      remoteQueue.listeners += SerializedEventsQueue.SendEvents;
      Debug.Log("Started as server - waiting for client to connect");
      // The relay reports ready only once a spectator connects. newClient fires on every
      // connection, so each later client dispatches eventSystemReady again.
      newClient.Dispatched += () => {
        Debug.Log("Client connected");
        SetRunning();
      };
    }

    public void StartSpectator(ServerInfo server) {
      client = new EventClient(server.host, server.port);
      client.Connect();
      // In spectator mode remoteQueue gets no listener; the host's events arrive through the
      // client instead.
      localQueue.listeners += SerializedEventsQueue.SendEvents;
      // Don't send any local events.
      Debug.Log("Waiting for connection to server");
      connectedToServer.Dispatched += () => {
        Debug.Log("Connected to server");
        SetRunning();
      };
    }

    void SetRunning() {
      eventSystemReady.Dispatch();
      running = true;
    }

    void Update () {
      // Each peer takes at most one network event per poll, so the frame rate limits how fast
      // events are received.
      if (discovery != null) {
        discovery.ProcessNetworkEvents();
      }
      if (server != null) {
        server.ProcessNetworkEvents();
      }
      if (client != null) {
        client.ProcessNetworkEvents();
      }
      eventSystemQueue.Flush();
      remoteQueue.Flush();
      localQueue.Flush();
    }
  }

}
