/*
 * Gives a button hover feedback on its VisualRoot child, either scaling it or moving it on local
 * Z, with a hover sound. Awake records the original scale and Z that RemoveHighlight tweens back
 * to. Both methods cancel running tweens first, so the latest call wins.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	private enum HighlightFeedback
	{
		Scale,
		MoveAlongZ,
		None
	}

	public string functionality = string.Empty;

	[SerializeField]
	private UIButton.HighlightFeedback highlightFeedbackType;

	[SerializeField]
	private float highlightScaleFactor = 1.1f;

	[SerializeField]
	private float moveAlongZAmount = -0.1f;

	[SerializeField]
	private float highlightTime = 0.13f;

	private GameObject visualRoot;

	private Vector3 visualRootOriginalScale;

	private float visualRootOriginalZPos;

	private void Awake()
	{
		Transform visualRootTransform = base.transform.Find("VisualRoot");
		if (visualRootTransform != null)
		{
			this.visualRoot = visualRootTransform.gameObject;
			// The originals are stored only when a feedback type is set, which is the only case
			// that reads them.
			if (this.highlightFeedbackType != UIButton.HighlightFeedback.None)
			{
				this.visualRootOriginalScale = this.visualRoot.transform.localScale;
				this.visualRootOriginalZPos = this.visualRoot.transform.localPosition.z;
			}
			// Put on the pointer-visual layer whatever the feedback type.
			this.visualRoot.layer = LayerMask.NameToLayer("LaserPointerVisual");
		}
	}

	public void RemoveHighlight()
	{
		if (this.highlightFeedbackType == UIButton.HighlightFeedback.None)
		{
			return;
		}
		LeanTween.cancel(this.visualRoot);
		switch (this.highlightFeedbackType)
		{
		case UIButton.HighlightFeedback.Scale:
			// Estimated time keeps the tween running when the time scale is zero.
			LeanTween.scale(this.visualRoot, this.visualRootOriginalScale, this.highlightTime).setUseEstimatedTime(true);
			break;
		case UIButton.HighlightFeedback.MoveAlongZ:
			// Returns over a fixed 0.2 s rather than highlightTime.
			LeanTween.moveLocalZ(this.visualRoot, this.visualRootOriginalZPos, 0.2f);
			break;
		}
	}

	public virtual void Highlight()
	{
		if (this.highlightFeedbackType == UIButton.HighlightFeedback.None)
		{
			return;
		}
		LeanTween.cancel(this.visualRoot);
		switch (this.highlightFeedbackType)
		{
		case UIButton.HighlightFeedback.Scale:
			LeanTween.scale(this.visualRoot, this.visualRootOriginalScale * this.highlightScaleFactor, this.highlightTime).setUseEstimatedTime(true);
			MasterAudio.PlaySound3DAtTransformAndForget("UiSoundHoover", base.transform);
			break;
		case UIButton.HighlightFeedback.MoveAlongZ:
			// Target is the absolute local Z, -0.1 by default, not an offset from the original Z.
			LeanTween.moveLocalZ(this.visualRoot, this.moveAlongZAmount, this.highlightTime).setEase(LeanTweenType.easeOutElastic);
            MasterAudio.PlaySound3DAtTransformAndForget("UiSoundHoover", base.transform);
			break;
		}
	}
}
