/*
 * Hides the object on Awake and shows it again once the final wave completes, unsubscribing when
 * destroyed.
 */
using UnityEngine;

public class EnableOnFinished : MonoBehaviour {

    // Use this for initialization
    void Awake () {
        gameObject.SetActive(false);
        TinderTownSignals.OnFinalWaveCompleted.Dispatched += OnFinalWaveFinished;
    }

    void OnFinalWaveFinished()
    {
        gameObject.SetActive(true);
    }

    void OnDestroy()
    {
        TinderTownSignals.OnFinalWaveCompleted.Dispatched -= OnFinalWaveFinished;
    }
}
