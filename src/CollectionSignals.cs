/*
 * Declares the signal dispatched when the collection opens, on the local queue.
 */
using EvbeDex;

public class CollectionSignals
{
    public static readonly BelvaNia.Signal CollectionOpened = new BelvaNia.Signal(7000, Signals.localQueue);
}
