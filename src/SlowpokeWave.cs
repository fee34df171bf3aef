using UnityEngine;

/// <summary>
/// One wave of the Slowpoke game: what each launcher launches (launch settings i go to launcher i),
/// the delay before it starts and the hits needed to move on to the next wave.
/// </summary>
public class SlowpokeWave : MonoBehaviour
{
	public float delay;
	public int requiredHits;
	public int waveNumber;
	public LaunchSettings[] launchSettings;

	public int GetNumberOfLaunchSettings()
	{
		return launchSettings.Length;
	}

	public LaunchSettings GetLaunchSettings(int index)
	{
		return launchSettings[index];
	}
}
