/*
 * Runs one basketball hoop. Awake wires two child trigger zones and hides the hoop, Show and Hide
 * fade it in or out, and Update counts its life down while it is in play, raising OnTimeExpired at
 * zero. A score counts when a ball enters Score01 and then Score02 of the same hoop: OnScored
 * fires, type-specific lights, sounds or particles play, and the points go to BasketGame.
 * BasketWaveManager subscribes to both events and sets each hoop's life time and throw count.
 */
using DarkTonic.MasterAudio;
using EvbeDex;
using UnityEngine;
using UnityEngine.UI;

public class BasketHoop : MonoBehaviour {

	public enum HoopType {
		Singleshot,
		Multishot,
		GoldenSingle
	}

	/// <summary>
	/// Delay between turning on the appear effect and switching HoopActive on or off;
	/// BasketTicketSpawner waits the same 0.25 s before hiding a ticket.
	/// </summary>
	private const float fadeTime = 0.25f;

	/// <summary>
	/// Points passed to BasketGame.AddScore on each score; the sign text is written only in Awake,
	/// so later changes don't reach the sign.
	/// </summary>
	public int score = 300;

	[SerializeField]
	private HoopType type;
	public HoopType Type { get { return type; } }

	public BasketWaveConfig.Label[] labels;

	public System.EventHandler OnScored;
	public System.EventHandler OnTimeExpired;

	/// <summary>
	/// Values above zero replace BasketWaveManager's default throw count and life time for this
	/// hoop.
	/// </summary>
	public int overrideNumThrows = 0;
	public float overrideTimeToLive = 0; 
	[HideInInspector]
	public int numberOfThrowsLeft = 0;
	private float maxLifeTime = 0;
	private float timeLeftToLive = 0;

	/// <summary>
	/// Shared by all hoops: the id of the hoop whose Score01 a ball entered last, with 0 after a
	/// counted score.
	/// </summary>
	private static int LastHoopHitId = 0;
	private int id;

	private int numTimesScored = 0;

	private GameObject hoopActiveParent;
	private GameObject appearEffectParent;

	private GenericTrigger scoreTrigger1;
	private GenericTrigger scoreTrigger2;
	private Animator lightsAnimator;

	private Text scoreSign;

	private bool isActiveInGame = false;


	public static void Reset() {
		LastHoopHitId = 0;
	}

	private void Awake() {
		MasterAudio.PlaySound3DAtTransformAndForget("Smoke", transform, 1f);

		hoopActiveParent = Find.ChildByName(this, "HoopActive");
		appearEffectParent = Find.ChildByName(this, "BasketHoopAppear");

		scoreTrigger1 = Find.ComponentOnChild<GenericTrigger>(this, "HoopActive/Score01");
		scoreTrigger2 = Find.ComponentOnChild<GenericTrigger>(this, "HoopActive/Score02");

		scoreSign = Find.ComponentOnChild<Text>(this, "HoopActive/Canvas/Score");

		// Only Multishot hoops look up ScoreLights, and OnSecondTrigger uses lightsAnimator only
		// for that type.
		if(type == HoopType.Multishot) {
			lightsAnimator = Find.ComponentOnChild<Animator>(this, hoopActiveParent, "ScoreLights");
		}

		scoreSign.text = score.ToString();

		scoreTrigger1.TriggerEnter += OnFirstTrigger;
		scoreTrigger2.TriggerEnter += OnSecondTrigger;

		id = GetInstanceID();

		// Hoops start hidden and inactive until the manager calls Show.
		hoopActiveParent.SetActive(false);
		appearEffectParent.SetActive(false);

		isActiveInGame = false;
	}

	public void Show() {
		isActiveInGame = true;

		MasterAudio.PlaySound3DAtTransformAndForget("Smoke", transform, 1f);
		MasterAudio.FireCustomEvent("HoopAppear", transform.position, true);
		
		// Cancels any fade still pending from Hide, which would otherwise switch HoopActive off
		// after this Show.
		ResetHoop();

		Fade(true);
	}

	public void Hide() {
		isActiveInGame = false;

		MasterAudio.FireCustomEvent("DisAppear", transform.position, true);

		Fade(false);
	}

	private void Fade(bool activeAtFadeEnd) {
		appearEffectParent.SetActive(true);

		LeanTween.delayedCall(gameObject, fadeTime, () => {
			hoopActiveParent.SetActive(activeAtFadeEnd);
		});
	}
	
	public void ResetHoop() {
		numTimesScored = 0;

		LeanTween.cancel(gameObject);
	}

	public bool IsActiveInGame() {
		return isActiveInGame;
	}

	public void SetTimeToLive(float seconds) {
		maxLifeTime = seconds;
		timeLeftToLive = maxLifeTime;
	}

	/// <summary>
	/// Capped at the value from SetTimeToLive: with a 10 s maximum and 8 s left, adding 3 gives 10,
	/// not 11.
	/// </summary>
	public void AddToTimeToLive(float seconds) {
		timeLeftToLive += seconds;

		if(timeLeftToLive > maxLifeTime) {
			timeLeftToLive = maxLifeTime;
		}
	}

	/// <summary>
	/// Ratio of remaining to full life: 1 right after SetTimeToLive and 0 once expired.
	/// </summary>
	public float percentageLifeTimeLeft() {
		return timeLeftToLive / maxLifeTime;
	}

	void Update() {
		// Counts down only while the hoop is shown and time remains; clamping to 0 stops the
		// countdown, so OnTimeExpired fires once per SetTimeToLive.
		if(timeLeftToLive > 0 && isActiveInGame) {
			timeLeftToLive -= Time.deltaTime;

			if(timeLeftToLive <= 0) {
				timeLeftToLive = 0;

				if(OnTimeExpired != null) {
					OnTimeExpired(this, System.EventArgs.Empty);
				}
			}
		}
	}

	/// <summary>
	/// The ball entered the upper zone, so this hoop claims the shared id and only its own Score02
	/// can count the ball next.
	/// </summary>
	void OnFirstTrigger(object sender, System.EventArgs args) {
		LastHoopHitId = id;
	}

	void OnSecondTrigger(object sender, System.EventArgs args) {
		// Counts only if the last Score01 entry was this hoop, so a ball coming up through Score02
		// or crossing over from another hoop scores nothing.
		if(LastHoopHitId == id) {
			// Calls the static Reset, clearing the shared id so a second Score02 entry without a
			// new Score01 pass doesn't score again.
			Reset();

			numTimesScored++;

			// OnScored runs before the points are added; the manager may hide the hoop inside this
			// handler, and the score below is still added.
			if(OnScored != null) {
				OnScored(this, System.EventArgs.Empty);
			}

			switch(type) {
				case HoopType.Multishot:
					lightsAnimator.SetTrigger("Score");
					MasterAudio.PlaySound3DAtTransformAndForget("MultiHoopBell", transform);
					break;
				case HoopType.GoldenSingle:
					ObjectPool objectPool = ObjectPool.instance;
					GameObject particles = objectPool.GetObjectForType("BasketGoldenScoreParticles", false);
					// Places a pooled particle effect at the lower score zone.
					particles.transform.position = scoreTrigger2.transform.position;

					MasterAudio.PlaySound3DAtTransformAndForget("ChimesBell1Score", transform);
					MasterAudio.PlaySound3DAtTransformAndForget("BigCrowdCheer", transform);

					break;
				default:break;
			}

			BasketGame.Instance.AddScore(score, type);
		}
	}

	public int GetNumberOfTimesScored() {
		return numTimesScored;
	}

	void OnDestroy() {
		LeanTween.cancel(gameObject);

		scoreTrigger1.TriggerEnter -= OnFirstTrigger;
		scoreTrigger2.TriggerEnter -= OnSecondTrigger;
	}
}
