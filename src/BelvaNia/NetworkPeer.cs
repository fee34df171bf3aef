/*
 * Shared base for the event server and client. It initializes the transport and opens one socket
 * with a single reliable sequenced channel. It also holds the host id, channel id and receive
 * buffer that the subclasses use when polling.
 */
using UnityEngine;
using UnityEngine.Networking;
namespace BelvaNia {
  public abstract class NetworkPeer {
    protected const int maxConnections = 10;
    protected int channelId;
    protected int hostId;
    protected const int bufferSize = 1024;
    /// <summary>
    /// A single receive buffer serves every poll, so a message must be consumed before the next
    /// poll overwrites it.
    /// </summary>
    protected byte[] buffer = new byte[bufferSize];

    protected void InitNetwork(int portNumber) {
      NetworkTransport.Init();
      OpenSocket(portNumber, out hostId, out channelId);
      Debug.LogFormat("{0} start: channelId={1} hostId={2}", this, this.channelId, this.hostId);
    }

    /// <summary>
    /// Prepares a network socket to connect with other peers.
    /// </summary>
    /// <remarks>
    /// Should be accompanied by periodic calls to `ProcessNetworkEvents`.
    /// </remarks>
    /// 
    /// <param name="portNumber">
    /// The port number used to bind the network socket.
    /// </param>
    /// <param name="hostId">
    /// Returns an ID that corresponds to the network socket.
    /// </param>
    /// <param name="channelId">
    /// Returns an ID that corresponds to the network channel created for this instance.
    /// </param>
    public static void OpenSocket(int portNumber, out int hostId, out int channelId) {
      var config = new ConnectionConfig();
      // Traffic is sent and received through a channel passed
      // to the send and receive functions respectively.  
      // 
      // Executing "human generated" events can send events very frequently.
      // ReliableSequenced uses acknowledged, ordered delivery to ensure events transmit.
      channelId = config.AddChannel(QosType.ReliableSequenced);
      // Up to maxConnections peers can connect through this host, and AddHost binds the socket to
      // the given port.
      var topology = new HostTopology(config, maxConnections);
      hostId = NetworkTransport.AddHost(topology, portNumber);
    }


  }
}
