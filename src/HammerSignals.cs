/*
 * Declares the game's shared signals as static fields, so senders and listeners need no references
 * to each other. Each signal has a distinct id and uses the local queue. The int or float type
 * argument is the payload, such as an item uid or a table-hit velocity.
 */
using RGReload.Common;
using UnityEngine;

public class HammerSignals : MonoBehaviour
{
    public static readonly BelvaNia.Signal<int> OnHitObject = new BelvaNia.Signal<int>(9000, Signals.localQueue);
    public static readonly BelvaNia.Signal<float> OnHitTableWithVelocity= new BelvaNia.Signal<float>(9001, Signals.localQueue);
    public static readonly BelvaNia.Signal OnTrapRelease= new BelvaNia.Signal(9002, Signals.localQueue);
    public static readonly BelvaNia.Signal<float> RequestHammerStickToTableWithTimeScale = new BelvaNia.Signal<float>(9003, Signals.localQueue);
    public static readonly BelvaNia.Signal OnGameEnd = new BelvaNia.Signal(9004, Signals.localQueue);
    public static readonly BelvaNia.Signal OnCurrentTableEmpty = new BelvaNia.Signal(9005, Signals.localQueue);
    public static readonly BelvaNia.Signal<int> OnNewTableSpawned = new BelvaNia.Signal<int>(9006, Signals.localQueue);
    public static readonly BelvaNia.Signal<int> OnItemRemovedFromTable = new BelvaNia.Signal<int>(9007, Signals.localQueue);
}
