/*
 * When the Animator leaves the state this is attached to, fades out each listed Master Audio sound
 * group over fadeOutTime.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class StateMachineSound : StateMachineBehaviour
{
    [SoundGroup]
    public string[] groupsToFadeOutAtExit;
    public float fadeOutTime = 0.3f;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        for (int i = 0, c = groupsToFadeOutAtExit.Length; i < c; ++i)
        {
            MasterAudio.FadeOutAllOfSound(groupsToFadeOutAtExit[i], fadeOutTime);
        }
    }
}
