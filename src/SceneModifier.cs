/*
 * Abstract single-instance base giving left-eye, right-eye and center camera transforms.
 */
using EvbeDex;
using UnityEngine;

public abstract class SceneModifier : SingleInstanceBehavior<SceneModifier> {
  public abstract Transform GetLeftEye();
  public abstract Transform GetRightEye();
  public abstract Transform GetCenterCamera();
}
