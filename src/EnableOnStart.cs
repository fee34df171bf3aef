/*
 * Hides the object on Awake and reactivates it when the GameStart signal fires, unsubscribing when
 * destroyed.
 */
using UnityEngine;

public class EnableOnStart : MonoBehaviour {

    // Use this for initialization
    void Awake () {
        gameObject.SetActive(false);
        TinderTownSignals.GameStart.Dispatched += OnGameStart;
    }

    void OnGameStart()
    {
        gameObject.SetActive(true);
    }

    void OnDestroy()
    {
        TinderTownSignals.GameStart.Dispatched -= OnGameStart;
    }
}
