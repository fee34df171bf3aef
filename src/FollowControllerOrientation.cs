using UnityEngine;

public class FollowControllerOrientation : MonoBehaviour {

    Quaternion startRotation;

    // Use this for initialization
    void Start() {
        startRotation = transform.rotation;
    }

    // Update is called once per frame
    void Update() {
        if (EvbeDex.SingleInstanceBehavior<MinigameUI>.Instance.GameShouldBePaused())
            return;

        transform.rotation = startRotation * GarteTro.Instance.GetOrientation();
    }
}
