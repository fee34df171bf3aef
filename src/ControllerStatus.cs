/*
 * Copies the controller input state's text form into a TextMesh every frame.
 */
using UnityEngine;

public class ControllerStatus : MonoBehaviour
{
	TextMesh text;

	void Start()
	{
		text = EvbeDex.Find.ComponentOnGameObject<TextMesh>(this);
	}

	void Update()
	{
		text.text = GvrControllerInput.State.ToString();
	}
}
