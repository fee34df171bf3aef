using UnityEngine;

/// <summary>
/// Makes the wand glow on a scoring hit (issue "Slowpoke wand minigame" completes it).
/// </summary>
public class SlowpokeWandGlow : MonoBehaviour
{
	public void MakeWandGlow()
	{
	}
}
