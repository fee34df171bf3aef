/*
 * Routes tracking calls to whichever trackers have registered themselves, and keeps a per-install
 * id in player preferences. Trackers call RegisterTracker from Awake. Game code calls Track, adds
 * parameters on the returned event, and then calls Submit.
 */
using UnityEngine;
using System;

namespace EvbeDex {
  public static class Tracking {
    static string installationId;
    const string installationIdPrefsKey = "installationId";
    static Tracker tracker;

    public static TrackingEvent Track(string eventName) {
      if (tracker == null) {
        Debug.LogWarningFormat("Tried to track event " + eventName + ", but no tracking handler has been registered");
        // Returns a non-null DummyEvent, so callers can chain AddParameter and Submit even before
        // any tracker registers.
        return new DummyEvent();
      }
      return tracker.Track(eventName);
    }

    public static void RegisterTracker(Tracker newTracker) {
      if (tracker == null) {
        tracker = newTracker;
        return;
      }
      // A single tracker is stored directly. The second registration wraps both in a MultiTracker,
      // and later ones are appended to it in order.
      var multiTracker = tracker as MultiTracker;
      if (multiTracker == null) {
        multiTracker = new MultiTracker();
        multiTracker.trackers.Add(tracker);
        tracker = multiTracker;
      }
      multiTracker.trackers.Add(newTracker);
    }

    public static string GetUserId() {
      // The id is made once per install: the first call generates a GUID and saves it, and later
      // calls and sessions read it back and cache it in the static field.
      if (installationId == null) {
        if (PlayerPrefs.HasKey(installationIdPrefsKey)) {
          installationId = PlayerPrefs.GetString(installationIdPrefsKey);
        } else {
          installationId = System.Guid.NewGuid().ToString();
          PlayerPrefs.SetString(installationIdPrefsKey, installationId);
          PlayerPrefs.Save();
        }
      }
      return installationId;
    }

    public interface Tracker {
      TrackingEvent Track(string eventName);
    }

    public interface TrackingEvent {
      TrackingEvent AddParameter(string name, string value);
      TrackingEvent AddParameter(string name, int value);
      TrackingEvent AddParameter(string name, float value);
      TrackingEvent AddParameter(string name, double value);
      TrackingEvent AddParameter(string name, bool value);
      void Submit();
    }
  }
}
