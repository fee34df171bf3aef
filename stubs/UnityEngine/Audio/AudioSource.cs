// Stand-in for the Unity engine (UnityEngine audio: AudioSource, AudioClip, AudioListener): held
// values only, no sound. A source plays for its clip's length at its pitch on the loop's clock.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        readonly float clipLength;

        /// <summary>For the host and tests: clips are art, so one is only a name and a length in seconds.</summary>
        public AudioClip(string name, float length)
        {
            this.name = name;
            clipLength = length;
        }

        public float length
        {
            get { return clipLength; }
        }
    }

    public sealed class AudioListener : Behaviour
    {
        static float masterVolume = 1f;

        static AudioListener()
        {
            Engine.ResetEvent += () => masterVolume = 1f;
        }

        public static float volume
        {
            get { return masterVolume; }
            set { masterVolume = value; }
        }
    }

    /// <summary>Unity's audio does not follow Time.timeScale, so playback runs on the unscaled clock.</summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip sourceClip;
        [SerializeField] float sourceVolume = 1f;
        [SerializeField] float sourcePitch = 1f;
        bool playing;
        float startTime;
        float oneShotEnd = float.NegativeInfinity;

        public AudioClip clip
        {
            get { return sourceClip; }
            set { sourceClip = value; }
        }

        public float volume
        {
            get { return sourceVolume; }
            set { sourceVolume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return sourcePitch; }
            set { sourcePitch = Mathf.Clamp(value, -3f, 3f); }
        }

        /// <summary>Playback position in the clip, in seconds; 0 when the clip is not playing.</summary>
        public float time
        {
            get { return ClipPlays() ? (Time.unscaledTime - startTime) * sourcePitch : 0f; }
        }

        public bool isPlaying
        {
            get { return ClipPlays() || Time.unscaledTime < oneShotEnd; }
        }

        bool ClipPlays()
        {
            if (!playing || sourceClip == null) return false;
            var position = (Time.unscaledTime - startTime) * sourcePitch;
            return position >= 0f && position < sourceClip.length;
        }

        public void Play()
        {
            if (!CanPlay()) return;
            playing = sourceClip != null;
            startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
            oneShotEnd = float.NegativeInfinity;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null || !CanPlay() || sourcePitch <= 0f) return;
            oneShotEnd = Math.Max(oneShotEnd, Time.unscaledTime + clip.length / sourcePitch);
        }

        bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        internal override void OnEnabled()
        {
            // Unity's default playOnAwake: a source with a clip starts when it is enabled.
            if (sourceClip != null) Play();
        }

        internal override void OnDisabled()
        {
            Stop();
        }
    }
}
