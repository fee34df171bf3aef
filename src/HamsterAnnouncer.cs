/*
 * Animates and voices the hamster announcer. After GameStart, Update plays commentary each time
 * randomTalkTimer ends and then passes a new random delay of 4 to 7 s to the timer. A gold score
 * passes an extra 4 s delay to the timer and plays its own reaction. The GameFinished signal stops
 * the commentary.
 */
using DarkTonic.MasterAudio;
using EvbeDex;
using UnityEngine;

public class HamsterAnnouncer : SingletonBehavior<HamsterAnnouncer> {

 	Animator animator;

	float maxRandomCommentaryDelay = 7f;
	float minRandomCommentaryDelay = 4f;
	float delayRandomCommentaryOnScore = 4f;

	bool isGameActive;
	CountdownTime randomTalkTimer;

	public override void Awake( ) {
		base.Awake();

		animator = Find.ComponentOnGameObject<Animator>(this);

		// Subscribed in Awake and removed in OnDestroy, so the handler doesn't outlive this
		// object.
		BasketSignals.GameFinished.Dispatched += OnGameOver;

		randomTalkTimer = new CountdownTime(GetRandomDelayTime());
	}

	public void GameStart() {
		// The first line plays immediately; later ones wait for the timer.
		PlayRandomCommentary();
		isGameActive = true;
	}

	void Update() {
		if(!isGameActive) return;

		randomTalkTimer.Countdown(Time.deltaTime);

		if(randomTalkTimer.HasEnded) {
			PlayRandomCommentary();
			randomTalkTimer.AddTime(GetRandomDelayTime());
		}
	}

	public void OnPlayerScoredGold() {
		randomTalkTimer.AddTime(delayRandomCommentaryOnScore);

		animator.SetTrigger("ScoreGold");

		MasterAudio.PlaySound3DAtTransform("HamstersGolden", transform);
	}

	void PlayRandomCommentary() {
		animator.SetTrigger("Speech");

		MasterAudio.PlaySound3DAtTransform("HamstersHello", transform);
	}

	void OnGameOver() {
		isGameActive = false;
	}

	public override void OnDestroy() {
		base.OnDestroy();

		BasketSignals.GameFinished.Dispatched -= OnGameOver;
	}

	float GetRandomDelayTime() {
		return Random.Range(minRandomCommentaryDelay, maxRandomCommentaryDelay);
	}
}
