/*
 * Makes a sprite's alpha pulse endlessly. Start picks one fade duration and a random first
 * direction, and the two fade methods chain into each other through LeanTween completion
 * callbacks. Update copies the tweened value into the sprite's alpha and keeps its RGB.
 */
using UnityEngine;

public class SpriteAlphaFader : MonoBehaviour 
{
	public float minFadeTime = 1f;
	public float maxFadeTime = 2f;

	public float minAlphaValue = 0.5f;
	public float maxAlphaValue = 1f;

	private float fadeTime;
	private float alphaValue;

	private SpriteRenderer spriteRend;
		

	void Awake()
	{
		spriteRend = GetComponent<SpriteRenderer>();
	}

	void Start () 
	{
		fadeTime = Random.Range(minFadeTime, maxFadeTime);
		ChooseFadeInOrOut();
	}
	
	// Update is called once per frame
	void Update () 
	{
        spriteRend.color = new Vector4(spriteRend.color.r, spriteRend.color.g, spriteRend.color.b, alphaValue);
	}

    void ChooseFadeInOrOut()
    {
        // Returns 0 or 1, so fading out first and fading in first are equally likely.
        int chosenInt = Random.Range(0,2);

        if(chosenInt > 0)
        {
            FadeAlphaOut();
        }
        else
        {
            FadeAlphaIn();
        }
    }

	void FadeAlphaOut()
	{
		LeanTween.value(gameObject, maxAlphaValue, minAlphaValue, fadeTime).setOnUpdate((float val)=> {
			alphaValue = val;
		}).setOnComplete(FadeAlphaIn);
	}
	
	void FadeAlphaIn()
	{
		LeanTween.value(gameObject, minAlphaValue, maxAlphaValue, fadeTime).setOnUpdate((float val)=> {
			alphaValue = val;
		}).setOnComplete(FadeAlphaOut);
	}
}
