/*
 * Declares game-level signals as static readonly fields, each created once with its own numeric ID
 * on Signals.localQueue. Only the first one carries an int payload.
 */
using BelvaNia;
using UnityEngine;


/**
 * Holder class for game-specific signals
 */
public class WorldSignals
{
  public static readonly Signal<int> AttractionUnlockButtonPressed = new Signal<int>(3000, Signals.localQueue);
  public static readonly Signal PlayerAvatarMovement = new Signal(3001, Signals.localQueue);
  
  public static readonly Signal PassAndPlayPickAttraction = new Signal(3010, Signals.localQueue);
  public static readonly Signal PassAndPlayCancelPickAttraction = new Signal(3011, Signals.localQueue);
}
