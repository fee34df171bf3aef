// The spectator relay over UDP on this machine. The host runs in the test's fresh load context
// (transport on 127.0.0.1); the spectator is a second device with statics of its own: the game as
// loaded in this process's default context, bound to 127.0.0.2. Both are stepped in turn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Loader;
using System.Runtime.Serialization;
using System.Threading;
using BelvaNia;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

/// <summary>
/// Checks that four signals with different argument types, dispatched on the host's remote queue,
/// reach the spectator's handlers after its connect and in dispatch order. A second test checks
/// that the argument serializer reads back its own type but throws on data written for another. The
/// host test gets the spectator by reflection: the default context's copy of this class runs
/// Spectate and hands back a step action, a stop action and the list the spectator records into.
/// The host's wait loop calls that step on every poll.
/// </summary>
public class RelayTests : GameTest
{
    static readonly Signal<int> scored = new Signal<int>(60100, Signals.remoteQueue);
    static readonly Signal<float> timed = new Signal<float>(60101, Signals.remoteQueue);
    static readonly Signal<string> named = new Signal<string>(60102, Signals.remoteQueue);
    static readonly Signal<Vector3> moved = new Signal<Vector3>(60103, Signals.remoteQueue);
    /// <summary>
    /// Filled only by Spectate's handlers and cleared when Spectate starts; the host holds this
    /// same list, so it sees entries as they are added.
    /// </summary>
    static readonly List<string> seen = new List<string>();

    [Fact]
    public void A_batch_on_the_host_remote_queue_is_dispatched_on_a_spectator_in_order()
    {
        if (Isolate()) return;
        // The cast works because the tuple, Action and List types come from the core library,
        // which both load contexts share.
        var (step, stop, spectated) = ((Action, Action, List<string>))AssemblyLoadContext.Default
            .LoadFromAssemblyName(GetType().Assembly.GetName()).GetType(nameof(RelayTests)).GetMethod(nameof(Spectate)).Invoke(null, null);
        try
        {
            var events = new GameObject("EventsConfiguration").AddComponent<EventsConfiguration>();
            events.SetQueues(Signals.localQueue, Signals.remoteQueue);
            events.StartServer();
            // Each poll steps the spectator, sleeps a millisecond and then tests done, with 3000
            // as StepUntil's limit.
            Func<Func<bool>, bool> until = done => Engine.StepUntil(() => { step(); Thread.Sleep(1); return done(); }, 3000);
            Assert.True(until(() => spectated.Contains("connected")));

            scored.Dispatch(7);
            timed.Dispatch(2.5f);
            named.Dispatch("ball");
            moved.Dispatch(new Vector3(1, 2, 3));

            // Five entries are the connect plus one per dispatch; the next assert checks their
            // order and text, such as the Vector3 printing as (1.0, 2.0, 3.0).
            Assert.True(until(() => spectated.Count == 5));
            Assert.Equal(new[] { "connected", "scored 7", "timed 2.5", "named ball", "moved (1.0, 2.0, 3.0)" }, spectated);
        }
        finally
        {
            stop();
            Engine.Reset();
        }
    }

    [Fact]
    public void An_argument_stream_reads_back_its_own_type_and_refuses_a_stream_naming_another()
    {
        if (Isolate()) return;
        var stream = new MemoryStream();
        Serializer<TinderTownSignals.ScoreUpdatedParams>.P.Write(stream, new TinderTownSignals.ScoreUpdatedParams(WaveTarget.Type.Fire, 40, "Fire"));
        Serializer<EventsConfiguration.ServerInfo>.P.Write(stream, new EventsConfiguration.ServerInfo { host = "127.0.0.1", port = 10001 });
        stream.Position = 0;

        TinderTownSignals.ScoreUpdatedParams score;
        Assert.True(Serializer<TinderTownSignals.ScoreUpdatedParams>.P.Read(stream, out score));
        Assert.Equal((WaveTarget.Type.Fire, 40, "Fire"), (score.type, score.score, score.objectName));
        // The stream now holds the ServerInfo, so reading it as score parameters throws rather
        // than returning false.
        Assert.Throws<SerializationException>(() => Serializer<TinderTownSignals.ScoreUpdatedParams>.P.Read(stream, out score));
    }

    /// <summary>The spectator's device: finds the host through discovery and records what it dispatches.</summary>
    public static (Action, Action, List<string>) Spectate()
    {
        NetworkTransport.address = "127.0.0.2";
        Engine.Reset();
        seen.Clear();
        var events = new GameObject("EventsConfiguration").AddComponent<EventsConfiguration>();
        events.SetQueues(Signals.localQueue, Signals.remoteQueue);
        var discovery = new ServerDiscovery();
        // Only the first discovered server is used: nulling discovery ignores later announcements
        // and stops step from polling for them.
        EventsConfiguration.serverDiscovered.Dispatched += server =>
        {
            if (discovery == null) return;
            discovery = null;
            events.StartSpectator(server);
        };
        EventsConfiguration.connectedToServer.Dispatched += () => seen.Add("connected");
        scored.Dispatched += n => seen.Add("scored " + n);
        timed.Dispatched += t => seen.Add("timed " + t.ToString(CultureInfo.InvariantCulture));
        named.Dispatched += s => seen.Add("named " + s);
        moved.Dispatched += v => seen.Add("moved " + v);
        return (() =>
        {
            if (discovery != null) discovery.ProcessNetworkEvents();
            Engine.Step();
        }, () => Engine.Reset(), seen);
    }
}
