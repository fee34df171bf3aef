/*
 * Keeps one shared record, created on first read of Instance, of the last mini-game scene and the
 * player's exit pose.
 */
using UnityEngine;

public class LastMiniGamePlayed {
  /// <summary>
  /// Null until an exit position is set.
  /// </summary>
  public Vector3? ExitPosition;
  public Quaternion ExitRotation = Quaternion.identity;
  public Minigame.Name LoadedScene;

  public LastMiniGamePlayed() {
  }

  public static LastMiniGamePlayed Instance {
    get {
      if (instance == null) {
        instance = new LastMiniGamePlayed();
      }
      return instance;
    }
  }

  private static LastMiniGamePlayed instance;
}
