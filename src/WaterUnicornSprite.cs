/*
 * Each time the object is enabled it picks a random sprite, a random starting Z angle and a random
 * spin rate, then resets scale, timers and alpha. Every frame after that it spins, grows from
 * scaleMin to scaleMax over scaleTime seconds and fades from transparent to opaque over alphaTime
 * seconds.
 */
using UnityEngine;

public class WaterUnicornSprite : MonoBehaviour {

	public Sprite[] sprites;
	/// <summary>
	/// Cached in Awake, which runs before OnEnable, so the setup steps can already use it.
	/// </summary>
	SpriteRenderer spriteRenderer;

	public float startRotationMin;
	public float startRotationMax;
	public float rotationMin;
	public float rotationMax;
	float rotationValue;

	public float scaleMin = 0.9f;
	public float scaleMax = 1f;
	float currentLerpTime;
	public float scaleTime = 0.1f;

	float alphaMin = 0f;
	float alphaMax = 1f;
	float currentAlphaLerpTime;
	public float alphaTime = 0.1f;

	void Awake () {
		spriteRenderer = GetComponent<SpriteRenderer> ();

	}

	void OnEnable () {
		ChooseRandomSprite ();
		ChooseRandomRotation ();
		ChooseRandomRotationValue ();

		ResetScale ();
		// Clearing both timers makes the grow and fade start over every time the object is
		// re-enabled.
		ResetLerpTime ();
		ResetAlpha ();
	}

	void Update () {
		Rotate ();
		ScaleIncrease ();
		AlphaIncrease ();
	}

	void ChooseRandomSprite () {
		// The int overload of Random.Range excludes its upper bound, so every index is valid;
		// sprites must hold at least one entry.
		int _rnd = Random.Range (0, sprites.Length);
		spriteRenderer.sprite = sprites [_rnd];
	}

	void ResetScale () {
		transform.localScale = new Vector3 (scaleMin, scaleMin, scaleMin);
	}

	void ScaleIncrease () {
		// With scaleTime 0.1, after 0.05 s t is 0.5 and the scale is 0.95; after the clamp the
		// scale holds at scaleMax. scaleTime must be above zero.
		currentLerpTime += Time.deltaTime;
		if(currentLerpTime>scaleTime){
			currentLerpTime = scaleTime;
		}

		float _t = currentLerpTime / scaleTime;

		transform.localScale = Vector3.Lerp (new Vector3(scaleMin, scaleMin, scaleMin), new Vector3(scaleMax, scaleMax, scaleMax), _t);

	}

	void ResetLerpTime () {
		currentLerpTime = 0f;
		currentAlphaLerpTime = 0f;
	}

	void ResetAlpha () {
		spriteRenderer.color = new Color (1f, 1f, 1f, alphaMin);
	}

	void AlphaIncrease () {
		// Same clamped timer as the scale, so alpha reaches 1 after alphaTime seconds and stays
		// there.
		currentAlphaLerpTime += Time.deltaTime;
		if (currentAlphaLerpTime > alphaTime) {
			currentAlphaLerpTime = alphaTime;
		}

		float _t = currentAlphaLerpTime / alphaTime;

		spriteRenderer.color = new Color (1f, 1f, 1f, Mathf.Lerp (alphaMin, alphaMax, _t));

	}

	void ChooseRandomRotation () {

		transform.localEulerAngles = new Vector3 (transform.rotation.x, transform.rotation.y, Random.Range (startRotationMin, startRotationMax));
	}

	void ChooseRandomRotationValue () {
		rotationValue = Random.Range (rotationMin, rotationMax);
	}

	void Rotate () {

		// Multiplying by Time.timeScale means a timeScale of 0 halts the spin.
		transform.Rotate (0f, 0f, rotationValue * Time.timeScale);
	}



}
