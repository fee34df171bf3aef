/*
 * Checks that callers use the tracking interface correctly, and sends nothing anywhere. Only the
 * most recently started event is kept. A Failure is thrown when a new event starts before that
 * event is submitted, when a parameter name repeats within one event, when a parameter is added
 * after submitting, or when Submit runs twice. The number and bool overloads turn their value into
 * a string and pass it through the string overload, so all parameter checks live in one place.
 */
using System.Collections.Generic;
using System;

namespace EvbeDex
{
	public class ErrorCheckingTracker : Tracking.Tracker {
		public class Failure : System.ApplicationException {
			public Failure(string message) : base(message) {}
		}

		private ErrorCheckingEvent currentEvent;
		
		public Tracking.TrackingEvent Track(string eventName) {
			// On the first call there is no current event, so this check passes.
			if (currentEvent != null && !currentEvent.isSubmitted) {
				throw new Failure("Starting new event \"" + eventName + "\" before submitting previous event \"" + currentEvent.eventName + "\" - did you forget to call Submit?");
			}

			// Replacing the field drops the previous event, so a reference to it kept elsewhere is
			// no longer tracked here.
			currentEvent = new ErrorCheckingEvent(eventName);
			return currentEvent;
		}

		private class ErrorCheckingEvent : Tracking.TrackingEvent {
			private Dictionary<string, string> parameters = new Dictionary<string, string>();
			public readonly string eventName;
			private bool revenueSet;
			public bool isSubmitted;

			public ErrorCheckingEvent(string eventName) {
				this.eventName = eventName;
			}

			public Tracking.TrackingEvent AddParameter(string name, string value) {
				if (isSubmitted) {
					throw new Failure("Event \"" + eventName + "\" already submitted");
				}

				string old;
				// Names are compared across all value types, so AddParameter("n", 3) followed by
				// AddParameter("n", "3") throws.
				if (parameters.TryGetValue(name, out old)) {
					throw new Failure("Parameter \"" + name + "\" set multiple times with values \"" + old + "\" and \"" + value + "\"");
				}

				parameters[name] = value;
				return this;
			}

			public Tracking.TrackingEvent AddParameter(string name, float value) {
				// ToString uses the current culture, so the stored text for 1.5f may differ by
				// locale; only duplicates and order are checked.
				AddParameter(name, value.ToString());
				return this;
			}

			public Tracking.TrackingEvent AddParameter(string name, double value) {
				AddParameter(name, value.ToString());
				return this;
			}

			public Tracking.TrackingEvent AddParameter(string name, int value) {
				AddParameter(name, value.ToString());
				return this;
			}

			public Tracking.TrackingEvent AddParameter(string name, bool value) {
				AddParameter(name, value.ToString());
				return this;
			}

			public void Submit() {
				if (isSubmitted) {
					throw new Failure("Event \"" + eventName + "\" submitted more than once");
				}
				isSubmitted = true;
			}
			
			public override string ToString () {
				return "ErrorCheckingTracker event " + eventName;
			}
		}
	}

}
