/*
 * Per-wave settings: the hoops a wave draws from, its concurrent-hoop cap and how many hoops it
 * shows.
 */
using System;
using UnityEngine;

public class BasketWaveConfig : MonoBehaviour {

	[Serializable]
	public enum Label {
		Close,
		FarAway,
		Left,
		Middle,
		Right,
		Medium,
		High,
		Tutorial1,
		Unused,
		Multihoop,
		Tutorial2,
		Tutorial3,
	}

	public BasketHoop[] hoops;

	public int waveNumber = 1;
	public int maxConcurrentHoops = 3;

	public int numberOfHoopsInWave = 999;
}
