/*
 * Test scene driver: Update slides this object left along x at the speed chosen on a slider. OnGUI
 * drives the global time scale and passes the same speed to the avatar animation controller.
 */
using UnityEngine;

public class AvatarAnimationTest : MonoBehaviour 
{
	[SerializeField]private AvatarAnimationController avatarAnimationController;

	[SerializeField]private float maxVelocity = 5;

	private float min;
	private float moveVelocity;
	private Transform myTransform;
	private Vector3 pos;
	private float sliderTimeScale;

	void Start()
	{
		myTransform = transform;
		pos = myTransform.position;
		// Wrap limit: starting at x = 3, min is -7, so reaching -7.2 jumps back to 2.8.
		min = pos.x - 10;
		sliderTimeScale = 1;
		moveVelocity = 0;
	}

	void Update()
	{
		// Time.deltaTime is scaled by Time.timeScale, so the time slider also slows or speeds up
		// the movement.
		pos.x -= moveVelocity * Time.deltaTime;
		
		if (pos.x < min)
		{
			pos.x += 10;
		}		

		myTransform.position = pos;
	}
	
	void OnGUI()
	{
		float w = 600f;
		GUILayout.BeginHorizontal(GUILayout.Width(w));
		GUILayout.Label("Time scale:", GUILayout.Width(75f));
		sliderTimeScale = GUILayout.HorizontalSlider(sliderTimeScale, 0f, 2f);
		Time.timeScale = sliderTimeScale;
		
		// Reset changes only sliderTimeScale, and Time.timeScale picks it up on the next OnGUI pass.
		if (GUILayout.Button("Reset", GUILayout.Width(50f)))
		{
			sliderTimeScale = 1f;
		}
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal(GUILayout.Width(w));
		GUILayout.Label("Velocity:", GUILayout.Width(75f));
		moveVelocity = GUILayout.HorizontalSlider(moveVelocity, 0f, 4f);
		GUILayout.EndHorizontal();
		avatarAnimationController.SetVelocity(moveVelocity, maxVelocity);

		GUILayout.BeginHorizontal(GUILayout.Width(w));
		GUILayout.Label(sliderTimeScale.ToString("Time scale: 0.0000"), GUILayout.Width(w/3));
		GUILayout.Label(string.Format("Move velocity: {0:0.0000}", moveVelocity), GUILayout.Width(w/3));
		GUILayout.Label(string.Format("Animation velocity: {0:0.0}", avatarAnimationController.animationSpeedPercentage), GUILayout.Width(w/3));
		GUILayout.EndHorizontal();

	}
}
