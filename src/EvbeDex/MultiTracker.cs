/*
 * Sends each tracking call to every tracker in the public list. Track asks each tracker for its
 * own event. When a tracker throws, the error is logged and a DummyEvent takes its place. The
 * events are then wrapped in a MultiEvent, which repeats each AddParameter and Submit call on
 * every inner event, in list order.
 */
using static EvbeDex.Tracking;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvbeDex {
	// Tracker that forwards to multiple sub-trackers.
	// Does not handle duplicate trackers and you should not add the same tracker multiple times
	class MultiTracker : Tracker {
		public List<Tracker> trackers = new List<Tracker> ();

		public TrackingEvent Track (string eventName)
		{
			// The count is read once, so the event array matches the list as it was at this
			// moment.
			int numTrackers = trackers.Count;
			var events = new TrackingEvent[numTrackers];
			for (int i = 0; i < numTrackers; i++) {
				try {
					events [i] = trackers [i].Track (eventName);
				} catch (Exception ex) {
					Debug.LogErrorFormat ("Failed to track using \"{0}\": {1}", trackers[i], ex);
					// The dummy keeps every slot non-null, so MultiEvent can call into each slot
					// without checking for null.
					events [i] = new DummyEvent ();
				}
			}
			return new MultiEvent (events);
		}

		private class MultiEvent : TrackingEvent {
			private TrackingEvent[] events;

			public MultiEvent (TrackingEvent[] events)
			{
				this.events = events;
			}

			public TrackingEvent AddParameter (string name, int value)
			{
				// Nothing catches errors here, so an exception from one inner event ends the loop
				// and reaches the caller; later events in the array do not get the parameter.
				for (int i = 0, n = events.Length; i < n; i++) {
					events [i].AddParameter (name, value);
				}
				return this;
			}

			public TrackingEvent AddParameter (string name, double value)
			{
				for (int i = 0, n = events.Length; i < n; i++) {
					events [i].AddParameter (name, value);
				}
				return this;			
			}

			public TrackingEvent AddParameter (string name, bool value)
			{
				for (int i = 0, n = events.Length; i < n; i++) {
					events [i].AddParameter (name, value);
				}
				return this;			
			}

			public TrackingEvent AddParameter (string name, float value)
			{
				for (int i = 0, n = events.Length; i < n; i++) {
					events [i].AddParameter (name, value);
				}
				return this;			
			}

			public TrackingEvent AddParameter (string name, string value)
			{
				for (int i = 0, n = events.Length; i < n; i++) {
					events [i].AddParameter (name, value);
				}
				return this;			
			}

			public void Submit ()
			{
				for (int i = 0, n = events.Length; i < n; i++) {
					// Each Submit is wrapped on its own, so one tracker that throws is logged and
					// the remaining events are still submitted.
					try {
						events [i].Submit ();
					} catch (Exception ex) {
						Debug.LogErrorFormat ("Failed to submit event \"{0}\": {1}", events[i], ex);
					}
				}
			}
		}
	}
}
