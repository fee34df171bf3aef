/*
 * Makes the Android back button, read as Escape, quit the application.
 */
using UnityEngine;

public class DayDreamApplicationExit : MonoBehaviour {
	void Start() {
  Input.backButtonLeavesApp = true;
	}
  
  void Update() {
    if (Input.GetKeyDown(KeyCode.Escape)) {
      Application.Quit();
    }
  }
}
