/*
 * Plays body animation clips through a PlayableGraph whose mixer has a fixed number of inputs.
 * PlayLine looks up a clip by name and schedules it to start after predelay. Update counts that
 * delay down, then connects the clip into the next mixer slot in rotation. Every frame, the active
 * slot's weight rises while all the others fall, which crossfades between clips. The Allow methods
 * expose the requested clip's flags to the head and jaw animators.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Experimental.Director;

/**
 * Smoothly transitions between animation clips controlled with the Unity Playable
 * interface
 */
public class PlayableBodyAnimator : MonoBehaviour
{
  #region components

  [SerializeField] private Animator animator;

  [SerializeField] private ClipInformation[] allClipsInformation;
  private PlayableGraph playableGraph;
  private PlayableHandle animationMixer;
  /// <summary>
  /// Maps each clip's name to its position in allClipsInformation, so a line ID must equal a clip
  /// name. A duplicate clip name makes Dictionary.Add throw in Awake.
  /// </summary>
  private Dictionary<string, int> animationClipIndexes;
  /// <summary>
  /// The mixer slot that is fading in. It is -1 before any clip has played, so the first clip lands
  /// in slot 0.
  /// </summary>
  private int currentActiveClipIndex = -1;
  /// <summary>
  /// Index of the most recently requested clip. It keeps this value after the clip starts, and the
  /// Allow methods read it.
  /// </summary>
  private int delayedUpcomingClipIndex = -1;
  private float delayedUpcomingClipSpeed = 1.0f;
  private float predelayLeft;
  private string nextActiveLineID;
  private float[] inputWeights;

  [SerializeField] private float transitionSpeed = 2;
  [SerializeField] private float predelay = 0.5f;
  [SerializeField] private int maximumClipsMixedSimultaneously = 5;

  #endregion

  #region unity events

  private void Awake()
  {
    animationClipIndexes                = new Dictionary<string, int>();

    for (int i = 0; i < allClipsInformation.Length; ++i)
    {
      animationClipIndexes.Add(allClipsInformation[i].clip.name, i);
    }
  }

  private void OnEnable()
  {
    playableGraph                       = PlayableGraph.CreateGraph();
    var output                          = playableGraph.CreateAnimationOutput("Animator", animator);
    animationMixer                      = playableGraph.CreateAnimationMixerPlayable(maximumClipsMixedSimultaneously);
    output.sourcePlayable               = animationMixer;

    for (int i = 0; i < maximumClipsMixedSimultaneously; ++i)
    {
      animationMixer.SetInputWeight(i, 0.0f);
    }

    // Mirrors the mixer weights so Update can ramp them and only write the ones that change.
    inputWeights                        = new float[maximumClipsMixedSimultaneously];

    playableGraph.Play();
  }

  private void OnDisable()
  {
    // Pairs with the graph being rebuilt in OnEnable.
    playableGraph.Destroy();
  }

  private IEnumerator BindAnimationMixerAfterOneFrame()
  {
    yield return null;
    playableGraph.Play();
  }

  public void PlayLine(string lineID, float speed)
  {
    if (!animationClipIndexes.ContainsKey(lineID))
    {
      Debug.LogWarning("Body Animation clip not found for line " + lineID);
    }
    else
    {
      var upcomingWantedClipIndex = animationClipIndexes[lineID];

      // Requesting the already pending clip leaves its delay running rather than restarting it,
      // and does nothing once that clip has started. A different clip replaces the pending one and
      // restarts the full predelay.
      if (upcomingWantedClipIndex != delayedUpcomingClipIndex)
      {
        predelayLeft                = predelay;
        delayedUpcomingClipIndex    = upcomingWantedClipIndex;
        delayedUpcomingClipSpeed    = speed;
      }
    }
  }

  public bool AllowHeadLookAt()
  {
    if (delayedUpcomingClipIndex == -1)
    {
      return true;
    }
    // Reflects the requested clip from the moment PlayLine is called, before its predelay ends.
    return allClipsInformation[delayedUpcomingClipIndex].allowHeadLookAt;
  }

  public bool AllowEyeLookAt()
  {
    if (delayedUpcomingClipIndex == -1)
    {
      return true;
    }
    return allClipsInformation[delayedUpcomingClipIndex].allowEyeLookAt;
  }

  public bool AllowJawAnimation()
  {
    if (delayedUpcomingClipIndex == -1)
    {
      return true;
    }
    return allClipsInformation[delayedUpcomingClipIndex].allowJawAnimation;
  }

  private int GetNextIndex(int index)
  {
    // Example with 5 inputs: slots go 0, 1, 2, 3, 4 and then wrap to 0, replacing the clip that
    // was placed there five requests earlier.
    return (index + 1) % animationMixer.inputCount;
  }

  private void PlayNextActiveLine()
  {
    var playable = playableGraph.CreateAnimationClipPlayable( allClipsInformation[delayedUpcomingClipIndex].clip );
    playable.speed = delayedUpcomingClipSpeed;
    var nextClipIndex = GetNextIndex(currentActiveClipIndex);
    // Detaches whatever clip occupied this slot so the new one can take its place.
    playableGraph.Disconnect(animationMixer, nextClipIndex);
    playableGraph.Connect(playable, 0, animationMixer, nextClipIndex);
    currentActiveClipIndex = nextClipIndex;
  }

  private void Update()
  {
    // The clip starts on the first frame that predelayLeft drops to zero or below, so the real
    // delay is rounded up to whole frames.
    if (predelayLeft > 0.0f)
    {
      predelayLeft -= Time.deltaTime;
      if (predelayLeft <= 0.0f)
      {
        PlayNextActiveLine();
      }
    }

    for (int i = 0; i < maximumClipsMixedSimultaneously; ++i)
    {
      var currentWeight = inputWeights[i];
      float newWeight;
      if (currentActiveClipIndex == i)
      {
        // With transitionSpeed 2, the new slot reaches full weight in 0.5 seconds while the other
        // slots fade out at the same rate.
        newWeight = Mathf.Clamp01( currentWeight + transitionSpeed * Time.deltaTime );
      }
      else
      {
        newWeight = Mathf.Clamp01( currentWeight - transitionSpeed * Time.deltaTime );
      }

      if (newWeight != currentWeight)
      {
        inputWeights[i]           = newWeight;
        animationMixer.SetInputWeight( i, newWeight );
      }
    }
  }
	#endregion

  /// <summary>
  /// Serializable so these per-clip settings can be edited in the inspector; the flags are read
  /// through the Allow methods.
  /// </summary>
  [System.Serializable]
  private class ClipInformation
  {
    public AnimationClip clip;
    public bool allowJawAnimation = true;
    public bool allowHeadLookAt = true;
    public bool allowEyeLookAt = true;
  }
}
