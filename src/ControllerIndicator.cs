/*
 * Places the home button indicator overlay at the home button's position and rotation, once in
 * Awake. If either object is missing nothing is moved, and later motion of the button is not
 * followed.
 */
using UnityEngine;

/*
 * Knows which buttons we are binding and where they are on the controller, and implements helpers to attach overlays to them.
 */
public class ControllerIndicator : MonoBehaviour
{
    [SerializeField] private GameObject homeButtonIndicator;

    void Awake ()
    {
        ControllerGraphicsHandle controllerGraphics = EvbeDex.Find.ComponentInChildren<ControllerGraphicsHandle>(this);
        if (homeButtonIndicator != null && controllerGraphics.homeButton != null) {
            homeButtonIndicator.transform.position = controllerGraphics.homeButton.transform.position;
            homeButtonIndicator.transform.rotation = controllerGraphics.homeButton.transform.rotation;
        }
    }
}
