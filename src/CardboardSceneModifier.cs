/*
 * Builds a stereo camera rig for each loaded scene: once the scene's main camera is found, two eye
 * objects are placed half the average eye distance to either side of it and parented to it so they
 * follow its movement. The SceneModifier getters hand out these transforms, and generate them on
 * demand if asked before any scene load has run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CardboardSceneModifier : SceneModifier {
  Camera mainCamera;
  const float averageEyeDistance = 0.063f;
  GameObject leftEye;
  GameObject rightEye;
  Transform centerCamera;
  
  void Start() {
    SceneManager.sceneLoaded += OnSceneLoaded;
    
    Screen.sleepTimeout = SleepTimeout.NeverSleep;
    // Unity ignores targetFrameRate while vSyncCount is nonzero, so vsync is turned off on the
    // next line for the 60 cap to take effect.
    Application.targetFrameRate = 60;
    QualitySettings.vSyncCount = 0;
  }

  public override void OnDestroy() {
    base.OnDestroy();
    SceneManager.sceneLoaded -= OnSceneLoaded;
  }

  void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode) {
    Debug.LogFormat("{0}: OnSceneLoaded", this);
    mainCamera = Camera.main;
    
    if (mainCamera == null) {
      Debug.Log("No main camera in newly loaded scene");
      return;
    }
    
    GenerateCameras();
  }

  void GenerateCameras() {
    mainCamera = Camera.main;
    
    EvbeDex.Find.ComponentOrCreate<CameraFade>(mainCamera.gameObject);
    
    centerCamera = mainCamera.transform;

    Vector3 position = centerCamera.position;
    // Each eye sits 0.0315 units from the center along the camera's right axis, giving 0.063
    // between the eyes; setting parent afterwards keeps this world position.
    position -= centerCamera.right * (averageEyeDistance/2);
    leftEye = CreateEyeGameObject(position, "leftEye");

    position = centerCamera.position;
    position += centerCamera.right * (averageEyeDistance/2);

    rightEye = CreateEyeGameObject(position, "rightEye");
  }
  
  GameObject CreateEyeGameObject(Vector3 position, string name) {
    return new GameObject(name) {
      transform = {
        position = position,
        parent = mainCamera.transform
      }
    };
  }

  public override Transform GetLeftEye() {
    if (leftEye == null) GenerateCameras();
    return leftEye.transform;
  }

  public override Transform GetRightEye() {
    if (rightEye == null) GenerateCameras();
    return rightEye.transform;
  }

  public override Transform GetCenterCamera() {
    if (centerCamera == null) GenerateCameras();
    return centerCamera;
  }
}
