/*
 * Queues signals as bytes and delivers them in batches. Add writes a signal's ushort ID and any
 * argument to the front buffer, Flush swaps buffers and hands the filled one to listeners, and
 * SendEvents reads such a buffer back, dispatching each signal through SignalTypes.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;

namespace BelvaNia {
    // Put signals on the Queue to have them invoked.
    public class SerializedEventsQueue : IQueue {
        public string Name { get; private set; }

        public SerializedEventsQueue(string name) {
            Name = name;
        }

        public override string ToString() {
            return Name;
        }

        public void Add(Signal signal) {
            // Serialization format: 
            // 1. Signal ID
            ushort signalID = signal.Id;
            // A signal with no argument is just its two-byte ID, so the reader tells from the ID
            // alone whether an argument follows.
            Serializer<ushort>.P.Write(eventStream, signalID);
        }

        public void Add<T>(Signal<T> signal, T arg) {
            // 1. Event ID
            ushort signalID = signal.Id;
            Serializer<ushort>.P.Write(eventStream, signalID);
            // 2. Signal argument
            Serializer<T>.P.Write(eventStream, arg);
        }

        [Serializable]
        public class MaxConsequentialFlushesReached : Exception {
            public MaxConsequentialFlushesReached(string message) : base(message) { }
        }
        public delegate void Listener(MemoryStream eventStream);
        public event Listener listeners;
        /// <summary>
        /// Flush throws on its 10th pass, so at most 9 batches reach listeners per call.
        /// </summary>
        public int maxConsequentialFlushes = 10;

        public void Flush() {
            int consequentialFlushes = 0;
            // A non-zero position means something was written since the last swap, including
            // signals added by listeners during the previous batch.
            while (eventStream.Position != 0) {
                #region Flush queue burst protection
                if (++consequentialFlushes >= maxConsequentialFlushes) {
                    throw new MaxConsequentialFlushesReached("Aborting flushing after " + consequentialFlushes + " iterations (is there a recursive signal?)");
                }
                #endregion
                #region Swap buffers
                // Swapping before calling listeners sends any signals they add into the emptied
                // front buffer, so those signals are delivered on the next pass rather than mixed
                // into the batch being read.
                MemoryStream tmp = eventStream;
                eventStream = backEventStream;
                backEventStream = tmp;
                // cycle buffers
                eventStream.Position = 0;
                eventStream.SetLength(0);
                #endregion
                if (listeners != null) {
                    listeners(backEventStream);
                }
            }
        }
        #region Buffers
        private MemoryStream eventStream = new MemoryStream();
        private MemoryStream backEventStream = new MemoryStream();
        #endregion

        public static void SendEvents(Stream events) {
            #region Reset read head of the stream
            // Reads from the start, wherever the writer left the position.
            events.Position = 0;
            #endregion

            #region Read from stream
            int dispatchedSignals = 0;
            while (true) {
                // 1. Check for signalId
                ushort signalId;
                // Stops when fewer than two bytes remain.
                if (!Serializer<ushort>.P.Read(events, out signalId)) {
                    break;
                }
                // An unknown ID makes SignalTypes.Get log and rethrow; the signal object reads its
                // own argument bytes.
                SignalTypes.Get(signalId).DeserializeAndDispatch(events);
                ++dispatchedSignals;
            }
            #endregion
        }
    }
}
