/*
 * Declares one shared signal, id 8000 on the local queue.
 */
using BelvaNia;

public class BasketSignals {
	public static readonly Signal GameFinished = new Signal(8000, Signals.localQueue);
}
