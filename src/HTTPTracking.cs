/*
 * Sends each tracked event as an HTTP GET request whose query string carries the event name and
 * its parameters. The component is both the tracker and the event it returns: Track starts a URL
 * in the shared builder, AddParameter calls extend it, and Submit moves the finished URL into a
 * queue. The Start coroutine drains that queue one request at a time, so building an event never
 * waits on the network.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;

//
// NOTE: Despite the values for tracking parameters being
// percent-encoded, the string stored into the URI should be valid UTF-8.
//
// http://docs.unity3d.com/ScriptReference/WWW.EscapeURL.html
//
// I.e., won't work for android, at least
//
public class HTTPTracking : MonoBehaviour, EvbeDex.Tracking.Tracker, EvbeDex.Tracking.TrackingEvent {
  /// <summary>
  /// Holds the URL of the one event being built; it is null from Submit until the next Track, so
  /// parameters can only be added between those two calls.
  /// </summary>
  StringBuilder eventURL;
  Queue<string> outgoingURLs = new Queue<string>();
  /// <summary>
  /// Where the events go; a setting, so that runs and tests can point it at this machine.
  /// </summary>
  public string eventsURL = "http://203.0.113.10/events/";

  #region Tracking.Event

  public EvbeDex.Tracking.TrackingEvent AddParameter(string name, string value) {
    eventURL.Append('&');
    eventURL.Append(name);
    eventURL.Append('=');
    // Only the value is escaped; the parameter name and the event name go into the URL as given.
    eventURL.Append(WWW.EscapeURL(value));
    return this;
  }

  public EvbeDex.Tracking.TrackingEvent AddParameter(string name, float value) {
    return AddParameter(name, value.ToString());
  }

  public EvbeDex.Tracking.TrackingEvent AddParameter(string name, bool value) {
    return AddParameter(name, value.ToString());
  }

  public EvbeDex.Tracking.TrackingEvent AddParameter(string name, double value) {
    return AddParameter(name, value.ToString());
  }

  public EvbeDex.Tracking.TrackingEvent AddParameter(string name, int value) {
    return AddParameter(name, value.ToString());
  }

  public void Submit() {
    outgoingURLs.Enqueue(eventURL.ToString());
    eventURL = null;
  }

  #endregion // Tracking.Event

  #region Tracking.Tracker

  public EvbeDex.Tracking.TrackingEvent Track(string eventName) {
    // A new GUID path segment gives every request its own URL.
    eventURL = new StringBuilder(eventsURL);
    eventURL.Append(System.Guid.NewGuid());
    eventURL.Append('?');
    eventURL.Append("event_name=");
    eventURL.Append(eventName);
    AddParameter("http_device_uid", SystemInfo.deviceUniqueIdentifier);
    return this;
  }

  #endregion // Tracking.Tracker

  public void Awake() {
    EvbeDex.Tracking.RegisterTracker(this);
  }

  IEnumerator Start () {
    // The real-time wait keeps polling once a second even when the time scale is zero, and each
    // request is awaited before the next URL is dequeued.
    WaitForSecondsRealtime wait = new WaitForSecondsRealtime(1.0f);
    for(;;) {
      while (outgoingURLs.Count == 0) {
        yield return wait;
      }

      string url = outgoingURLs.Dequeue();
      WWW request = new WWW(url);
      yield return request;
    }
  }

}
