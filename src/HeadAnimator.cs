/*
 * Makes the eyes look at a randomly chosen target and turns the neck toward a fixed target.
 * Nothing animates until the scene-loaded signal arrives for this object's own scene. At that
 * point the left and right eye transforms from SceneModifier are added as targets. Each
 * LateUpdate, on top of the animated pose, the eyes re-aim and may switch targets, while the neck
 * blends toward its target. A PlayableBodyAnimator on the same object can turn off the eye look
 * and the head look separately.
 */
using System.Collections.Generic;
using UnityEngine;
using BelvaNia;

/**
 * Animates the eyes and head (if given) of a character, looking around in different directions
 */
public class HeadAnimator : MonoBehaviour 
{
  #region fields

  [Tooltip("Number of seconds between switching targets")]
  public float targetSwitchDelay = 0.5f;
  [Tooltip("Variation in number of seconds between switching targets")]
  public float targetSwitchDelayVariation = 0.1f;
  [Tooltip("When the neck is automatically looking at a target, how much should that automatic look affect the join? 0=0%, 1=100% (looking straight at")]
  [Range(0, 1)]
  [SerializeField] private float neckLookWeight = 0.5f;
  [Tooltip("How quickly should the neck look come into play. If you want to specify in seconds you use x=1/s where s is the number of seconds you want and x is the value you want. If you want it to take 2 seconds you specify 0.5 because 1/2=0.5. If you want it to take 4 seconds you specify 0.25 because 1/4=0.25 - This is used when switching from an animation that use automatick neck look to an animation that do NOT use automatic neck look.")]
  [SerializeField] private float neckBlendSwitchTimescale = 1.0f;
  public Transform leftEye, rightEye;
  [SerializeField] private Transform neck;
  [Tooltip("The objects the eyes will focus on randomly")]
  public List<Transform> targets;

  private Transform           target;
  private Transform           neckTarget;
  /// <summary>
  /// Seconds left until the eyes pick a new target. Because it starts at zero, the first animated
  /// frame already picks again.
  /// </summary>
  private float               switchTargetDelay;
  private bool                sceneLoadComplete;
  private PlayableBodyAnimator playableBodyAnimator;
  private BelvaNia.ListenerList listenerList;
  /// <summary>
  /// Ramps between 0 and 1 at neckBlendSwitchTimescale per second, and is multiplied by
  /// neckLookWeight to get how far the neck turns.
  /// </summary>
  private float               blendedNeckLookWeight;

  #endregion

  #region unity events
  private void Awake()
  {
    listenerList  = new BelvaNia.ListenerList();
    // Registered in Awake and removed in OnDestroy through listenerList.Clear.
    listenerList.Add(Signals.sceneLoaded,               OnSceneLoaded);
    playableBodyAnimator = GetComponent<PlayableBodyAnimator>();
    blendedNeckLookWeight = 0.0f;
  }

  private void OnSceneLoaded(string sceneName)
  {
    // The signal fires for every loaded scene; loads of other scenes are ignored here.
    if (gameObject.scene.name == sceneName)
    {
      AddPlayerCamerasAsTargets();
      sceneLoadComplete = true;
    }
  }

  private void AddPlayerCamerasAsTargets()
  {
    targets.Add( EvbeDex.SingleInstanceBehavior<SceneModifier>.Instance.GetLeftEye() );
    targets.Add( EvbeDex.SingleInstanceBehavior<SceneModifier>.Instance.GetRightEye() );
    // The neck follows the first list entry, which is the left eye only when the inspector list
    // was empty. It never changes when the eyes switch targets.
    neckTarget  = targets[0];
    SetNewTarget();
  }

  private void LateUpdate()
  {
    if (sceneLoadComplete)
    {
      var shouldAnimateEyes = true;
      if (playableBodyAnimator)
      {
        shouldAnimateEyes = playableBodyAnimator.AllowEyeLookAt();
      }

      if (shouldAnimateEyes)
      {
        switchTargetDelay -= Time.deltaTime;
        if (switchTargetDelay < 0.0f)
        {
          // With the defaults 0.5 and 0.1, the next switch comes after a random 0.4 to 0.6
          // seconds, and the same target can be picked again.
          switchTargetDelay = Random.Range(targetSwitchDelay - targetSwitchDelayVariation, targetSwitchDelay + targetSwitchDelayVariation);
          SetNewTarget();
        }

        leftEye.LookAt(target);
        rightEye.LookAt(target);
      }

      if (neck && neckTarget)
      {
        bool shouldApplyTargetLook = true;
        if (playableBodyAnimator)
        {
          shouldApplyTargetLook = playableBodyAnimator.AllowHeadLookAt();
        }

        if (shouldApplyTargetLook)
        {
          // With a timescale of 1 the weight goes from 0 to 1 in one second; a value of 0.5 makes
          // it take two seconds.
          blendedNeckLookWeight = Mathf.Min(blendedNeckLookWeight + Time.deltaTime * neckBlendSwitchTimescale, 1.0f);
        }
        else
        {
          blendedNeckLookWeight = Mathf.Max(blendedNeckLookWeight - Time.deltaTime * neckBlendSwitchTimescale, 0.0f);
        }

        var targetPosition = neckTarget.position;
        var neckPosition = neck.position;
        var directionVector = targetPosition - neckPosition;
        var lookRotationTarget = Quaternion.LookRotation(directionVector, Vector3.left);
        var currentRotation = neck.rotation;
        // Lerps from the current pose. With the default neckLookWeight of 0.5, full blend turns
        // the neck halfway toward facing the target each frame.
        var newRotation = Quaternion.Lerp(currentRotation, lookRotationTarget, blendedNeckLookWeight * neckLookWeight);
        neck.rotation = newRotation;
      }
    }
  }
  #endregion

  #region private methods

  private void SetNewTarget()
  {
    // The integer Random.Range excludes its upper bound, so every list index can be chosen.
    target = targets[ Random.Range(0, targets.Count) ];
  }
  #endregion

  private void OnDestroy()
  {
    listenerList.Clear();
  }
}
