/*
 * Plays one dialogue line at a time from Resources and drives an optional loudness visualizer. Say
 * loads the clip and per-frame loudness bytes and enters Playing. During the predelay the previous
 * sound fades out, then the clip starts. LateUpdate runs a small state machine: Playing counts
 * down the predelay, fires onPreStop shortly before the clip ends and onPlaybackStopped when it
 * stops, and FadingOut lowers the volume to zero. The visualizer is fed loudness scaled by the
 * current volume.
 */
using UnityEngine;

public class SpeechPlayback : MonoBehaviour
{
    public abstract class AudioVisualizer : MonoBehaviour
    {
        public abstract void UpdateLoudness(float loudness);
    }

    [Tooltip("Delay before starting sound")] [SerializeField]
    private float predelay = 0.5f;

    [SerializeField] private float fadeOutSpeed = 2;
    [Tooltip("Unique ID for this character, for internal use, not visible to user")]
    [SerializeField] private string characterId;
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioVisualizer audioVisualizer;
    /// <summary>
    /// One loudness byte covers 1/60 s of audio.
    /// </summary>
    private const float frameInterval = 1.0f / 60.0f; // animation data is sampled at 60 Hz
    private PlaybackState playbackState;
    private float defaultVolume;
    private float predelayLeft;
    private float preStopTimeLeft;
    private AudioClip nextAudioClip;
    private byte[] animationData;
    private System.Action onPlaybackStopped;
    private System.Action onPreStop;
    public float speed = 1.0f;
    /// <summary>
    /// onPreStop fires this many seconds before the clip's end.
    /// </summary>
    private float preStopTime = 0.1f;


    protected void Awake()
    {
        playbackState = PlaybackState.Silent;
        defaultVolume = audioSource.volume;
    }

    /// <summary>
    /// The callbacks are replaced on every call, so a Say during playback redirects the earlier
    /// line's callbacks to the new one.
    /// </summary>
    public void Say(string line_id, System.Action newOnPlaybackStopped, System.Action newOnPreStop = null)
    {
        this.onPlaybackStopped = newOnPlaybackStopped;
        this.onPreStop = newOnPreStop;

        AudioClip clipToPlay = (AudioClip) Resources.Load("Dialog/Sound/" + line_id);
        if (clipToPlay == null)
        {
            Debug.LogWarning("Audio clip not found for line " + line_id);
            // A missing clip still ends with both callbacks, 0.1 s and 0.1 s plus preStopTime
            // later, so callers can always wait for onPlaybackStopped.
            Invoke("DoPreStopCallback", 0.1f);
            Invoke("DoPlaybackStoppedCallback", 0.1f + preStopTime);
            return;
        }

        TextAsset animationAsset = (TextAsset) Resources.Load("Dialog/Animation/" + line_id + "Animation");
        // The loudness data is optional; without it the visualizer gets 0.
        animationData = animationAsset != null ? animationAsset.bytes : null;
        playbackState = PlaybackState.Playing;
        predelayLeft = predelay;
        nextAudioClip = clipToPlay;
    }

    private void DoPlaybackStoppedCallback()
    {
        if (this.onPlaybackStopped != null)
        {
            onPlaybackStopped();
        }
    }

    private void DoPreStopCallback()
    {
        if (this.onPreStop != null)
        {
            onPreStop();
        }
    }

    private void Interrupt()
    {
        if (playbackState == PlaybackState.Playing)
        {
            playbackState = PlaybackState.FadingOut;
        }
        else
        {
            playbackState = PlaybackState.Silent;
        }
    }

    private void LateUpdate()
    {
        if (playbackState == PlaybackState.FadingOut)
        {
            UpdateWhenFadingOut();
        }
        else if (playbackState == PlaybackState.Playing)
        {
            UpdateWhenPlaying();
        }
    }

    private void UpdateWhenFadingOut()
    {
        if (FadeOut())
        {
            playbackState = PlaybackState.Silent;
            if (audioVisualizer != null)
            {
                audioVisualizer.UpdateLoudness(0);
            }
        }
        else
        {
            UpdateVisualizer();
        }
    }

    private void UpdateWhenPlaying()
    {
        // While the predelay runs, whatever the source is still playing fades out; the new clip
        // starts at the default volume once it ends.
        if (predelayLeft > 0.0f)
        {
            FadeOut();
            predelayLeft -= Time.deltaTime;
            if (predelayLeft <= 0.0f)
            {
                audioSource.clip = nextAudioClip;
                audioSource.volume = defaultVolume;
                audioSource.pitch = speed;
                audioSource.Play();
                if (onPreStop != null)
                {
                    // For a 3 s clip, preStopTime 0.1 and speed 1.5, onPreStop fires (3 - 0.1) /
                    // 1.5 ≈ 1.93 s after start; the 0.01 floor covers clips shorter than
                    // preStopTime.
                    preStopTimeLeft = Mathf.Max(0.01f, nextAudioClip.length - preStopTime)/speed;
                }
                else
                {
                    preStopTimeLeft = 0.0f;
                }
            }
        }
        else if (!audioSource.isPlaying)
        {
            // LateUpdate does nothing in the Stopped state, so the stop callback fires once.
            playbackState = PlaybackState.Stopped;
            DoPlaybackStoppedCallback();
        }
        else if (preStopTimeLeft > 0.0f)
        {
            preStopTimeLeft -= Time.deltaTime;
            if (preStopTimeLeft <= 0.0f)
            {
                DoPreStopCallback();
            }
        }

        UpdateVisualizer();
    }

    private bool FadeOut()
    {
        // With fadeOutSpeed 2, a volume of 1 reaches 0 after 0.5 s; it returns true only when
        // silent.
        float volume = Mathf.Max(0, audioSource.volume - fadeOutSpeed*Time.deltaTime);
        audioSource.volume = volume;
        return (volume == 0);
    }

    private void UpdateVisualizer()
    {
        if (audioVisualizer == null)
        {
            return;
        }

        float speakingLoudness;
        if (audioSource.isPlaying)
        {
            float time = audioSource.time;
            // The index follows the playback position, not wall time: at 1.5 s it is 90. A byte of
            // 127 maps to loudness 1.
            int index = (int) (time/frameInterval);
            if (animationData == null || index >= animationData.Length)
            {
                speakingLoudness = 0;
            }
            else
            {
                speakingLoudness = animationData[index]/127.0f;
            }
        }
        else
        {
            speakingLoudness = 0;
        }

        // Scaling by volume over defaultVolume makes the visualizer fade out together with the
        // sound.
        audioVisualizer.UpdateLoudness(speakingLoudness*audioSource.volume/defaultVolume);
    }

    private enum PlaybackState
    {
        Silent,
        Playing,
        FadingOut,
        Stopped
    }
}
