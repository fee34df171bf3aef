/*
 * Times the life of a thrown, pooled basketball. It plays bounce sounds on its first two hits of
 * the basket floor, then hands itself back to the game and the pool after a delay, after a second
 * floor bounce, or when it falls below y = -1.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class BasketBall : MonoBehaviour {
    #region Constants
    private const string basketEnvMaterialName = "BasketFloor";
    #endregion

    #region Vars
    private int floorBounces = 0;
    private bool firstContact = true;
    #endregion

    #region Methods
    private void Start() {        
        gameObject.tag = "Player";
    }

    private void OnCollisionEnter(Collision coll) {
        if (firstContact) {
            // Only the first collision of any kind starts the 3 s removal, because firstContact
            // blocks repeats.
            LeanTween.delayedCall(gameObject, 3.0f, removeBall);
        }
        firstContact = false;

        if (floorBounces < 2 && coll.collider.material.name.Contains(basketEnvMaterialName)) {
            if (floorBounces == 0) {
                MasterAudio.PlaySound3DAtTransformAndForget("bounce", transform);
            } else if (floorBounces == 1) {
                MasterAudio.PlaySound3DAtTransformAndForget("bounce2", transform);            
                // Whichever delayed removal fires first cancels the other, since removeBall
                // cancels every tween on this object.
                LeanTween.delayedCall(gameObject, 0.5f, removeBall);
            }
            floorBounces++;
        }
    }

    private void OnEnable() {
        // Reset here because pooled balls are re-enabled rather than recreated.
        firstContact = true;
        floorBounces = 0;
    }
    private void Update() {
        if (transform.position.y < -1.0f) {
            removeBall();
        }
    }

    private void removeBall() {
        LeanTween.cancel (gameObject);
        BasketGame game = EvbeDex.SingleInstanceBehavior<BasketGame>.Instance;
        game.BallDespawned();
        ObjectPool.instance.PoolObject(gameObject);
    }

    private void OnDestroy() {
        LeanTween.cancel (gameObject);
    }
    #endregion
}
