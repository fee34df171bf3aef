/*
 * Records an undo closure for every handler it attaches, so that Clear can detach all of them at
 * once.
 */
using System;
using System.Collections.Generic;

namespace BelvaNia {
  // Keeps track of listeners, making removal easier.
  public class ListenerList {
    delegate void Unregister();
    List<Unregister> unregisterFunctions = new List<Unregister>();

    public void Add<T>(Signal<T> signal, Signal<T>.EventHandler handler) {
      signal.Dispatched += handler;
      unregisterFunctions.Add(() => {
        signal.Dispatched -= handler;
      });
    }

    public void Add(Signal signal, Signal.EventHandler handler) {
      signal.Dispatched += handler;
      unregisterFunctions.Add(() => {
        signal.Dispatched -= handler;
      });
    }

    /// <summary>Removes all listeners that have been added.</summary>
    public void Clear () {
      // Handlers are detached in the reverse order of addition, and the list is then emptied so a
      // second Clear does nothing.
      for (int i = unregisterFunctions.Count - 1; i >= 0; --i) {
        unregisterFunctions[i]();
      }
      unregisterFunctions.Clear();
    }
  }
}
