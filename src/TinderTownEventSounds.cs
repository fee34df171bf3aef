/*
 * Starts the FireManPlaylist two seconds after each GameStart signal, subscribing in Awake and
 * unsubscribing in OnDestroy.
 */
using UnityEngine;

public class TinderTownEventSounds : MonoBehaviour {

    private void Awake() {
        TinderTownSignals.GameStart.Dispatched += OnStartGame;
    }

    private void OnDestroy() {
        TinderTownSignals.GameStart.Dispatched -= OnStartGame;
    }

    private void OnStartGame() {
        SoundManager.Instance.PlayPlaylistAfterDelay("FireManPlaylist", 2.0f);
    }
}
