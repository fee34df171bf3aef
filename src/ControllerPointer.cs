/*
 * Drives a single hand controller's pointer every frame. LateUpdate poses the wrist and pointer
 * from the arm model and the input orientation, then raycasts along the pointer. It draws the
 * laser line and places the reticle at the hit point, or at the current pointer length when
 * nothing is hit. ChangeState switches between UI aiming (short line, reticle scaled by camera
 * distance, hidden when nothing is hit) and World aiming (long line, fixed-size reticle that lies
 * flat on ground hits). GetPointedAtButton and GetPointedAtClickInteraction cast along pointerRay
 * and share one hit buffer. Awake must find the named children before Start applies the start
 * state.
 */
using UnityEngine;
using EvbeDex;

/// <summary>
/// Script that controls the position and function of various controller handling objects.
/// 
/// Based on google's daydream placement, use for sinle controller based gaze placement.
/// </summary>
public class ControllerPointer : EvbeDex.SingleInstanceBehavior<ControllerPointer>
{
	/// <summary>
	/// Applied to the UI reticle's renderer so it draws over other sorted geometry; World state
	/// resets it to 0.
	/// </summary>
	[Range(-32767, 32767)]
	public int reticleSortingOrder = 32767;
	public float uiTraceDistance = 50f;
	public float worldTraceDistance = 50f;
	/// <summary>
	/// Reticle scale per metre of camera distance in UI state: at 2 m the reticle is scaled to
	/// 0.02.
	/// </summary>
	private const float RETICLE_SIZE = 0.01f;
	/// <summary>
	/// Line length used when the raycast hits nothing in UI state; World state replaces it with
	/// worldTraceDistance.
	/// </summary>
	public float defaultPointerLength = 2.0f;
	public float unscaledReticeSize = 0.2f;
	public Vector3 pointerPositionOffset = new Vector3 (0.0f, -0.005f, 0.14f);
    public float reticelOffset = 0.03f;

    /// <summary>
    /// Updated at the end of pointer placement in LateUpdate; the button and click queries cast
    /// along whatever it held last.
    /// </summary>
    public Ray pointerRay;
    [UnityEngine.Serialization.FormerlySerializedAs("HideOnStart")]
    public bool hideOnStart;
    public bool removeFrustrumCulling;
    public ControllerState startState = ControllerState.UI;

    private GvrArmModel armModel;
	private ControllerState CurrentState;
	private Transform wrist;
	private Transform pointer;
	private GameObject controller;
	private GameObject controllerTouch;
	private Transform reticle;
	private GameObject reticleUi;
	private GameObject reticleGround;
	private Renderer reticleRenderer;
	private LineRenderer lineRenderer;
	private float rayLength;
	private Camera mainCamera;
    /// <summary>
    /// Shared scratch buffer for both non-allocating casts; hits beyond eight are dropped.
    /// </summary>
    private RaycastHit[] raycastHits = new RaycastHit[8];
    private int layerMaskButton;
    private float rayCastLengthButton = 10.0f;
    private UIButton lastHighlightedButton;
    private int layerMaskClick;
    private float rayCastLengthClick = 500f;
    private ClickInteraction lastHoveredClickInteraction;
	private int layerMaskReticle;
	/// <summary>
	/// Maximum length of the reticle raycast, overwritten by ChangeState with the UI or World trace
	/// distance.
	/// </summary>
	private float traceDistance = 12f;
	private Vector3 pointerAngleOffset = Vector3.zero;
	private Vector3 daydreamAngleOffset = new Vector3 (15, 0, 0);

    public enum ControllerState {
		UI = 0,
		World = 1,
	}

    private GameObject controllerObject;

    public override void Awake(){
        base.Awake();
        layerMaskButton = 1 << LayerMask.NameToLayer("UI");
        int layerMaskPointer = 1 << LayerMask.NameToLayer("LaserPointerVisual");
        rayLength = defaultPointerLength;
        wrist = EvbeDex.Find.ChildTransformByName(this, "Wrist");
        pointer = EvbeDex.Find.ChildTransformByName(this, "Pointer");
        pointerRay = new Ray(pointer.position, pointer.forward);
        lineRenderer = EvbeDex.Find.ComponentOnChild<LineRenderer>(this, "Pointer");
        layerMaskClick = 1 << LayerMask.NameToLayer("Crosshair");
        // The reticle ray stops on crosshair, UI or laser-pointer-visual colliders, so the reticle
        // lands on any of them.
        layerMaskReticle = layerMaskClick | layerMaskButton | layerMaskPointer;

        ControllerGraphicsHandle graphicsHandle = EvbeDex.Find.ComponentInChildren<ControllerGraphicsHandle>(this);
        controller = graphicsHandle.chassis;
        controllerTouch = graphicsHandle.touchIndicator;
        // temp hack to rotate in while on cardboard
        pointerAngleOffset = daydreamAngleOffset;

        // apply reticle prefab
        reticle = EvbeDex.Find.ChildTransformByName(this, "Reticle");
        reticleUi = EvbeDex.Find.ChildByName(this, "Reticle/ReticleMeshUI");
        reticleGround = EvbeDex.Find.ChildByName(this, "Reticle/ReticleMeshGround");
        reticleRenderer = EvbeDex.Find.ComponentOnGameObject<Renderer>(this, reticleUi);
        reticleRenderer.sortingOrder = reticleSortingOrder;
        Renderer gReticleRenderer = EvbeDex.Find.ComponentOnGameObject<Renderer>(this, reticleGround);
        gReticleRenderer.sortingOrder = 0;
        // Cached once here; LateUpdate retries Camera.main whenever this is null.
        mainCamera = Camera.main;
    }

	// Use this for initialization
	void Start () {
		UpdateHandedness();
		Signals.handednessSettingsUpdated.Dispatched += this.UpdateHandedness;
        if (removeFrustrumCulling) {
            RemoveFrustumCulling();
        }
        // Needs the reticle objects found in Awake; Hide after it deactivates the whole object, so
        // LateUpdate stops running until Show is called.
        ChangeState(startState);
        if (hideOnStart) {
            Hide();
        }
	}
		
	// Update is called once per frame
	void LateUpdate () {
		var armModel = FindArmModel();
        if (armModel == null) {
            return;
        }

		wrist.localPosition = armModel.WristPosition;
		wrist.localRotation = GarteTro.Instance.GetOrientation();
		// Rotating the offset by the wrist orientation keeps the pointer tip fixed relative to the
		// controller as it turns.
		Vector3 pointerOffsetLocal = wrist.localRotation * pointerPositionOffset;
		pointer.localPosition = wrist.localPosition + pointerOffsetLocal;
		pointer.localRotation = wrist.localRotation * Quaternion.Euler(pointerAngleOffset);
			
		// Set the line to extend to the ground, if needed
        RaycastHit hit;
        float hitDistance = 0f;
        // Cast along this frame's pointer pose, so the hit distance is taken along the line drawn
        // below; pointerRay is refreshed from the same pose further down.
        bool didHit = Physics.Raycast(new Ray(pointer.position, pointer.forward), out hit, traceDistance, layerMaskReticle);
        bool hitGround = false;
        Vector3 normal = Vector3.zero;
        if (didHit) {
            hitDistance = hit.distance;
            hitGround = hit.collider.tag == "Ground";
            normal = hit.normal;
        }

		// Raycast doesn't care about light blocking, reticle logic
        float intersectionDistance = (hitDistance > 0) ? hitDistance :  rayLength;
        Vector3 origin = pointer.position;
        Vector3 direction = pointer.forward;
        Vector3 intersection = origin + (direction * intersectionDistance);

        pointerRay.origin = origin;
        pointerRay.direction = direction;

        // Set line position
        lineRenderer.SetPosition(0, origin);
        lineRenderer.SetPosition(1, intersection);

        // Set reticle position
        reticle.position = intersection;

        switch (CurrentState)
        {
            case ControllerState.UI:
                reticle.forward = direction;
                // Without a camera the scale cannot be computed, so this frame leaves the reticle
                // unscaled and retries next frame.
                if (mainCamera == null) {
                    mainCamera = Camera.main;
                    return;
                }
                // Pulled back toward the pointer so the reticle sits just in front of the surface
                // it hit.
                reticle.position -= direction * reticelOffset;
                float distance = (reticle.position - mainCamera.transform.position).magnitude;
                float newScale = RETICLE_SIZE * distance;
                reticle.localScale = new Vector3(newScale, newScale, newScale);
                // In UI state the reticle only shows while something on the reticle layers is hit.
                reticle.gameObject.SetActive(didHit);
                break;
            case ControllerState.World:
                // On ground the reticle faces into the surface and is lifted 0.1 along the normal;
                // otherwise it faces along the ray and is pulled back 0.25 toward the pointer.
                reticle.forward = (didHit && hitGround) ? -normal : direction;
                reticle.position += (hitGround) ? normal * 0.1f : -direction * 0.25f;
                reticleUi.gameObject.SetActive(!hitGround);
                reticleGround.gameObject.SetActive(hitGround);
                break;
        }
	}

    public void SetPointerLength(float length)
    {
        rayLength = length;
    }

    public void SetPointerLengthToDefault()
    {
        rayLength = defaultPointerLength;
    }

	public void ChangeState(ControllerState newState)
	{
        CurrentState = newState;

        switch (CurrentState)
        {
            case ControllerState.UI:
                traceDistance = uiTraceDistance;
                SetPointerLengthToDefault();
                reticleUi.gameObject.SetActive(true);
                reticleGround.gameObject.SetActive(false);
                reticleRenderer.sortingOrder = reticleSortingOrder;
            break;
            case ControllerState.World:
                traceDistance = worldTraceDistance;
                // UI state hides the reticle while nothing is hit; World state always shows it.
                reticle.gameObject.SetActive(true);
                // The line length matches the trace distance, so a miss draws the line out to its
                // full reach.
                SetPointerLength(traceDistance);
                // World state uses a fixed scale, whereas UI state rescales the reticle every
                // frame in LateUpdate.
                reticle.localScale = new Vector3(unscaledReticeSize, unscaledReticeSize, unscaledReticeSize);
                reticleRenderer.sortingOrder = 0;
            break;
        }
	}

    public void Hide ()
    {
        gameObject.SetActive (false);
    }

    public void Show ()
    {
        gameObject.SetActive (true);
    }

    /// <summary>
    /// Hides only the reticle and laser and leaves the controller model visible, unlike Hide.
    /// </summary>
    public void SetReticleVisibility(bool active)
    {
        reticle.gameObject.SetActive(active);
        pointer.gameObject.SetActive(active);
    }

    public bool IsShowing() {
        // Reads the object's own active flag, so it can report true while an inactive parent keeps
        // it hidden.
        return gameObject.activeSelf;
    }

    private GvrArmModel FindArmModel() {
        // Unity's null check also treats a destroyed arm model as missing, which triggers a new
        // scene search.
        if (armModel != null) {
            return armModel;
        }
        armModel = FindObjectOfType<GvrArmModel>();
        return armModel;
    }

    private void UpdateHandedness() {
        GvrArmModel armModel = FindArmModel();
        if (armModel == null) {
            return;
        }
        GarteTro.Handedness newHandedness = GarteTro.Instance.GetHandedness();
    }

    /*
     * Controller graphics are simple planes that are disabled when hidden.
     * However, cardboard doesn't save work culling them, so we need to
     * change the culling bounds to the infinite to display them correctly
     * on cardboard
    */
    void RemoveFrustumCulling() {
        // A 5000-unit box around each model keeps the camera's culling test from rejecting it.
        float bigNumber = 5000;
        // Reading mesh gives this renderer its own mesh instance, so the enlarged bounds do not
        // change the shared asset.
        Mesh controllerChassisMesh = controller.GetComponent<MeshFilter>().mesh;
        controllerChassisMesh.bounds = new Bounds(controller.transform.position, Vector3.one * bigNumber);
        Mesh controllerTouchMesh = controllerTouch.GetComponent<MeshFilter>().mesh;
        controllerTouchMesh.bounds = new Bounds(controllerTouch.transform.position, Vector3.one * bigNumber);
    }

    public override void OnDestroy() {
        // Removes the handler added in Start so the signal keeps no reference to a destroyed
        // pointer.
        Signals.handednessSettingsUpdated.Dispatched -= this.UpdateHandedness;
        base.OnDestroy();
    }

    public ClickInteraction UpdateAndGetClickInteraction()
    {
        return GetPointedAtClickInteraction();
    }

    private ClickInteraction GetPointedAtClickInteraction()
    {
        // Hits are not sorted by distance, so the loop keeps the nearest one that has a
        // ClickInteraction, is allowed by Progression and is not marked NO. A nearer hit that
        // fails these checks is skipped rather than blocking the ones behind it.
        int hitCount = Physics.RaycastNonAlloc(pointerRay, raycastHits, rayCastLengthClick, layerMaskClick);
        ClickInteraction pointedAt = null;
        float closestDistance = float.PositiveInfinity;
        for (int i = 0; i < hitCount; i++)
        {
            var c = raycastHits[i].transform.GetComponent<ClickInteraction>();
            if (c != null && raycastHits[i].distance < closestDistance && Progression.Instance.IsClickInteractionAllowed(c) && c.CanInteract() != ClickInteraction.NOINTERACTION)
            {
                pointedAt = c;
                closestDistance = raycastHits[i].distance;
            }
        }
        return pointedAt;
    }

    public UIButton UpdateAndGetHighlightedButton()
    {
        UIButton pointedAtButton = GetPointedAtButton();
        return UpdateAndSetHighlightedButton(pointedAtButton);
    }

    public UIButton GetPointedAtButton()
    {
        int hitCount = Physics.RaycastNonAlloc(pointerRay, raycastHits, rayCastLengthButton, layerMaskButton);
        UIButton pointedAt = null;
        float closestDistance = float.PositiveInfinity;
        for (int i = 0; i < hitCount; i++)
        {
            // Searching parents lets a collider on any child of a button count as that button.
            var b = raycastHits[i].transform.GetComponentInParent<UIButton>();
            if (b != null && raycastHits[i].distance < closestDistance)
            {
                pointedAt = b;
                closestDistance = raycastHits[i].distance;
            }
        }
        return pointedAt;
    }

    public UIButton UpdateAndSetHighlightedButton(UIButton pointedAtButton)
    {
        // Highlight calls happen only on a change: moving from A to B removes A's highlight and
        // adds B's, and passing null just clears the last one.
        if (pointedAtButton == lastHighlightedButton) {
            return lastHighlightedButton;
        }
        if (lastHighlightedButton != null) {
            lastHighlightedButton.RemoveHighlight();
        }
        if (pointedAtButton != null) {
            pointedAtButton.Highlight();
        }
        lastHighlightedButton = pointedAtButton;
        return lastHighlightedButton;
    }

}
