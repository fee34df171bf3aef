/*
 * Contracts to write and read a value on a stream, with Read reporting success, and to queue
 * signals.
 */
using System.IO;
using UnityEngine;

namespace BelvaNia {
    public interface ISerializer<T> {
        void Write(Stream s, T value);
        bool Read(Stream s, out T result);
    }

    public interface IQueue {
        void Add(Signal signal);
        void Add<T>(Signal<T> signal, T arg);
    }
}
