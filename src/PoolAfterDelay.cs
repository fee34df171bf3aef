/*
 * Returns its object to the shared pool a set number of seconds after each enable.
 */
using UnityEngine;

public class PoolAfterDelay : MonoBehaviour {
  private CountdownTime delayTimer;

  // Time in seconds to countdown
  [SerializeField]
  public float delayBeforeReturnToPool = 2.5f;

  /// <summary>
  /// A new countdown on every enable restarts the delay each time the object is reused. Pooling
  /// deactivates the object, which stops Update.
  /// </summary>
  private void OnEnable() {
    delayTimer = new CountdownTime(delayBeforeReturnToPool);
  }

  void Update() {
    delayTimer.Countdown(Time.deltaTime);

    if (delayTimer.HasEnded) {
      ObjectPool.instance.PoolObject(this.gameObject);
    }
  }
}
