using UnityEngine;

/// <summary>
/// Drives the avatar's walk animation: the Animator's "Speed" parameter is the walking speed as
/// a share of the top speed.
/// </summary>
public class AvatarAnimationController : MonoBehaviour
{
	public float animationSpeedPercentage;
	Animator animator;

	void Awake()
	{
		animator = GetComponentInChildren<Animator>(true);
	}

	public void SetVelocity(float velocity, float maxVelocity)
	{
		animationSpeedPercentage = maxVelocity > 0f ? Mathf.Clamp01(velocity / maxVelocity) : 0f;
		if (animator != null)
		{
			animator.SetFloat("Speed", animationSpeedPercentage);
		}
	}
}
