/*
 * Each time the object is enabled it picks a random sprite, a random starting Z angle, a random
 * spin rate and a random uniform start size, and clears the timers. Every frame it then grows that
 * size by scaleEnd over scaleTime seconds. Update drives only the growth, so the sprite keeps its
 * starting angle and colour.
 */
using UnityEngine;

public class WaterTrumpetSprite : MonoBehaviour {

	public Sprite[] sprites;
	SpriteRenderer spriteRenderer;

	public float startRotationMin;
	public float startRotationMax;
	public float rotationMin;
	public float rotationMax;
	float rotationValue;

	public float scaleMin = 0.4f;
	public float scaleMax = 0.7f;
	public float scaleEnd = 1f;
	/// <summary>
	/// Holds the random starting size so every frame lerps from the same origin instead of from the
	/// already grown scale.
	/// </summary>
	Vector3 startScale;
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
		RandomScale ();
		ResetLerpTime ();
	}

	void Update () {
		ScaleIncrease ();
	}

	void ChooseRandomSprite () {
		// Integer Random.Range excludes its upper bound; sprites must not be empty.
		int _rnd = Random.Range (0, sprites.Length);
		spriteRenderer.sprite = sprites [_rnd];
	}

	void RandomScale () {
		// One value for all three axes keeps the sprite's proportions.
		float _value = Random.Range (scaleMin, scaleMax);
		transform.localScale = new Vector3 (_value, _value, _value);

		startScale = transform.localScale;
	}

	void ScaleIncrease () {
		currentLerpTime += Time.deltaTime;
		if(currentLerpTime>scaleTime){
			currentLerpTime = scaleTime;
		}

		// With a start of 0.5 and scaleEnd 1, t runs from 0 to 1 over scaleTime and the scale goes
		// from 0.5 to 1.5, then holds. scaleTime must be above zero.
		float _t = currentLerpTime / scaleTime;

		transform.localScale = Vector3.Lerp (startScale, new Vector3(startScale.x+scaleEnd, startScale.y+scaleEnd, startScale.z+scaleEnd), _t);

	}

	void ResetLerpTime () {
		currentLerpTime = 0f;
		currentAlphaLerpTime = 0f;
	}

	void ResetAlpha () {
		spriteRenderer.color = new Color (1f, 1f, 1f, alphaMin);
	}

	void AlphaIncrease () {
		currentAlphaLerpTime += Time.deltaTime;
		if (currentAlphaLerpTime > alphaTime) {
			currentAlphaLerpTime = alphaTime;
		}

		// The timer is clamped, so alpha reaches alphaMax after alphaTime seconds.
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

		// Scaling by Time.timeScale makes a timeScale of 0 stop the spin.
		transform.Rotate (0f, 0f, rotationValue * Time.timeScale);
	}



}
