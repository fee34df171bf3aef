/*
 * Base for signals identified by a ushort ID; each one registers itself with SignalTypes when
 * constructed, so serialized IDs can be mapped back to it.
 */
using System.IO;
using UnityEngine;

namespace BelvaNia {
    public abstract class SignalBase {
        protected readonly IQueue queue;
        public readonly ushort Id;
        public SignalBase(ushort id, IQueue queue) {
            Id = id;
            this.queue = queue;
            SignalTypes.Register(this);
        }

        public override string ToString() {
            return Id.ToString();
        }

        public abstract void DeserializeAndDispatch(Stream eventStream);
    }
}
