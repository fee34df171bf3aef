/*
 * On Awake, starts up with this object's scene name unless ZangiefStartup has already booted.
 */
using UnityEngine;

public class BootIntoScene : MonoBehaviour {

	void Awake () {
		if (ZangiefStartup.HasBooted()) {
			return;
		}

		var sceneName = gameObject.scene.name;
		Debug.LogFormat("Starting up in scene {0}", sceneName);
		ZangiefStartup.StartWithScene(sceneName);
	}
}
