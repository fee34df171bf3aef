/*
 * Connects to a host as a spectator and turns transport events into relay events. A successful
 * connection fires connectedToServer, and each data message is passed to
 * SerializedEventsQueue.SendEvents.
 */
using UnityEngine;
using UnityEngine.Networking;
using BelvaNia;
using System.IO;

namespace BelvaNia {
  public class EventClient : NetworkPeer {
    string hostName;
    int portNumber;
    int connectionId;
    public string host = "localhost";

    public EventClient(string host, int port) {
      hostName = host;
      portNumber = port;
      InitNetwork(port);
    }

    public void Connect() {
      byte error;
      // The connection completes later; success shows up as a ConnectEvent in
      // ProcessNetworkEvents.
      connectionId = NetworkTransport.Connect(hostId, hostName, portNumber, 0, out error);
      Debug.LogFormat("{0} connect: error={1} connectionId={2}",
        this, error, connectionId);
    }

    public void ProcessNetworkEvents() {
      int outHostId;
      // This local shadows the field, so the id stored by Connect is kept.
      int connectionId;
      int receivedSize;
      byte error;
      // A receive error is logged, but the returned event type is still handled.
      NetworkEventType eventType = NetworkTransport.Receive(
        out outHostId, out connectionId, out channelId, buffer, bufferSize, out receivedSize, out error);
      if (error != (byte)UnityEngine.Networking.NetworkError.Ok) {
        Debug.LogFormat("Client failed to receive: {0}", error);
      }
      switch (eventType) {
        default: break;
        case NetworkEventType.ConnectEvent:
          Debug.LogFormat("{0} connected connectionId={1} channelId={2}",
              this, connectionId, channelId);
          EventsConfiguration.connectedToServer.Dispatch();
          break;
        // Only the first receivedSize bytes of the buffer are wrapped, so bytes left over from an
        // earlier, longer message are ignored.
        case NetworkEventType.DataEvent:
          // Process the event
          SerializedEventsQueue.SendEvents(new MemoryStream(buffer, 0, receivedSize));
          break;
        case NetworkEventType.DisconnectEvent:
          Debug.LogFormat("{0} Disconnected connectionId={1} channelId={2}",
              this, connectionId, channelId);
          break;
      }
    }
  }
}
