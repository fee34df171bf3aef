using UnityEngine;
using DarkTonic.MasterAudio;

/**
 * Meant to be put on a game object in the world, triggers certain world Audio when needed
 */
public class WorldAudio : MonoBehaviour 
{
  #region unity events

  private void Start() 
  {
    Signals.sceneLoaded.Dispatched += OnSceneLoaded;
  }

  private void OnDestroy()
  {
    Signals.sceneLoaded.Dispatched -= OnSceneLoaded;
  }
  #endregion

  #region event listeners
  // use when you play from a group which has audio locations...select 'world position'
  // or events where you still want the audio to emanate from a location in the game.
  private void OnSceneLoaded( string sceneName )
  {
    MasterAudio.FireCustomEvent("startmusic", 
                                transform.position, // move location
                                true // allow nested
                                );
  }
  #endregion
}
