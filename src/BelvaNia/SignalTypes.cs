/*
 * Static registry from signal ID to signal instance, filled by SignalBase constructors and used to
 * dispatch deserialized events.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BelvaNia {
    public abstract class SignalTypes {
        private static Dictionary<ushort, SignalBase> map = new Dictionary<ushort, SignalBase>();
        protected SignalTypes() { }
        public static void Register(SignalBase signal) {
            // A second signal with the same ID replaces the first.
            map[signal.Id] = signal;
        }
        public static SignalBase Get(ushort signalId) {
            try {
                return map[signalId];
            }
            catch (KeyNotFoundException ) {
                Debug.LogErrorFormat("Unknown signal ID " + signalId);
                throw;
            }
        }
    }
}
