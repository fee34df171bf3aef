using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GDPRWindow : MonoBehaviour
{
    public GameObject windowRoot;

    GameObject checkMarkCheck;
    PulsateScale checkMarkPulsateScale;
    GameObject acceptButtonEnabled;
    GameObject acceptButtonDisabled;
    UIButton acceptButton;
    ControllerPointer controllerPointer;
    public UIBoard uiBoard;

    public List<GameObject> hideWhenWindowOpen;


    bool checkmarkChecked;

    

    Renderer[] controllerRenderers;
    int[] controllerRenderQueues;

    Material uiForegroundMaterial;

    public bool IsShowing { get { return uiBoard.IsShowing(); } }

    IEnumerator Start() {
        if (!ZangiefStartup.HasBooted())
            yield break;

        bool shouldShowWindow = !GDPRDialogStatus.HasAccepted();

        // Hide window until the world is loaded, so it doesn't flash inappropriately.
        SetWindowActive(false);
        if (!shouldShowWindow)
            yield break;

        checkMarkCheck = EvbeDex.Find.ChildByName(this, "GDPRBoard/Checkbox/VisualRoot/ScaleRoot/UICheckedIconGeo");
        checkMarkPulsateScale = EvbeDex.Find.ComponentOnChild<PulsateScale>(this, "GDPRBoard/Checkbox/VisualRoot/ScaleRoot");

        acceptButtonEnabled = EvbeDex.Find.ChildByName(this, "GDPRBoard/AcceptButton/VisualRoot/CollectionUIPurchaseButtonGeo");
        acceptButtonDisabled = EvbeDex.Find.ChildByName(this, "GDPRBoard/AcceptButton/VisualRoot/CollectionUIPurchaseButtonGeoDisabled");
        acceptButton = EvbeDex.Find.ComponentOnChild<UIButton>(this, "GDPRBoard/AcceptButton");

        Signals.sceneLoadedButNotActive.Dispatched += OnWorldLoaded;

        // The renderer that ends up in front is seemingly random, and there's nothing we can do to
        // coerce it otherwise except to inspect it and hope that this stays constant.
        // Our UI renderer seems to prefer to be behind, so we simply impose that ordering:
        Renderer firstRenderer = GetComponentInChildren<Renderer>(true);
        int firstRendererQueue = firstRenderer.material.renderQueue;

        // Set all UI elements to the foreground part of the UI queue: i.e. behind UI hints but in
        // front of everything else.
        Graphic[] uiGraphics = GetComponentsInChildren<Graphic>(true);
        uiForegroundMaterial = Instantiate(uiGraphics[0].material);
        uiForegroundMaterial.renderQueue = firstRendererQueue + 10;
        for (int i = 0, n = uiGraphics.Length; i < n; i++)
            uiGraphics[i].material = uiForegroundMaterial;

        SetAcceptButtonActive(false);
        SetCheckmarkActive(false);

        while ((controllerPointer = EvbeDex.SingleInstanceBehavior<ControllerPointer>.GetInstance()) == null)
            yield return null;

        // We also can't control where the controller pointer ends up in the render queue, so we'll
        // need to save the original ordering and impose an arbitrary one here.
        controllerRenderers = controllerPointer.GetComponentsInChildren<Renderer>();

        int controllerRendererCount = controllerRenderers.Length;
        controllerRenderQueues = new int[controllerRendererCount];
        for (int i = 0; i < controllerRendererCount; i++)
        {
            controllerRenderQueues[i] = controllerRenderers[i].material.renderQueue;
            controllerRenderers[i].material.renderQueue = firstRendererQueue;
        }

        // Show controller pointer and set controller state to UI.
        controllerPointer.Show();
        controllerPointer.ChangeState(ControllerPointer.ControllerState.UI);
    }

    void OnWorldLoaded(string scene) {
        if (scene == "World") {
            SetWindowActive(true);
            Signals.sceneLoadedButNotActive.Dispatched -= OnWorldLoaded;
        }
    }

    void SetWindowActive(bool active) {
        windowRoot.SetActive(active);
        for (int i = 0; i < hideWhenWindowOpen.Count; i++)
            hideWhenWindowOpen[i].SetActive(!active);

        if (active) {
            uiBoard.Show();
            GarteTro.Instance.AddInputEventListener(GarteTro.Button.Click,
                InputPriorities.gdprWindow, OnButtonClicked);
        } else {
            uiBoard.Hide();
            GarteTro.RemoveInputEventListener(GarteTro.Button.Click,
                InputPriorities.gdprWindow, OnButtonClicked);
        }
    }

    void OnCheckmarkClicked() {
        checkmarkChecked = !checkmarkChecked;
        SetCheckmarkActive(checkmarkChecked);
        SetAcceptButtonActive(checkmarkChecked);
    }

    void SetCheckmarkActive(bool active) {
        checkMarkCheck.SetActive(active);
        checkMarkPulsateScale.enabled = !active;
    }

    void SetAcceptButtonActive(bool active) {
        acceptButtonEnabled.SetActive(active);
        acceptButtonDisabled.SetActive(!active);
        acceptButton.enabled = active;
        if (!active)
            acceptButton.RemoveHighlight();
    }

    GarteTro.CallbackResult OnButtonClicked() {
        return GarteTro.CallbackResult.Consumed;
    }

    void OnAcceptButtonClicked() {
        if (!checkmarkChecked) {
            return;
        }
        SetWindowActive(false);

        // Restore queue positions for the controller.
        for (int i = 0, n = controllerRenderers.Length; i < n; i++)
            controllerRenderers[i].material.renderQueue = controllerRenderQueues[i];

        // Hide controller pointer.
        controllerPointer.Hide();
        controllerPointer.ChangeState(controllerPointer.startState);
        
        GDPRDialogStatus.OnPlayerAccepted();
    }

    // Update is called once per frame
    void Update() {
        if (controllerPointer == null)
            return;

        UIButton highlightedButton = controllerPointer.UpdateAndGetHighlightedButton();

        if (GarteTro.Instance.ButtonWasPressed(GarteTro.Button.Click) && highlightedButton != null) {
            string functionality = highlightedButton.functionality;
            switch (functionality) {
            case "GDPRCheckmark":
                OnCheckmarkClicked();
                break;
            case "GDPRAccept":
                OnAcceptButtonClicked();
                break;
            }
        }
    }
}
