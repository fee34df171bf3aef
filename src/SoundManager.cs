/*
 * Maps game events to named MasterAudio sounds, which it plays, fades out or fires as custom
 * events; several methods have empty bodies. A static Instance points to the SoundManager that ran
 * Awake most recently and is cleared on destroy. Playlists can also start after a delay through a
 * coroutine.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    private static SoundManager instance;
    
    /// <summary>
    /// Null before Awake and after OnDestroy; destroying any SoundManager clears it, even one that
    /// was replaced.
    /// </summary>
    public static SoundManager Instance {
        get { return instance; } 
    }

    private void Awake() {
        instance = this;
    }

    private void OnDestroy() {
        instance = null;
    }
    
    public void OnWaveStarted(int waveNumber)
    {
        MasterAudio.FireCustomEvent("alarmbell", transform.position, true);
    }
    
    public void OnWaveCompleted(int waveNumber)
    {
        MasterAudio.FireCustomEvent("harp", transform.position, true);
    }
    
    /// <summary>
    /// Starts the spray and hose sounds together and, when isCritical is true, adds Kettle, which
    /// HoseStoppedShooting and both refill methods fade out.
    /// </summary>
    public void HoseStartShooting(bool isCritical)
    {
        PlaySound("SprayStart");
        MasterAudio.FireCustomEvent("PlayHose", transform.position, true);
        PlaySound("SprayLoop");
        PlaySound("FireHoseStart");
        PlaySound("FireHoseloop");
        if (isCritical)
        {
            PlaySound("Kettle");
        }
    }

    /// <summary>
    /// Fades out a fixed list of hose sounds, each with its own fade time, from 0.01 to 1 second.
    /// </summary>
    public void HoseStoppedShooting()
    {
        PlaySound("SprayEnd");
        FadeOutSound("SprayLoop", 0.8f);

        PlaySound("SprayEnd");
        FadeOutSound("SprayLoop", 1.0f);
        FadeOutSound("TrumpetTest", 0.8f);
        FadeOutSound("UniVibeTest", 0.4f);
        FadeOutSound("ZaptTest", 0.2f);
        FadeOutSound("ZaptTest2", 0.2f);
        FadeOutSound("FireHose", 0.2f);
        FadeOutSound("FruitShoot", 0.2f);
        FadeOutSound("BubblesHose2", 0.2f);
        FadeOutSound("SprayStart", 0.01f);
        FadeOutSound("FireHoseStart", 0.5f);
        FadeOutSound("FireHoseloop", 0.8f);
        FadeOutSound("Kettle", 0.1f);
        FadeOutSound("BoyChoir", 0.4f);
        FadeOutSound("AlienHoseShot1", 0.2f);
        FadeOutSound("AlienHoseShot2", 0.2f);
        FadeOutSound("GuitarHose", 0.2f);
    }

    public void OnHoseEnteringEmptyState()
    {
        PlaySound("AirRelease");
    }
    
    /// <summary>
    /// HoseEmptyStopped fades out WaterOut and WaterOutStraw but not the TrumpetOut event fired
    /// here.
    /// </summary>
    public void HoseEmptyStart()
    {
        PlaySound("WaterOut");
        PlaySound("WaterOutStraw");
        MasterAudio.FireCustomEvent("TrumpetOut", transform.position, true);
    }

    public void HoseEmptyStopped()
    {
        FadeOutSound("WaterOut", 0.5f);
        FadeOutSound("WaterOutStraw", 0.5f);
    }

    public void GeneralWaterHitStartedSound(Transform transform)
    {
    }

    public void WallHitSound(Transform transform)
    {
    }

    public void GeneralWaterHitStoppedSound(Transform transform)
    {

    }

    public void FirePopUpStartedSound(Transform transform)
    {
        PlaySoundAt("TargetPop", transform);
    }

    public void FirePopUpSound(Transform transform)
    {
    }

    public void FirePopUpStoppedSound(Transform transform)
    {
        
    }

    /// <summary>
    /// The single-argument overload treats the hit as a Fire target.
    /// </summary>
    public void ScoreSound(Transform transform)
    {
        ScoreSound(transform, WaveTarget.Type.Fire);
    }

    /// <summary>
    /// Only Fire plays a sound, TargetDrop at the given transform; Bonus and every other type stay
    /// silent.
    /// </summary>
    public void ScoreSound(Transform transform, WaveTarget.Type waveTargetType)
    {
        switch (waveTargetType)
        {
            default: break;
            case WaveTarget.Type.Fire:
                PlaySoundAt("TargetDrop",transform);
                break;
            case WaveTarget.Type.Bonus:
                
                break;
        }
    }

    public void GroundHitStarted(Transform transform)
    {
    }

    public void GroundHitSound(Transform transform)
    {
    }

    public void GroundHitStopped(Transform tranform)
    {
        
    }

    /// <summary>
    /// Plays the counter sound at the given transform and fades out the empty and Kettle sounds as
    /// the refill begins.
    /// </summary>
    public void AmmoRefillStarted(Transform transform)
    {
        PlaySoundAt("ScoreBoardCounter", transform);
        FadeOutSound("WaterOut", 0.5f);
        FadeOutSound("WaterOutStraw", 0.5f);
        FadeOutSound("Kettle", 0.5f);
    }

    public void AmmoRefillStopped()
    {
        FadeOutSound("WaterOut", 0.5f);
        FadeOutSound("WaterOutStraw", 0.5f);
        FadeOutSound("Kettle", 0.5f);
    }

    private void PlaySound(string name)
    {
        MasterAudio.PlaySound(name);
    }

    private void FadeOutSound(string name, float fadeTime)
    {
        MasterAudio.FadeOutAllOfSound(name, fadeTime);
    }

    /// <summary>
    /// Plays at the given transform through MasterAudio's 3D call; PlaySoundAtForget uses the
    /// AndForget variant.
    /// </summary>
    private void PlaySoundAt(string name, Transform transform)
    {
        MasterAudio.PlaySound3DAtTransform(name, transform);
    }
    private void PlaySoundAtForget(string name, Transform transform)
    {
        MasterAudio.PlaySound3DAtTransformAndForget(name, transform);
    }

    public void PlayPlaylistAfterDelay(string PlaylistName, float delay)
    {
        StartCoroutine(PlayPlaylistAfterDelayCoroutine(PlaylistName, delay));
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so a timeScale of 0 also holds back the playlist.
    /// </summary>
    private IEnumerator PlayPlaylistAfterDelayCoroutine(string PlaylistName, float delay)
    {
        yield return new WaitForSeconds(delay);
        MasterAudio.StartPlaylist(PlaylistName);
    }
}
