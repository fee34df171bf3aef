/*
 * Shows a countdown ring for a timed hit object and recycles the object when the time runs out.
 * OnShow clones a hidden progress bar template next to the object, looks up its "VisualTimer"
 * sprite, and resets both counters. Update then holds the ring full for a short grace period,
 * drains it from 1 to 0 over TimeToLiveSeconds, and finally hides the bar and calls Recycle.
 * OnShow must run before Update, because Update uses the ring, the property block and
 * hammerHitObject that OnShow assigns.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class HammerTimedObject : MonoBehaviour, IHammerHitObjectActivation {

	public float TimeToLiveSeconds;
	
	/// <summary>
	/// Hidden template child; OnShow makes a fresh copy of it on each show and keeps the copy in
	/// progressBar.
	/// </summary>
	private GameObject progressBarPrefab;
	private GameObject progressBar;

	private SpriteRenderer TimerRing;

	private MaterialPropertyBlock timerRingPropertyBlock;

	private float activationTimer;

	private float timeToLiveCounter;

	private HammerHitObject hammerHitObject;
	
	private void Awake()
	{
		// The template is hidden at once, so only the copies made by OnShow are ever seen.
		this.progressBarPrefab = EvbeDex.Find.ChildByName(this, "ProgressBarRoot");
		this.progressBarPrefab.SetActive(false);
	}

	public void OnShow()
	{	
		// Grace period in seconds during which Update keeps the ring full and does not run the
		// countdown.
		activationTimer = 0.27f;
		this.timeToLiveCounter = this.TimeToLiveSeconds;
		// The copy goes under this object's parent, so it is a sibling and not a child of the hit
		// object.
		this.progressBar = Object.Instantiate(this.progressBarPrefab, transform.parent);
		this.progressBar.SetActive(true);
		
		var TimerRingGO = EvbeDex.Find.ChildByName(this, progressBar, "VisualTimer");
		this.TimerRing = EvbeDex.Find.ComponentOnGameObject<SpriteRenderer>(this, TimerRingGO);
		
		this.hammerHitObject = EvbeDex.Find.ComponentOnGameObject<HammerHitObject>(this);

		this.timeToLiveCounter = this.TimeToLiveSeconds;
		this.timerRingPropertyBlock = new MaterialPropertyBlock();
		this.TimerRing.GetPropertyBlock(this.timerRingPropertyBlock);
		this.timerRingPropertyBlock.SetFloat("_Progress", 0f);
		this.TimerRing.SetPropertyBlock (this.timerRingPropertyBlock);
		this.progressBar.transform.position = transform.position;
	}

	private void Update()
	{
		if (this.activationTimer > 0f)
		{
			this.activationTimer -= Time.deltaTime;
			this.SetProgress(1f);
			return;
		}
		this.timeToLiveCounter -= Time.deltaTime;	
		// The ratio falls from 1 toward 0. For example, with TimeToLiveSeconds 4 and 1 second
		// left, the ring shows 0.25.
		var currentProgress = this.timeToLiveCounter / this.TimeToLiveSeconds;
		
		this.SetProgress(currentProgress);

		if (this.timeToLiveCounter <= 0f)
		{
			this.progressBar.SetActive(false);
			this.hammerHitObject.Recycle();
		}
	}
	private void SetProgress(float progress)
	{
		// The current block is read first so that other per-renderer overrides survive. Only
		// _Progress is changed, and the shared material is left untouched.
		this.TimerRing.GetPropertyBlock(this.timerRingPropertyBlock);
		this.timerRingPropertyBlock.SetFloat("_Progress", progress);
		this.TimerRing.SetPropertyBlock (this.timerRingPropertyBlock);
	} 
}
