// Stand-in for the Unity engine (UnityEngine.Audio mixer snapshots): no sound, so a transition
// changes nothing that can be observed.
namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        public void TransitionTo(float timeToReach)
        {
        }
    }
}
