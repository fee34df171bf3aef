/*
 * Stretches this object's RectTransform horizontally to show a fractional level. The width is the
 * original width times a scale interpolated from a per-level table. Awake caches the transform and
 * its starting rect before Start or SetLevel resize it, so each resize scales the original width
 * rather than the last one. GetScale clamps below level 0 and at or after the last entry.
 */
using EvbeDex;
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class BonusMeter : MonoBehaviour
{
	[SerializeField] private float[] widthForLevel = null;

	[Tooltip("The current level")]
	[SerializeField] private float levelWithFraction = 0;

	RectTransform imageTransform = null;
	Rect originalRect;

	void Awake()
	{
		SetStartupValues();
	}

	void Start()
	{
		UpdateSize();
	}

	public void SetLevel(float level)
	{
		levelWithFraction = level;
		UpdateSize();
	}

	void SetStartupValues()
	{
		if (imageTransform == null)
		{
			imageTransform = Find.ComponentOnGameObject<RectTransform>(this);
			originalRect = imageTransform.rect;
		}
	}

	void UpdateSize()
	{
		imageTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, originalRect.width * GetCurrentScale());
	}

	public float GetCurrentScale()
	{
		var integerLevel = (int)levelWithFraction;
		var fraction = levelWithFraction - integerLevel;
		return GetScale(integerLevel, fraction);
	}

	/// <summary>
	/// Example: with table {0.2, 0.5, 1} and level 1.25, the result is Lerp(0.5, 1, 0.25) = 0.625.
	/// Level 2 or higher returns 1, and an empty table returns 0.
	/// </summary>
	float GetScale(int level, float fraction)
	{
		if (widthForLevel.Length == 0)
		{
			return 0.0f;
		}
		if (level < 0)
		{
			return widthForLevel[0];
		}
		if (level >= widthForLevel.Length-1)
		{
			return widthForLevel[widthForLevel.Length-1];
		}

		var a = widthForLevel[level];
		var b = widthForLevel[level+1];

		return Mathf.Lerp(a, b, fraction);
	}
}
