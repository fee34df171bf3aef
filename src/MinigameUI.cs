using EvbeDex;
using UnityEngine;
using System;
using Gvr.Internal;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

#if UNITY_ANDROID
public class MinigameUI : SingleInstanceBehavior<MinigameUI> {
  public string minigameSceneName { get { return gameObject.scene.name; } }

  [SerializeField]
  public bool useConfirmQuit;
  public Func<bool> isBackButtonEnabled = null;

  UIBoard confirmQuitBoard;
  UIBoard passAndPlayConfirmQuitBoard;
  UIBoard readyPlayerBoard;
  UIButton highlightedButton;
  bool controllerWasShowing;
  const string confirmQuitButtonString = "ConfirmQuit";
  const string refuseQuitButtonString = "RefuseQuit";

  State state;

  enum State {
    Idle,
    AwaitingQuitConfirm,
    AwaitingNextPlayerReady,
    AbortMinigame
  }

  public override void Awake() {
    base.Awake();
    
    confirmQuitBoard = Find.ComponentOnChild<UIBoard>(this, confirmQuitButtonString);
    readyPlayerBoard = Find.ComponentOnChild<UIBoard>(this, "PassAndPlayReadyOffset/PassAndPlayReady");
    readyPlayerText = Find.ComponentOnChild<LocalizedText>(this, "PassAndPlayReadyOffset/PassAndPlayReady/Canvas/ReadyPlayer");
    passAndPlayConfirmQuitBoard = Find.ComponentOnChild<UIBoard>(this, "PassAndPlayConfirmQuit");
  }

  Action actionOnNextPlayerReady;
  LocalizedText readyPlayerText;

  ControllerPointer controllerPointer;

  void Start() {
    paused = false;
    controllerPointer = SingleInstanceBehavior<ControllerPointer>.Instance;
    GarteTro.Instance.AddInputEventListener(GarteTro.Button.Click, InputPriorities.minigameUIConfirmQuit, OnClickButtonPressed);
    GarteTro.Instance.AddInputEventListener(GarteTro.Button.App, InputPriorities.minigameUIBack, OnAppButtonPressed);
  }

  void ShowConfirmQuit() {
    // Signal to the fade browser that app button input has to be consumed so browser doesnt fade in and back to launcher
    Signals.OnConfirmQuitShowing.Dispatch();
    if (controllerPointer.IsShowing()) {
      controllerWasShowing = true;
    } else {
      controllerWasShowing = false;
      controllerPointer.Show();
    }
    controllerPointer.SetPointerLength(confirmQuitLaserLength);
    if (PassAndPlay.Instance.PassAndPlayModeActive) {
      passAndPlayConfirmQuitBoard.Show();
    } else {
      confirmQuitBoard.Show();
    }
    state = State.AwaitingQuitConfirm;
  }

  void HideConfirmQuit() {
    // Signal to the fade browser that app button input is ready to be accepted
    Signals.OnConfirmQuitHidden.Dispatch();
    if (PassAndPlay.Instance.PassAndPlayModeActive) {
      passAndPlayConfirmQuitBoard.Hide();
    } else {
      confirmQuitBoard.Hide();
    }
    if (!controllerWasShowing) {
      controllerPointer.Hide();
    }
    controllerPointer.SetPointerLengthToDefault();
  }

  public void AwaitPlayerReady(int playerNumber, Action onDone) {
    readyPlayerText.SetTemplateArgument(0, playerNumber);
    state = State.AwaitingNextPlayerReady;
    actionOnNextPlayerReady = onDone;
    readyPlayerBoard.Show();
  }

  void OnAppInputIdle() {
    if (IsBackButtonEnabled()) {
      if (useConfirmQuit) {
        ShowConfirmQuit();
      } else {
        AbortMinigame();
      }
    }
  }

  void OnConfirmQuit() {
    HideConfirmQuit();
    AbortMinigame();
  }

  void OnNextPlayerReady() {
    readyPlayerBoard.Hide();
    if (actionOnNextPlayerReady != null) {
      actionOnNextPlayerReady();
    }
    state = State.Idle;
  }

  void UpdateHighlightedButton() {
    highlightedButton = controllerPointer.UpdateAndGetHighlightedButton();
  }

  void OnConfirmQuitClick() {
    if (highlightedButton != null) {
      if (highlightedButton.functionality == confirmQuitButtonString) {
        OnConfirmQuit();
      } else if (highlightedButton.functionality == refuseQuitButtonString) {
        HideConfirmQuit();
        state = State.Idle;
      }
    }
  }

  void CheckInputAwaitingNextPlayerReady() {
    if (GarteTro.Instance.ButtonWasPressed(GarteTro.Button.Click)) {
      OnNextPlayerReady();
    }
  }

  GarteTro.CallbackResult OnClickButtonPressed() {
    switch (state) {
      case State.AwaitingQuitConfirm:
        OnConfirmQuitClick();
        return GarteTro.CallbackResult.Consumed;
    }
    return GarteTro.CallbackResult.NotConsumed;
  }

  GarteTro.CallbackResult OnAppButtonPressed() {
    switch (state) {
      case State.Idle:
        OnAppInputIdle();
        return GarteTro.CallbackResult.Consumed;
      case State.AwaitingQuitConfirm:
        HideConfirmQuit();
        state = State.Idle;
        return GarteTro.CallbackResult.Consumed;
    }
    return GarteTro.CallbackResult.NotConsumed;
  }

  void Update() {
    bool shouldBePaused = GameShouldBePaused();
    if (!paused && shouldBePaused) {
      Debug.Log("Pausing");
      paused = true;
      SetTimeParameters();
    } else if (paused && !shouldBePaused) {
      Debug.Log("Unpausing");
      paused = false;
      SetTimeParameters();
    }
    switch (state) {
      case State.AwaitingQuitConfirm:
        UpdateHighlightedButton();
        break;
      case State.AwaitingNextPlayerReady:
        CheckInputAwaitingNextPlayerReady();
        break;
    }
  }

  void OnApplicationFocus(bool focus) {
    if (!focus && 
        useConfirmQuit &&
        IsBackButtonEnabled() &&
        state == State.Idle) {
      ShowConfirmQuit();
    }
  }

  void OnApplicationPause(bool pause) {
  }

  float minigameTimeScale = 1f;

  public void SetTimeScale(float s) {
    minigameTimeScale = s;
    SetTimeParameters();
  }

  [SerializeField]
  float confirmQuitLaserLength = 1f;

  void SetTimeParameters() {
    float targetHeadsetFramerate = 75f;
    if (!GvrHeadset.SupportsPositionalTracking) {
      targetHeadsetFramerate = 60f;
    }
    if (paused) {
      Time.timeScale = 0f;
    } else {
      float frameDelta = 1f / targetHeadsetFramerate;
      frameDelta *= minigameTimeScale;
      Time.fixedDeltaTime = frameDelta;
      Time.timeScale = minigameTimeScale * debugSpeedFactor;
    }

  }

  float debugSpeedFactor = 1f;

  bool paused = false;

  public bool GameShouldBePaused() {
    if (state == State.AwaitingQuitConfirm || 
    state == State.AwaitingNextPlayerReady  || 
    state == State.AbortMinigame) {
      return true;
    }

    GarteTro inputSingleton = GarteTro.Instance;

    // If the headset and controller are not connected, pause
    if (!inputSingleton.IsConnected() || inputSingleton.IsRecentering()) {
      return true;
    }

    return false;
  }

  void AbortMinigame() {
    state = State.AbortMinigame;
    if (minigameSceneName == "Psyduck") {
      CollectionTracking.Instance.WonderWheelAborted();
    } else {
      var minigameTracking = MinigameTracking.Instance;
      if (minigameTracking.IsGameStarted()) {
        minigameTracking.Abort();
      }
    }
    Universe.ShowWorld();
  }

  public override void OnDestroy() {
    base.OnDestroy();
    paused = false;
    minigameTimeScale = 1f;
    SetTimeParameters();
    GarteTro.RemoveInputEventListener(GarteTro.Button.Click, InputPriorities.minigameUIConfirmQuit, OnClickButtonPressed);
    GarteTro.RemoveInputEventListener(GarteTro.Button.App, InputPriorities.minigameUIBack, OnAppButtonPressed);
  }

  bool IsBackButtonEnabled() {
    if (isBackButtonEnabled == null) {
      return true;
    }
    foreach (Func<bool> callback in isBackButtonEnabled.GetInvocationList()) {
      if (!callback()) {
        return false;
      }
    }
    return true;
  }
}
#endif
