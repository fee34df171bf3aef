using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrosshairTimer : MonoBehaviour {

  public enum State { Idle, Focused, Leaving };

  #region settings
  public LayerMask layerForImpact;
  public Transform cameraTransform;
  [Tooltip("The timeout the crosshair will have if it is not specified on the GazeButton")]
  public float defaultGazeTimeout = 1.0f;
  [Tooltip("How many times slower the gaze timeout is after you have used the key to select")]
  public float afterKeypressTimeoutFactor = 3.0f;
  [Tooltip("Name of the input, from Project Settings->Input")]
  public string selectKey1Name = "Interact";
  public KeyCode selectKey2 = KeyCode.Space;
  public KeyCode selectKey3 = KeyCode.Mouse0;
  public bool enableTimeout;
  public AudioClip focusSound, selectSound;
  #endregion

  #region state
  private State state;
  public State InteractionState { get { return state; } }
  /** Progress made on filling up the selection gauge - will always be 0 if 'enableTimeout' is false. This 
    * is implemented on each button...so if you want to make a custom GazeButton which doesnt use a timer...this function should be implemented to return 0  */
  private float progress;
  public float ImpactProgress() { return progress; }

  private int amountOfGazeInteractions, amountOfButtonInteractions;
  public int AmountOfGazeInteractions { get { return amountOfGazeInteractions; } }
  public int AmountOfButtonInteractions { get { return amountOfButtonInteractions; } }
  #endregion

  #region helper classes
  private class Target { public GazeButton button; public GameObject gameObject; }
  private class SelectionState { public bool selected, selectedWithKey, waitForLookAway; }
  #endregion

  #region unity events
  IEnumerator Start()
  {
    if (cameraTransform == null)
    {
      Debug.LogError("ERROR: missing camera object on " + this.name);
      enabled = false;
      yield break;
    }
    yield return null;

    // listen to events until destroyed
    var selectionState = new SelectionState();
    var target = new Target();
    while (true)
    {
      progress = 0.0f;

      if (!selectionState.selected)
      {
        yield return StartCoroutine(WaitForFocus(target));
        yield return StartCoroutine(WaitForSelect(target, selectionState));
      }
      if (selectionState.selected)
      {
        try
        {
          if (enabled) Select(target, selectionState);
        }
        catch
        {
          Debug.Log("Tried clicking on button when CrosshairTimer wasn not enabled");
        }

        yield return StartCoroutine(WaitForLookAway(target, selectionState));
      }
    }
  }
  #endregion

  #region functions
  void PlaySound(AudioClip clip)
  {
    if (GetComponent<AudioSource>() != null)
    {
      GetComponent<AudioSource>().PlayOneShot(clip);
    }
  }

  bool IsSelectable(GazeButton button, GameObject gameObject)
  {
    if (button == null)
    {
      return false;
    }

    try
    {
      return button.IsSelectable(gameObject);
    }
    catch (System.Exception ex)
    {
      Debug.LogError("IsSelectable failed for " + button + ": " + ex);
      return false;
    }
  }

  bool LookingAtObject(GameObject gameObject)
  {
    GazeButton newButton;
    GameObject newObject;
    GetGazedObject(out newButton, out newObject);
    return newObject == gameObject;
  }

  bool KeyIsPressed()
  {
    return Input.GetButtonDown(selectKey1Name) || Input.GetKeyDown(selectKey2) || Input.GetKeyDown(selectKey3);
  }

  public bool GetGazedObject(out GazeButton button, out GameObject gameObject)
  {
    var ray = GetCameraRay();

    RaycastHit info;
    bool impact = Physics.Raycast(ray, out info, float.PositiveInfinity, layerForImpact);
    if (!impact)
    {
      button = null;
      gameObject = null;
      return false;
    }

    gameObject = info.transform.gameObject;

    // if the gameobject that the ray intersects has a button on it
    button = gameObject.GetComponentInParent<GazeButton>();
    if (button == null)
    {
      return false;
    }

    return true;
  }

  Ray GetCameraRay()
  {
    var origin = cameraTransform.position;
    var direction = cameraTransform.forward;
    return new Ray(origin, direction);
  }

  // while we are not focused upon a button...wait for one and then update the target 
  // to be the currently focused button!
  IEnumerator WaitForFocus(Target target)
  {
    state = State.Idle;
    while (true)
    {
      GetGazedObject(out target.button, out target.gameObject);
      if (IsSelectable(target.button, target.gameObject))
      {
        break;
      }
      yield return null;
    }
  }

  // keep waiting, keeping track of the focused timer progress, until a 
  // we recieve a signal that a button has been selected
  IEnumerator WaitForSelect(Target target, SelectionState selectionState)
  {
    PlaySound(focusSound);

    target.button.OnStartGaze();

    state = State.Focused;
    float timeout = 0;

    if (enableTimeout)
    {
      timeout = target.button.GetGazeTimerLength(target.gameObject, defaultGazeTimeout);
      if (selectionState.selectedWithKey) timeout *= afterKeypressTimeoutFactor;
    }

    selectionState.selected = false;
    float impactTime = 0;
    do
    {
      yield return null;

      // key
      if (KeyIsPressed())
      {
        selectionState.selected = true;
        selectionState.selectedWithKey = true;
        amountOfButtonInteractions++;
      }

      if (enableTimeout)
      {
        impactTime += Time.deltaTime;
        if (impactTime >= timeout)
        {
          selectionState.selected = true;
          selectionState.selectedWithKey = false;
          progress = 1;
          amountOfGazeInteractions++;
        }
        else
        {
          progress = impactTime / timeout;
        }
      }
    } while (!selectionState.selected && LookingAtObject(target.gameObject));


    // cancel audio if the focus gauge has been cancelled
    if (GetComponent<AudioSource>() != null)
    {
      GetComponent<AudioSource>().Stop();
    }
  }

  void Select(Target target, SelectionState selectionState)
  {
    PlaySound(selectSound);
    GazeButton.PostSelectAction answer;

    try
    {
      answer = target.button.OnSelect(target.gameObject);
    }
    catch (System.Exception ex)
    {
      Debug.LogError("OnSelect failed for " + target.button + ": " + ex);
      answer = GazeButton.PostSelectAction.WaitForLookAway;
    }

    selectionState.waitForLookAway = answer == GazeButton.PostSelectAction.WaitForLookAway;
  }

  // once a button has been selected and the selection action performed...start
  // a new coroutine to wait for the player to look away from the most-recently selected button
  IEnumerator WaitForLookAway(Target target, SelectionState selectionState)
  {
    progress = 0;

    selectionState.selected = false;
    GazeButton newButton = null;
    GameObject newObject = null;

    if (selectionState.waitForLookAway)
    {
      state = State.Leaving;
      do
      {
        yield return null;
        GetGazedObject(out newButton, out newObject);

        // if were looking at a different object, and the keypress is pressed...reset back to the focused state, this time with a keypress
        if (KeyIsPressed() && IsSelectable(newButton, newObject))
        {
          selectionState.selected = true;
          selectionState.selectedWithKey = true;
          target.button = newButton;
          target.gameObject = newObject;
          break;
        }
      } while (newButton == target.button);
    }
  }
  #endregion
}
