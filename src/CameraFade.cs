/*
 * Forwards this camera's OnPostRender to the GlobalFading singleton so its fade overlay is drawn
 * after the camera has rendered.
 */
using UnityEngine;
using EvbeDex;

public class CameraFade : MonoBehaviour
{	
	private GlobalFading globalFading;

	void Awake () {
		globalFading = SingletonBehavior<GlobalFading>.Instance;
	}

	void OnPostRender()
	{
		globalFading.PostRender();
	}
}
