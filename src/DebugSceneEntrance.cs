/*
 * A debug button that enlarges its "Holder" graphics while focused and, when selected, hands
 * sceneToLoad to Universe.LoadScene.
 */
using DarkTonic.MasterAudio;
using EvbeDex;
using UnityEngine;

public class DebugSceneEntrance : DebugButton
{
	/// <summary>
	/// Serialized public field; its value is passed unchanged to Universe.LoadScene on select.
	/// </summary>
	public string sceneToLoad;

	private GameObject buttonGraphicsHolder;

	private void Start()
	{
		buttonGraphicsHolder = Find.ChildByName(this, "Holder");
	}

	public override void OnFocus(bool focus)
	{
		float scale = ((!focus) ? 1f : 2f);
		LeanTween.cancel(buttonGraphicsHolder);
		LeanTween.scale(buttonGraphicsHolder, new Vector3(scale, scale, scale), 0.5f).setEase(LeanTweenType.easeOutElastic);
	}

	public override void OnSelect()
	{
		Universe.LoadScene(sceneToLoad, true);
	}
}
