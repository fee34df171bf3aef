/*
 * A tracking event that records and sends nothing; every AddParameter returns this same instance,
 * so chained calls on it still work and Submit can safely end the chain.
 */
using static EvbeDex.Tracking;

namespace EvbeDex {
	public class DummyEvent : TrackingEvent {
		public TrackingEvent AddParameter(string name, float value) {
			return this;
		}
		public TrackingEvent AddParameter(string name, bool value) {
			return this;
		}
		public TrackingEvent AddParameter(string name, double value) {
			return this;
		}
		public TrackingEvent AddParameter(string name, int value) {
			return this;
		}
		public TrackingEvent AddParameter(string name, string value) {
			return this;
		}

		public void Submit() {}

		public override string ToString () {
			return "DummyEvent";
		}
	}

}
