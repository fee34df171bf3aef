/*
 * Draws a full-screen quad after camera rendering whose alpha darkens the view, and tweens that
 * alpha with LeanTween. FadeOut tweens alpha to 1, waits framesToSkipAfterFadeOut frames, then
 * calls onDone. FadeIn restores audio, waits framesToSkipOnFadeIn frames, then tweens alpha to 0.
 * A new fade cancels the one running, and audio can follow the fade through AudioListener.volume.
 * CameraFade must call PostRender from a camera for anything to show.
 */
using System;
using EvbeDex;
using UnityEngine;

public class GlobalFading : SingletonBehavior<GlobalFading> {
	private const float floatCloseToOne = 0.999999f; // can check if 0.999f instead if rendering artifacts occur
	public float fadeTime = 1.0f;
	private Material fadeMaterial;
	[Range(0, 1)]
	public float alpha = 1.0f;
	private Color color = Color.black;

	[SerializeField]
	private int framesToSkipOnFadeIn = 4;
	[SerializeField]
	private int framesToSkipAfterFadeOut = 3;

	/// <summary>
	/// -1 means no tween is running.
	/// </summary>
	private int currentFadeId = -1;
	/// <summary>
	/// A fade-in still skipping its frames; a fade-out started meanwhile stops it.
	/// </summary>
	private Coroutine pendingFadeIn;

	void Start () {
		var shader = Shader.Find("Transparent/Diffuse");
		if (shader == null) Debug.LogWarning("Could not find Diffuse shader");
		fadeMaterial = new Material(shader);
		color.a = alpha;
		fadeMaterial.color = color;
	}

	public void FadeOut(Action onDone, bool fadeAudio = false) {
		if (pendingFadeIn != null) StopCoroutine(pendingFadeIn);
		// This completion handler replaces the one set in FadeTo, so onDone runs only after the
		// extra frames have been skipped.
		FadeTo(1f, fadeAudio).setOnComplete(()=> { StartCoroutine(SkipFramesAfterFadeOut(onDone)); });
	}

	public void FadeIn(Action onDone, bool fadeAudio = false) {
		if (fadeAudio)
		{
			// Audio returns to full volume at once; the visual fade-in does not fade audio.
			SetAudioVolume(1f);
		}
		pendingFadeIn = StartCoroutine(SkipFramesBeforeFadeIn(onDone));
	}

	private LTDescr FadeTo(float value, bool fadeAudio = false, Action onDone = null)
	{
		// If already fading, cancel the current tween
		if (currentFadeId != -1) {
			LeanTween.cancel(currentFadeId);
		}

		// Duration scales with the distance left: from alpha 0.5 to 0 with fadeTime 1 takes 0.5 s.
		float duration = Mathf.Abs(alpha - value) * fadeTime;
		LTDescr tween = LeanTween.value(this.gameObject, alpha, value, duration);
		//Note that the call to setUseEstimatedTime MUST be before all other 'set' methods below.
		tween.setUseEstimatedTime(true);
		tween.setOnUpdate((float a) => {
			this.alpha = a;
			if (fadeAudio)
			{
				// Audio volume mirrors the overlay: alpha 0.25 gives volume 0.75.
				SetAudioVolume(1f - a);
			}
		});
		tween.setOnComplete(()=>{ OnFadeDone (onDone); });
		currentFadeId = tween.id;
		return tween;
	}

	void OnFadeDone(Action onDone)
	{
		currentFadeId = -1;
		if (onDone != null)
			onDone ();
	}

	private void SetAudioVolume(float volume)
	{
		AudioListener.volume = volume;
	}

	public void PostRender()
	{
		//we only need to render the fading when it is actually fading...
		if (alpha == 0)
			return;

		color.a = alpha;
		fadeMaterial.color = color;
		
		// LoadOrtho maps 0 to 1 onto the viewport, so the quad from (0,0) to (1,1) covers the
		// whole screen.
		fadeMaterial.SetPass(0);
		GL.PushMatrix();
		// ID matrix:
		GL.LoadOrtho();
		
		// Draw a quad over whole screen
		GL.Begin(GL.QUADS);
		GL.Vertex3(0,0, floatCloseToOne);
		GL.Vertex3(0,1, floatCloseToOne);
		GL.Vertex3(1,1, floatCloseToOne);
		GL.Vertex3(1,0, floatCloseToOne);
		GL.End();
		GL.PopMatrix();
	}

	System.Collections.IEnumerator SkipFramesAfterFadeOut(Action onDone) {
		yield return StartCoroutine(SkipFrames(framesToSkipAfterFadeOut));
		OnFadeDone(onDone);
	}
	
	System.Collections.IEnumerator SkipFramesBeforeFadeIn(Action onDone) {
		yield return StartCoroutine(SkipFrames(framesToSkipOnFadeIn));
		FadeTo(0f, false, onDone);
	}

	/// <summary>
	/// Yields null once per frame, so a count of 3 resumes the caller three frames later and 0
	/// resumes it at once.
	/// </summary>
	System.Collections.IEnumerator SkipFrames(int framesToSkip) {
		int framesSkipped = 0;
		while(framesSkipped < framesToSkip) {
			yield return null;
			framesSkipped++;
		}
	}
}
