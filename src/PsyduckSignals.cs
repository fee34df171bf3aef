/*
 * Signals for this minigame, each with its own id from 5000 to 5005 on the local queue; PrizePool,
 * for example, dispatches PrizePoolReady and PrizeSlot subscribes to it.
 */
using BelvaNia;

public class PsyduckSignals
{
    public static readonly Signal GameStart = new Signal(5000, Signals.localQueue);
    public static readonly Signal GameFinished = new Signal(5001, Signals.localQueue);

    public static readonly Signal PrizePoolReady = new Signal(5002, Signals.localQueue);
    public static readonly Signal GavePrize = new Signal(5003, Signals.localQueue);

    public static readonly Signal SpinStarted = new Signal(5004, Signals.localQueue);
    public static readonly Signal SpinEnded = new Signal(5005, Signals.localQueue);
}
