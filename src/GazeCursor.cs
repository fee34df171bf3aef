/*
 * Each LateUpdate casts a ray along the camera controller's forward direction and places a
 * camera-facing cursor just in front of whatever it hits, scaled with the hit distance. It
 * remembers the last GazeButton it hit and calls OnStopGaze on it when the gaze moves to another
 * object or hits nothing. The cursor's texture and its "_Progress" shader value come from the
 * CrosshairTimer on the same object, so that component and a Renderer must be present.
 */
using UnityEngine;

public class GazeCursor : MonoBehaviour // creates and scales a 3D cursor to show where we are pointing
{
	public Transform cameraController;
    public Texture idleTexture;
    public Texture focusedTexture;
    public Texture leavingTexture;
    private Transform transformComponent;
    private Renderer rendererComponent;
    private CrosshairTimer crosshairTimer;
    private GazeButton latestGazeButton;
    public float offsetFromObjects = 0.1f; // how far from the objects the cursor should float
    public Vector3 defaultScale = new Vector3(0.1f, 0.1f, 0.1f); // how large the cursor should be when placed at a distance of 1.0 meters
    /// <summary>
    /// The default of -1 sets every bit, so the ray tests all layers until a narrower mask is
    /// assigned.
    /// </summary>
    [Tooltip("Layermask for gaze interaction.")]
    public LayerMask LayerMask = -1;


    /// <summary>
    /// Disables the component when the camera controller or CrosshairTimer is missing, so
    /// LateUpdate never runs with those references null.
    /// </summary>
    void Awake()
    {
        transformComponent = this.transform;

        if (cameraController == null)
        {
            Debug.LogError("ERROR: missing camera controller object on " + this.name);
            this.enabled = false;
            return;
        }
        
        crosshairTimer = GetComponent<CrosshairTimer>();
        if (crosshairTimer == null)
        {
            Debug.LogError("ERROR: missing crosshairTimer on " + this.name);
            this.enabled = false;
            return;
        }
        rendererComponent = GetComponent<Renderer>();
    }

    /// <summary>
    /// Hides the cursor mesh while the component is disabled, since LateUpdate no longer runs to
    /// manage it.
    /// </summary>
    void OnDisable()
    {
        if (rendererComponent != null)
        {
            rendererComponent.enabled = false;
        }
    }

    void LateUpdate()
    {
        Vector3 cameraPos = cameraController.position;
        Vector3 cameraDirection= cameraController.forward;
        rendererComponent.enabled = true;
        
        Ray ray = new Ray(cameraPos, cameraDirection);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, LayerMask))
        {
            // put the cursor slightly closer to the camera than the object it hit
            transformComponent.position = hit.point + -cameraDirection*offsetFromObjects;

            // make sure the cursor is always parallel to the view plane
            transformComponent.forward = cameraDirection;

            // Cursor size grows with distance: a hit 2 m away gives 0.6, so the default 0.1 scale
            // becomes 0.06 per axis.
            float distScale = Vector3.Distance(hit.point, cameraPos)*0.3f;
            transformComponent.localScale = defaultScale * distScale;

            GazeButton gb = hit.transform.gameObject.GetComponent<GazeButton>();
            if (gb != null)
            {
                // OnStopGaze is only sent when the gaze moves to a different button, so staying on
                // the same button produces no stop call.
                if (latestGazeButton != null && latestGazeButton != gb)
                {
                    latestGazeButton.OnStopGaze();
                }
                latestGazeButton = gb;
                // A button can enlarge or shrink the cursor through its crosshair scale, on top of
                // the distance scaling.
                transformComponent.localScale = defaultScale * gb.GetCrossHairScale() * distScale;
            }
            else
            {
                if (latestGazeButton != null)
                {
                    latestGazeButton.OnStopGaze();
                    latestGazeButton = null;
                }
            }
            
            rendererComponent.enabled = true;
            UpdateVisual();
            Debug.DrawLine(cameraController.position, hit.point, Color.red);
        }
        else
        {
            if (latestGazeButton != null)
            {
                latestGazeButton.OnStopGaze();
                latestGazeButton = null;
            }
            // With no hit the cursor is hidden; the renderer is switched back on at the start of
            // the next frame.
            rendererComponent.enabled = false;
        }
    }
    
    /// <summary>
    /// States not listed in the switch leave the previous texture in place.
    /// </summary>
    void UpdateVisual()
    {
		// Update the image visible through the cursor
		switch(crosshairTimer.InteractionState)
		{
			case CrosshairTimer.State.Idle:
				rendererComponent.material.mainTexture = idleTexture;		
				break;
			case CrosshairTimer.State.Focused:
				rendererComponent.material.mainTexture = focusedTexture;
				break;
			case CrosshairTimer.State.Leaving:
				rendererComponent.material.mainTexture = leavingTexture;		
				break;
            default:
                break;
		}
		
		// Update the interactive progress indicator
		float progress = crosshairTimer.ImpactProgress();
		// The shader reads "_Progress" to draw the interaction progress on the cursor.
		rendererComponent.material.SetFloat("_Progress", progress);
    }
}
