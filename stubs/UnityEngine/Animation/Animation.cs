// Stand-in for the Unity engine (legacy Animation and AnimationClip): held values only. A clip is a
// name and a length; Animation.Play plays it for that long on the scaled clock, moving nothing.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        [SerializeField] float clipLength;

        /// <summary>For the host and tests: clips are art, so one is only a name and a length in seconds.</summary>
        public AnimationClip(string name, float length)
        {
            this.name = name;
            clipLength = length;
        }

        public float length
        {
            get { return clipLength; }
        }

        public WrapMode wrapMode { get; set; }

        /// <summary>Would pose the object as the clip does at the given time; the curves are art, so nothing moves.</summary>
        public void SampleAnimation(GameObject go, float time)
        {
        }
    }

    public sealed class Animation : Behaviour
    {
        [SerializeField] AnimationClip defaultClip;
        bool playing;
        float startTime;

        public AnimationClip clip
        {
            get { return defaultClip; }
            set { defaultClip = value; }
        }

        /// <summary>Default and Once (the only wrap modes the game names) both end after one pass.</summary>
        public bool isPlaying
        {
            get { return playing && defaultClip != null && Time.time < startTime + defaultClip.length; }
        }

        /// <summary>Plays the default clip; one that is already playing goes on without rewinding.</summary>
        public bool Play()
        {
            if (defaultClip == null || !isActiveAndEnabled) return false;
            if (!isPlaying) startTime = Time.time;
            playing = true;
            return true;
        }

        internal override void OnEnabled()
        {
            // Unity's default playAutomatically: the default clip starts when the component is enabled.
            Play();
        }

        internal override void OnDisabled()
        {
            playing = false;
        }
    }
}
