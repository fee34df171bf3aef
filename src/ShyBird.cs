/*
 * Swaps a seated bird for its flying counterpart when told to take flight. It sends the bird along
 * BirdMovement's path and destroys the whole bird object when the flight ends.
 */
using UnityEngine;

public class ShyBird : MonoBehaviour {
    private GameObject seatedBird;
    private GameObject flyingBird;
    private BirdMovement birdMovement;

    void Start() {
        seatedBird = EvbeDex.Find.ChildByName(this, "SeatedBird");
        flyingBird = EvbeDex.Find.ChildByName(this, "FlyingBird");
        birdMovement = EvbeDex.Find.ComponentOnGameObject<BirdMovement>(this, flyingBird);
    }

    public void TakeFlight() {
        // Clearing the parent keeps the bird at its world position while freeing it from the
        // parent's transform.
        transform.parent = null;

        seatedBird.SetActive(false);
        flyingBird.SetActive(true);

        birdMovement.Fly(() => {
            Destroy(gameObject); // The birds don't get reused
        });
        
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransform("BirdsFlyOff");
    }
}
