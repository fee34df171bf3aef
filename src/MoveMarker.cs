/*
 * Each LateUpdate moves a walk target to where the controller pointer's ray hits the Crosshair
 * layer, and counts the spot as valid only when the hit collider is tagged Ground. Other code
 * reads HasValidPostion and GetMarkerPosition and can hide the visual with DisableMarker. The
 * visual shows only when the spot is valid and the marker is enabled.
 */
using UnityEngine;

public class MoveMarker : MonoBehaviour
{
	GameObject walkMarker;
    GameObject markerVisual;
	Vector3 backpackOffset;
	Transform backpackTransform;
	bool markeHitGorund = false;
    bool MarkerActive = true;

	// Use this for initialization
	void Start ()
    {
        walkMarker = EvbeDex.Find.ChildByName(this, "MoveRoot");
        markerVisual = EvbeDex.Find.ChildByName(this, "MoveRoot/RotationOffset");
        markerVisual.SetActive(false);
		backpackTransform = EvbeDex.Find.ChildTransformByName(this, "MoveRoot/BackpackGUI");
		backpackOffset = backpackTransform.localPosition;
	}

	/// <summary>
	/// Holds the last computed validity, which stays unchanged while avatar movement is disallowed
	/// because LateUpdate returns early.
	/// </summary>
	public bool HasValidPostion{ get { return markeHitGorund; } }

    public Vector3 GetMarkerPosition()
    {
        return walkMarker.transform.position;
    }

    public void EnableMarker()
    {
        MarkerActive = true;
        // Shows the visual at once, and the next LateUpdate that runs hides it if the spot is not
        // valid.
        markerVisual.SetActive(MarkerActive);
    }

    public void DisableMarker()
    {
        MarkerActive = false;
        markerVisual.SetActive(MarkerActive);
    }

    void LateUpdate()
    {
        if (!EvbeDex.SingletonBehavior<Progression>.Instance.IsAvatarMovementAllowed())
        {
            return;
        }

        bool isValidMove = false;

        RaycastHit hit; 

        // Casts at most 50 units and only against colliders on the Crosshair layer.
        if (Physics.Raycast(EvbeDex.SingleInstanceBehavior<ControllerPointer>.Instance.pointerRay, out hit, 50f, 1 << LayerMask.NameToLayer("Crosshair")))
        {       
            walkMarker.transform.position = hit.point;

            if (hit.collider.tag == "Ground")
            {
                isValidMove = true;
            }

        }
        else
        {
            // On a miss the marker sits 30 units along the ray and the spot stays invalid.
            walkMarker.transform.position = EvbeDex.SingleInstanceBehavior<ControllerPointer>.Instance.pointerRay.GetPoint(30);
        }


        markerVisual.SetActive(isValidMove && MarkerActive);

        // Only on a change in validity, the backpack goes back to its authored offset when the
        // spot becomes valid and to the marker root's origin when it stops being valid.
        if (markeHitGorund != isValidMove)
        {
            markeHitGorund = isValidMove;
            backpackTransform.localPosition = markeHitGorund ? backpackOffset : Vector3.zero;
        }
    }
}
