/*
 * Holds references to a controller model's chassis, touch indicator and home button objects.
 */
using UnityEngine;

public class ControllerGraphicsHandle : MonoBehaviour
{
    public GameObject chassis;
	public GameObject touchIndicator;
	public GameObject homeButton;
}
