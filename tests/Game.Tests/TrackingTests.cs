/*
 * Checks that events built through the Tracking facade reach the registered trackers, and that the
 * HTTP tracker component sends them as request URLs to a local listener. Recorder stands in for a
 * tracker and its event builder at once, joining the event name and each name=value pair into one
 * string per Submit. The HTTP test drives the engine through Next until each request arrives, and
 * it reads the requests in the order they were sent.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using EvbeDex;
using UnityEngine;
using Xunit;

public class TrackingTests : GameTest
{
    /// <summary>
    /// Track returns the recorder itself, so `building` is the one event in progress and a second
    /// Track overwrites an unsubmitted one. Each typed AddParameter goes through the string
    /// overload via ToString, so Track("rg_x"), a=1, b="two" submits "rg_x a=1 b=two".
    /// </summary>
    class Recorder : Tracking.Tracker, Tracking.TrackingEvent
    {
        public readonly List<string> submitted = new List<string>();
        string building;

        public Tracking.TrackingEvent Track(string eventName) { building = eventName; return this; }
        public Tracking.TrackingEvent AddParameter(string name, string value) { building += " " + name + "=" + value; return this; }
        public Tracking.TrackingEvent AddParameter(string name, int value) { return AddParameter(name, value.ToString()); }
        public Tracking.TrackingEvent AddParameter(string name, float value) { return AddParameter(name, value.ToString()); }
        public Tracking.TrackingEvent AddParameter(string name, double value) { return AddParameter(name, value.ToString()); }
        public Tracking.TrackingEvent AddParameter(string name, bool value) { return AddParameter(name, value.ToString()); }
        public void Submit() { submitted.Add(building); }
    }

    class Throwing : Tracking.Tracker
    {
        public Tracking.TrackingEvent Track(string eventName) { throw new InvalidOperationException("down"); }
    }

    [Fact]
    public void Events_reach_every_tracker_past_one_that_throws()
    {
        if (Isolate()) return;
        // Submitting while no tracker is registered must not throw, and the recorder is registered
        // afterwards, so it must not see this event.
        Tracking.Track("rg_before_any_tracker").AddParameter("a", 1).Submit();
        var recorder = new Recorder();
        // Throwing is registered before the recorder, so the assertion holds only if dispatch
        // carries on past the tracker whose Track throws.
        Tracking.RegisterTracker(new Throwing());
        Tracking.RegisterTracker(recorder);

        Tracking.Track("rg_x").AddParameter("a", 1).AddParameter("b", "two").Submit();

        Assert.Equal(new[] { "rg_x a=1 b=two" }, recorder.submitted);
    }

    [Fact]
    public void The_HTTP_tracker_sends_a_game_start_with_escaped_parameters()
    {
        if (Isolate()) return;
        // Port 0 makes the OS choose a free port, which is read and released so HttpListener can
        // bind it for the same loopback address.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        using (var listener = new HttpListener())
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            var tracker = new GameObject("Tracking").AddComponent<HTTPTracking>();
            tracker.eventsURL = "http://127.0.0.1:" + port + "/events/";
            var minigames = tracker.gameObject.AddComponent<MinigameTracking>();

            // The game start is expected as the first request, carrying level 1 and a ticket count
            // of 30. The note is expected second, with "a b&c" form-encoded so that the space
            // becomes + and the & becomes %26.
            minigames.GameStarted(Minigame.Name.Basket, 1);
            Tracking.Track("rg_note").AddParameter("text", "a b&c").Submit();
            var first = Next(listener);
            Assert.Contains("event_name=rg_game_started_Basket", first);
            Assert.Contains("&level=1&tickets_current=30", first);
            var second = Next(listener);
            Assert.Contains("event_name=rg_note&http_device_uid=", second);
            Assert.EndsWith("&text=a+b%26c", second);
        }
    }

    /// <summary>Runs the game until the listener gets a request, answers it and returns its URL.</summary>
    static string Next(HttpListener listener)
    {
        // Polls at most 1000 times, stepping the engine and sleeping 5 ms each time, so the wait
        // is bounded at roughly five seconds plus step time.
        var request = listener.GetContextAsync();
        for (int i = 0; i < 1000 && !request.IsCompleted; i++)
        {
            Engine.Step();
            System.Threading.Thread.Sleep(5);
        }
        Assert.True(request.IsCompleted);
        // Closing the response answers the request. RawUrl keeps both the path and the unparsed
        // query string that the asserts inspect.
        request.Result.Response.Close();
        return request.Result.Request.RawUrl;
    }
}
