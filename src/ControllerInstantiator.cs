/*
 * On Awake, instantiates the Daydream controller graphics prefab and parents the copy under this
 * object.
 */
using UnityEngine;

public class ControllerInstantiator : MonoBehaviour {
    [SerializeField]
    private GameObject daydreamControllerGraphics;

    [SerializeField]
    private GameObject gearvrControllerGraphics;

    [SerializeField]
    private GameObject oculusGoControllerGraphics;

    void Awake()
    {
        GameObject controllerInstance = null;

        Debug.Log("Instantiate Daydream Controller");
	    controllerInstance = Instantiate(daydreamControllerGraphics);
        if (controllerInstance != null)
        {
            // Passing false keeps the prefab's local position, rotation and scale relative to the
            // new parent instead of preserving its world pose.
            controllerInstance.transform.SetParent(transform, false);
        }
    }
}
