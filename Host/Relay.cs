// The spectator relay's start, two processes on this machine (the game itself never starts it):
//   --server [address]     opens the event server (UDP 10001, discovery broadcasts to port 10002) and
//                          dispatches a signal on the remote queue every second;
//   --spectator [address]  finds a server through discovery, connects and prints what it receives.
// Each binds its sockets to its own loopback address: 127.0.0.1 for a server, 127.0.0.2 for a
// spectator, or the one given. Runs until stopped (Ctrl-C).
using System;
using System.Threading;
using BelvaNia;
using UnityEngine;
using UnityEngine.Networking;

public static class Relay
{
    /// <summary>The server's signal: a line of text on the remote queue.</summary>
    static readonly Signal<string> said = new Signal<string>(60000, Signals.remoteQueue);

    public static int Run(string[] args)
    {
        bool server = args[0] == "--server";
        if (!server && args[0] != "--spectator")
        {
            Console.Error.WriteLine("usage: Host --server [address] | --spectator [address]");
            return 2;
        }
        NetworkTransport.address = args.Length > 1 ? args[1] : server ? "127.0.0.1" : "127.0.0.2";
        Engine.Reset();
        var events = new GameObject("EventsConfiguration").AddComponent<EventsConfiguration>();
        events.SetQueues(Signals.localQueue, Signals.remoteQueue);
        said.Dispatched += text => Debug.Log("Relay: " + text);
        ServerDiscovery discovery = null;
        if (server)
        {
            events.StartServer();
        }
        else
        {
            discovery = new ServerDiscovery();
            EventsConfiguration.serverDiscovered.Dispatched += found =>
            {
                if (discovery == null) return;
                discovery = null;
                events.StartSpectator(found);
            };
        }
        while (!Engine.quitRequested)
        {
            if (discovery != null) discovery.ProcessNetworkEvents();
            if (server && Time.frameCount % 60 == 0) said.Dispatch("second " + Time.frameCount / 60 + " on the server");
            Engine.Step();
            Thread.Sleep((int)(Engine.frameTime * 1000));
        }
        return 0;
    }
}
