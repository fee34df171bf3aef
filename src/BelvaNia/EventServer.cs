/*
 * Hosts the relay: it advertises itself through broadcast discovery, tracks connected spectators
 * and forwards each batch of serialized remote events to all of them. EventsConfiguration polls
 * ProcessNetworkEvents every frame and registers SendOutgoingEvents as a listener on the remote
 * queue. Data sent by spectators is only logged.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using BelvaNia;
using System;

namespace BelvaNia {

  public class EventServer : NetworkPeer {
    const int broadcastInterval = 1000; // milliseconds

    List<int> clientConnectionIds = new List<int>();

    #region Constructors

    public EventServer(int port) {
      InitNetwork(port);

      // The discovery payload names the device by model and operating system. A listener must use
      // the same broadcast port, key and version to receive it.
      var payload = Encoding.UTF8.GetBytes(SystemInfo.deviceModel + " " + SystemInfo.operatingSystem);
      byte error;
      NetworkTransport.StartBroadcastDiscovery(hostId, ServerDiscovery.broadcastPort, ServerDiscovery.key, ServerDiscovery.version, ServerDiscovery.subversion,
          payload, payload.Length, broadcastInterval, out error);
      if (error != (byte)UnityEngine.Networking.NetworkError.Ok) {
        // A failure here aborts construction, so StartServer throws before any queue listener is
        // wired.
        throw new NetworkError("Failed to start broadcast discovery", error);
      }
    }

    #endregion

    public void ProcessNetworkEvents() {
      int outHostId;
      int connectionId;
      int receivedSize;
      byte error;
      NetworkEventType eventType = NetworkTransport.Receive(
        out outHostId, out connectionId, out channelId, buffer, bufferSize, out receivedSize, out error);
      if (error != (byte)UnityEngine.Networking.NetworkError.Ok) {
        Debug.LogFormat("Server failed to receive: {0}", error);
      }
      switch (eventType) {
        default: break;
        case NetworkEventType.ConnectEvent:
          Debug.LogFormat("Connected hostId={0} connectionId={1} channelId={2}", outHostId, connectionId, channelId);
          // Maintain set of connections
          var index = clientConnectionIds.BinarySearch(connectionId);
          // The list stays sorted so that BinarySearch works. A miss returns the complement of the
          // insertion point: for ids [2, 5] and new id 3 it returns -2, and ~(-2) = 1 inserts 3
          // between them. An id that is already present is not added again.
          if (index < 0) {  // not found
            clientConnectionIds.Insert(~index, connectionId);
          }
          EventsConfiguration.newClient.Dispatch();
          break;
        case NetworkEventType.DataEvent:
          // Process the event
          Debug.LogFormat("Data hostId={0} connectionId={1} channelId={2} buffer={3}", outHostId, connectionId, channelId, buffer);
          break;
        case NetworkEventType.DisconnectEvent:
          Debug.LogFormat("Disconnected hostId={0} connectionId={1} channelId={2}", outHostId, connectionId, channelId);
          // Disconnects for ids that were never recorded are ignored.
          index = clientConnectionIds.BinarySearch(connectionId);
          if (index >= 0) {
            clientConnectionIds.RemoveAt(index);
          }
          break;
      }
    }
    public void SendOutgoingEvents(MemoryStream stream) {
      // The byte count comes from Position, so the caller must leave the stream positioned just
      // past its data.
      long bufferSize = stream.Position;
      Debug.LogFormat("Sending {0} bytes to {1} clients", bufferSize, clientConnectionIds.Count);
      if (bufferSize == 0) {
        return;
      }
      stream.Position = 0;
      // GetBuffer returns the whole backing array, which can be longer than the data, so only
      // bufferSize bytes are sent. For example, 40 bytes in a 256-byte array sends 40 bytes.
      var buffer = stream.GetBuffer();
      int sent = 0, failed = 0;
      for (int i = 0; i < clientConnectionIds.Count; ++i) {
        var connectionId = clientConnectionIds[i]; // copy
        // QosType.ReliableSequenced uses acknowledged transfer for guaranteed delivery.
        // https://docs.unity3d.com/Manual/UNetUsingTransport.html
        byte error;
        // A failed send is counted and skipped, and the remaining spectators still receive the
        // batch.
        NetworkTransport.Send(hostId, connectionId, base.channelId, buffer, (int)bufferSize, out error);
        if (error != (byte)UnityEngine.Networking.NetworkError.Ok) {
          Debug.LogWarningFormat("Failed to send connection {0}: {1}", connectionId, error);
          ++failed;
        } else {
          ++sent;
        }
      }
      Debug.LogFormat("Sent to {0} peers; {1} failures", sent, failed);
    }
  }
}
