using BelvaNia;

/**
 * Holder class for game-specific signals
 */
public class SlowpokeSignals
{
	public static readonly Signal GameFinished = new Signal(4000, Signals.localQueue);
}
