/*
 * Shows the ControllerPointer each time the sceneLoaded signal names the scene exactly "World".
 * Other names are ignored, and the handler is removed in OnDestroy.
 */
using UnityEngine;
using EvbeDex;

public class ControllerPointerActivate : MonoBehaviour
{
    void Start ()
    {
        Signals.sceneLoaded.Dispatched += OnSceneLoaded;
    }

    private void OnSceneLoaded(string sceneName)
    {
        if (sceneName == "World")
        {
            ControllerPointer pointer = EvbeDex.SingleInstanceBehavior<ControllerPointer>.Instance;
            pointer.Show();
        }
    }

	private void OnDestroy()
	{
        Signals.sceneLoaded.Dispatched -= OnSceneLoaded;
	}
}
