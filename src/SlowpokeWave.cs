using UnityEngine;

/// <summary>
/// One wave of the Slowpoke game (issue "Slowpoke wand minigame" completes it).
/// </summary>
public class SlowpokeWave : MonoBehaviour
{
	public float delay;
	public int requiredHits;
	public int waveNumber;

	public int GetNumberOfLaunchSettings()
	{
		return 0;
	}

	public LaunchSettings GetLaunchSettings(int index)
	{
		return null;
	}
}
