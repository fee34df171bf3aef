/*
 * Drives the hoop waves. Awake collects the BasketWaveConfig components on this object and the
 * hoops among its children, and it subscribes to their OnScored and OnTimeExpired events.
 * StartGame shows the first regular hoop and starts a coroutine that waits for the wave that
 * allows Multishot hoops. Regular hoops come from the current wave's list, one per second until
 * the cap is reached. A hoop that is scored enough times or runs out of time is removed, and its
 * replacement is scheduled by delayed call. Multishot hoops cycle through multiHoopOrder on a
 * separate schedule. After the last wave, spawning stops.
 */
using EvbeDex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BasketWaveManager : SingleInstanceBehavior<BasketWaveManager> {

	private const int MAX_CONCURRENT_HOOPS = 6;

	public float defaultHoopTimeToLive = 10f;
	public int defaultHoopNumThrows = 3;

	public int allowMultiHoopsFromWaveNumber = 1;

	public BasketHoop[] multiHoopOrder;
	public float timeBetweenMultiHoops;
	private int multiHoopIndex = 0;

	public float addTimeToHoopOnScore = 3f;

	private BasketHoop[] allHoops;
	private BasketWaveConfig[] waves;

	private int currentWaveIndex;
	private int currentHoopCount;

	private bool isGameOver;

	private List<BasketHoop> activeHoops;

	private BasketWaveConfig currentWave;

	private bool multiHoopActive = false;

	/// <summary>
	/// Awake replaces this with the first wave's cap, and ShowNextHoop replaces it on each wave
	/// change.
	/// </summary>
	private int maxConcurrentHoops = 1; // This is to stop hoops showing before the game has started.

	public int GetWaveNumber() {
		// Zero-based: the first wave returns 0.
		return currentWaveIndex;
	}

	public bool GetMultiHoopActive() {
		return multiHoopActive;
	}

	public override void Awake() {
		base.Awake();

		// On an early return allHoops stays null, which OnDestroy checks.
		if(!ZangiefStartup.HasBooted()) {
			return;
		}

		waves = GetComponents<BasketWaveConfig>();
		allHoops = GetComponentsInChildren<BasketHoop>(false);

		activeHoops = new List<BasketHoop>(MAX_CONCURRENT_HOOPS);

		for(int i=0; i<allHoops.Length; i++) {
			allHoops[i].OnScored += OnHoopScored;
			allHoops[i].OnTimeExpired += OnHoopTimeExpired;
		}

		maxConcurrentHoops = waves[0].maxConcurrentHoops;
	}

	public void StartGame() {
		currentWaveIndex = 0;
		// Starts at -1 so the first ShowNextHoop raises it to 0.
		currentHoopCount = -1;
		isGameOver = false;

		currentWave = waves[currentWaveIndex];

		StartCoroutine(ShowFirstMultiHoop());

		ShowNextHoop();
	}

	public void DisableHoopSpawning() {
		isGameOver = true;
	}

	public void HideAllHoops() {
		for(int i=0; i<allHoops.Length; i++) {
			BasketHoop hoop = allHoops[i];

			if(hoop.IsActiveInGame()) {
				RemoveHoop(hoop);
			}
		}
	}

	private IEnumerator ShowFirstMultiHoop() {
		// Polls every 3 s; with allowMultiHoopsFromWaveNumber 1, the first Multishot hoop appears
		// once the second wave (index 1) starts.
		while(currentWaveIndex < allowMultiHoopsFromWaveNumber) {
			yield return new WaitForSeconds(3);
		}

		ShowNextMultiHoop();
	}

	private void OnHoopScored(object sender, System.EventArgs e) {
		BasketHoop hoop = (BasketHoop)sender;

		hoop.AddToTimeToLive(addTimeToHoopOnScore);

		// With the default 3 throws, the third score removes the hoop. Each score before that adds
		// addTimeToHoopOnScore, capped at the hoop's full life.
		if(hoop.GetNumberOfTimesScored() >= hoop.numberOfThrowsLeft) {
			RemoveHoop(hoop);

			if(hoop.Type == BasketHoop.HoopType.Multishot) {
				multiHoopActive = false;
				LeanTween.delayedCall(this.gameObject, timeBetweenMultiHoops, ShowNextMultiHoop);
			} else {
				LeanTween.delayedCall(this.gameObject, 1f, ShowNextHoop);
			}
		}
	}

	private void OnHoopTimeExpired(object sender, System.EventArgs e) {
		BasketHoop hoop = (BasketHoop)sender;

		RemoveHoop(hoop);

		if(hoop.Type == BasketHoop.HoopType.Multishot) {
			multiHoopActive = false;
			LeanTween.delayedCall(this.gameObject, timeBetweenMultiHoops, ShowNextMultiHoop);
		} else {
			LeanTween.delayedCall(this.gameObject, 1f, ShowNextHoop);
		}
	}

	private void RemoveHoop(BasketHoop hoop) {
		activeHoops.Remove(hoop);

		hoop.Hide();

		// Lets the ticket spawner hide a ticket sitting on this hoop.
		BasketTicketSpawner.Instance.OnHoopRemoved(hoop);
	}

	private void ShowNextMultiHoop() {
		// If its game over don't bother showing new hoops
		if(isGameOver) {
			return;
		}

		if(currentWaveIndex < allowMultiHoopsFromWaveNumber) {
			return;
		}

		// Find old Multihoop and remove it
		for(int i = 0; i < activeHoops.Count; ++i) {
			if(activeHoops[i].Type == BasketHoop.HoopType.Multishot) {
				activeHoops.RemoveAt(i);
				break;
			}
		}

		BasketHoop toShow = multiHoopOrder[multiHoopIndex];

		float timeToLive = toShow.overrideTimeToLive > 0 ? toShow.overrideTimeToLive : defaultHoopTimeToLive;

		// Check if there is enough time to excecute Multihoop
		if(BasketGame.Instance.timeLeft < timeToLive) {
			return;
		}


		toShow.SetTimeToLive(timeToLive);
		toShow.numberOfThrowsLeft = toShow.overrideNumThrows > 0 ? toShow.overrideNumThrows : defaultHoopNumThrows;

		activeHoops.Add(toShow);

		toShow.Show();

		multiHoopActive = true;
		multiHoopIndex++;
		
		// Wraps around, so multiHoopOrder repeats in order.
		if(multiHoopIndex >= multiHoopOrder.Length) {
			multiHoopIndex = 0;
		}
	}

	private void ShowNextHoop() {
		if(activeHoops.Count >= maxConcurrentHoops || isGameOver) {
			return;
		}

		currentHoopCount++;

		// Worked case with numberOfHoopsInWave 5: counts 0 to 4 show hoops; count 5 hits the check
		// below and recurses; the recursion raises it to 6, which passes this test, so the wave
		// advances and the count returns to 0. A wave therefore shows exactly numberOfHoopsInWave
		// hoops.
		if(currentHoopCount > waves[currentWaveIndex].numberOfHoopsInWave) {
			// Level Telemetry
			MinigameTracking.Instance.LevelCompleted(Minigame.Name.Basket, 0, currentWaveIndex);

			currentWaveIndex++;

			if(currentWaveIndex >= waves.Length) {
				isGameOver = true;
				return;
			} else {
				// Level Telemetry
				MinigameTracking.Instance.LevelStarted(Minigame.Name.Basket, 0, currentWaveIndex);
			}

			currentWave = waves[currentWaveIndex];
			currentHoopCount = 0;
			maxConcurrentHoops = currentWave.maxConcurrentHoops;
		}

		// The recursive call re-checks the cap and game-over flag before advancing the wave.
		if(currentHoopCount >= currentWave.numberOfHoopsInWave) {
			ShowNextHoop();
			return;
		}

		BasketHoop hoop = GetRandomNonActiveHoopFromList(currentWave.hoops);

		if(hoop == null) {
			// Undoes the increment when every hoop in the wave is already active; no retry is
			// scheduled here, so the next try comes from a later removal.
			currentHoopCount--;
			return;
		}

		activeHoops.Add(hoop);

		hoop.Show();

		float timeToLive;

		if(hoop.overrideTimeToLive > 0) {
			timeToLive = hoop.overrideTimeToLive;
		} else {
			timeToLive = defaultHoopTimeToLive;
		}

		hoop.SetTimeToLive(timeToLive);

		if(hoop.overrideNumThrows > 0) {
			hoop.numberOfThrowsLeft = hoop.overrideNumThrows;
		} else {
			hoop.numberOfThrowsLeft = defaultHoopNumThrows;
		}

		// Fills the remaining slots one at a time, a second apart.
		if(activeHoops.Count < maxConcurrentHoops) {
			LeanTween.delayedCall(this.gameObject, 1f, ShowNextHoop);
		}
	}

	private BasketHoop GetRandomNonActiveHoopFromList(BasketHoop[] list) {
		if(list.Length == 0) {
			return null;
		}


		// In-place Fisher-Yates shuffle of the wave config's own array; Random.Range with ints
		// excludes the upper bound, so index stays in range.
		if(list.Length > 1) { // No point jumbling the list if there is only one in it.
			for(int i=0; i<list.Length; i++) {
				BasketHoop temp = list[i];

				int index = Random.Range(i, list.Length);

				list[i] = list[index];
				list[index] = temp;
			}
		}

		// Returns the first shuffled hoop not already active, or null when every hoop is active.
		for(int i=0; i<list.Length; i++) {
			if(!activeHoops.Contains(list[i])) {
				return list[i];
			}
		}

		return null;
	}

	public override void OnDestroy() {
		if(allHoops == null) {
			return; // Happens if we go back to title screen before the game has finished.
		}

		activeHoops.Clear();

		LeanTween.cancel(gameObject);

		for(int i=0; i<allHoops.Length; i++) {
			allHoops[i].OnScored -= OnHoopScored;
		}
	}
}
