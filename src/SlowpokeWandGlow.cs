using UnityEngine;

/// <summary>
/// Makes the wand glow on a scoring hit: its materials' glow flares up and fades out.
/// </summary>
public class SlowpokeWandGlow : MonoBehaviour
{
	public float glowTime = 0.5f;

	public void MakeWandGlow()
	{
		var renderers = GetComponentsInChildren<Renderer>();
		LeanTween.cancel(gameObject);
		LeanTween.value(gameObject, 1f, 0f, glowTime).setOnUpdate((float glow) => {
			foreach (var wandRenderer in renderers)
			{
				wandRenderer.material.SetFloat("_Glow", glow);
			}
		});
	}
}
