/*
 * Uses the main camera itself for the left eye, right eye and center, so there is no separate eye
 * rig. After each scene load it caches the camera transform and adds a CameraFade once a main
 * camera exists.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GearVRSceneModifier : SceneModifier {
  Transform mainCameraTransform;
  
  void Start() {
    SceneManager.sceneLoaded += OnSceneLoaded;
  }

  public override void OnDestroy() {
    base.OnDestroy();
    SceneManager.sceneLoaded -= OnSceneLoaded;
  }

  void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode) {
    Debug.Log("GearVRSceneModifier scene loaded");
    
    // Started before the null check, so the fade is still added when the main camera appears some
    // frames later.
    StartCoroutine(ApplyFadeWhenAble());

    Camera mainCamera = Camera.main;
    
    if (mainCamera == null) {
      Debug.Log("No main camera in newly loaded scene");
      return;
    }

    mainCameraTransform = mainCamera.transform;
  }

  IEnumerator ApplyFadeWhenAble() {
    while (Camera.main == null) { yield return null; }

    EvbeDex.Find.ComponentOrCreate<CameraFade>(Camera.main.gameObject);
  }
  
  public override Transform GetLeftEye() { return GetMainCameraTransform(); }

  public override Transform GetRightEye() { return GetMainCameraTransform(); }

  public override Transform GetCenterCamera() { return GetMainCameraTransform(); }

  Transform GetMainCameraTransform() {
    // Unity's object truth test fails once the cached camera is destroyed, so a new one is looked
    // up.
    if (mainCameraTransform) { 
      return mainCameraTransform;
    }
    
    mainCameraTransform = Camera.main.transform;
    
    return mainCameraTransform;
  }
}
