using UnityEngine;
using UnityEngine.Networking;
using System.Text;

namespace BelvaNia {
    // Minimal single host discovery support
    // The system is designed as follows:
    // - a BelvaNia Server broadcasts its existence to LAN
    // - client games listen out for that packet and get the server address/port info
    public class ServerDiscovery {
    #region MM
        public const int broadcastPort = 10002; // To minimize chance of confusion with other UDP services, pick relatively random network port
        public const int key = 1000; // shared unique key (shouldn't be generated at runtime)
        public const int version = 1; // shared game version
        public const int subversion = 0; // shared game subversion
        private int hostId;
        private int channelId;
        private const int bufferSize = 1024;
        private byte[] buffer = new byte[bufferSize];
    #endregion

        public ServerDiscovery() {
            NetworkTransport.Init();
            NetworkPeer.OpenSocket(broadcastPort, out hostId, out channelId);
            byte error;
            NetworkTransport.SetBroadcastCredentials(hostId, key, version, subversion, out error);
            if (error != 0) {
                throw new NetworkError("Failed to set broadcast credentials", error);
            }            
        }

        public void ProcessNetworkEvents() {
            #region Get event
            int receivedHostId;
            byte error;
            int receivedSize;
            NetworkEventType networkEvent = NetworkTransport.ReceiveFromHost(hostId, out receivedHostId, out channelId, buffer, bufferSize, out receivedSize, out error);
            if (error != 0) {
                Debug.LogFormat("{0} failed to receive: {1}", this, error);
                return;
            }
            #endregion 
            switch (networkEvent) {
                case NetworkEventType.BroadcastEvent: // Ignore everything else
                    HandleBroadcastEvent();
                    break;
            }
        }

        private void HandleBroadcastEvent() {
            byte error;
            EventsConfiguration.ServerInfo serverInfo = new EventsConfiguration.ServerInfo();
            #region Unpack broadcast data
            NetworkTransport.GetBroadcastConnectionInfo(hostId, out serverInfo.host, out serverInfo.port, out error);
            if (error != 0) {
                Debug.LogWarningFormat("GetBroadcastConnectionInfo failed: {0}", error);
                return; // we failed, exit
            }

            int messageSize;
            NetworkTransport.GetBroadcastConnectionMessage(hostId, buffer, bufferSize, out messageSize, out error);
            if (error != 0) {
                Debug.LogWarningFormat("GetBroadcastConnectionMessage failed: {0}", error);
                return; // we failed, exit
            }
            serverInfo.description = Encoding.UTF8.GetString(buffer, 0, messageSize);

            Debug.LogFormat("Got server {0} port {1} info {2}", serverInfo.host, serverInfo.port, serverInfo.description);
            EventsConfiguration.serverDiscovered.Dispatch(serverInfo);
            #endregion
        }
    }
}
