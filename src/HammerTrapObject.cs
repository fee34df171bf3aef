/*
 * Traps the player with an object that sticks to an attach point until hammer force shakes it off
 * or its time expires. OnShow reads the trap settings from HammerGame, traps the player, makes the
 * body kinematic and shows a progress bar. Update then works as a small state machine: STATE_STICK
 * follows the attach point and adds up hammer force into the bar, and STATE_FALL_OFF waits one
 * second after FlyAway has thrown the body. RemoveMe then returns it to the object pool. The game
 * end signal hides the bar and the object.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class HammerTrapObject : MonoBehaviour, IHammerHitObjectActivation {

	public Material trapProgressMaterial;

	private const int STATE_STICK = 1;
	private const int STATE_FALL_OFF = 2;

	private Transform stickToObject;
	/// <summary>
	/// 0 means idle, used after RemoveMe, and Update does nothing in that state. The other values
	/// are STATE_STICK and STATE_FALL_OFF.
	/// </summary>
	private int state;    
	private float timeToLive;
    private Rigidbody rb;
    private bool playGetTrappedAnim;

    private GameObject progressBarGO;

    /// <summary>
    /// Sum of the per-frame hammer forces. Dividing it by velocityToShakeOff gives the shake-off
    /// progress.
    /// </summary>
    private float velocityBuildUp;
	private float velocityToShakeOff;

	private void Awake()
	{
		this.progressBarGO = EvbeDex.Find.ChildByName (this, "progressbar");
		this.progressBarGO.SetActive (false);

		HammerSignals.OnGameEnd.Dispatched += this.OnGameEnd;
	}

    public void OnShow ()
    {
		this.timeToLive = EvbeDex.SingleInstanceBehavior<HammerGame>.Instance.trapTime;
        stickToObject = EvbeDex.SingleInstanceBehavior<HammerGame>.Instance.GetTrapAttachPosition();
        
		// The player is trapped slightly above the trap's own position.
		EvbeDex.SingleInstanceBehavior<HammerGame>.Instance.TrapPlayer (transform.position + Vector3.up * 0.1f);

		this.rb = EvbeDex.Find.ComponentOnGameObject<Rigidbody> (this);
        this.rb.angularVelocity = this.rb.velocity = Vector3.zero;
        state = STATE_STICK;
        playGetTrappedAnim = true;

		//INIT PROGRESS BAR SLIDER
		this.progressBarGO.transform.SetParent (transform.parent);
		this.progressBarGO.transform.position =  new Vector3(transform.position.x, 0.68f, transform.position.z);
		this.progressBarGO.SetActive (true);
		this.velocityBuildUp = 0f;
		this.velocityToShakeOff = EvbeDex.SingleInstanceBehavior<HammerGame>.Instance.trapVelocityToShakeOff;
		SetProgress (0f);

		// Kinematic, so that Update can set the position directly each frame without physics
		// fighting it.
		this.rb.isKinematic = true;

    }

    private void Update()
	{
        if(state == STATE_STICK)
        {
            // While there is no attach point, nothing happens, not even the countdown.
            if(stickToObject != null)
            {
                if(playGetTrappedAnim)
                {
                    EvbeDex.SingletonBehavior<ChefController>.Instance.GetTrappedAnim();
                    playGetTrappedAnim = false;
                }

                transform.position = stickToObject.transform.position;
                var hammerForce = EvbeDex.SingleInstanceBehavior<HammerGame>.Instance.GetCurrentHammerForce();
				// The force is read and then reset, so each frame adds only the force gathered
				// since the last frame.
				EvbeDex.SingleInstanceBehavior<HammerGame>.Instance.ResetBreakableVelocity ();

				if (hammerForce > 6f) {
					MasterAudio.PlaySound3DAtTransformAndForget ("TrapRattle", this.transform);
				}

				velocityBuildUp += hammerForce;
				// For example, with velocityToShakeOff 50 and a force of 10 each frame, the
				// progress reaches 1 after five frames.
				var progressValue = velocityBuildUp / velocityToShakeOff;
				this.SetProgress (progressValue);

				timeToLive -= Time.deltaTime;
				if(timeToLive <= 0f || progressValue >= 1f)
                {
					FlyAway();
					this.progressBarGO.SetActive (false);
					// The bar goes back under the trap, so it travels with the object when it is
					// pooled.
					this.progressBarGO.transform.SetParent (this.transform);
					HammerSignals.OnTrapRelease.Dispatch ();
					MasterAudio.PlaySound3DAtTransformAndForget ("toaster_hit", this.transform);
                    MasterAudio.FadeOutAllOfSound("TrapStress", 0.1f);
                }
            }
        }
        else if(state == STATE_FALL_OFF)
        {
            timeToLive -= Time.deltaTime;
            if(timeToLive <= 0f)
            {
                RemoveMe();
            }
        }
	}

    private void FlyAway()
    {
        // One second of falling before RemoveMe.
        timeToLive = 1f;
        state = STATE_FALL_OFF;
        rb.isKinematic = false;

        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        // These are integer overloads with an exclusive upper bound, so x and z fall in -100..99
        // and y in 100..199, which always pushes the trap upward.
        rb.AddForce( new Vector3( Random.Range( -100, 100 ), Random.Range( 100, 200 ), Random.Range( -100, 100 ) ) );
        rb.AddTorque( new Vector3( Random.Range( -100, 100 ), Random.Range( -100, 100 ), Random.Range( -100, 100 ) ) );
    }

    private void RemoveMe()
    {
        stickToObject = null;
        state = 0;

		//RESET PROGRESS BAR ON TRAP CATCH
		this.progressBarGO.transform.SetParent (transform);
		this.progressBarGO.SetActive (false);

        // playGetTrappedAnim is reset after pooling, so the next OnShow plays the trapped
        // animation again.
        ObjectPool.instance.PoolObject(gameObject);

        playGetTrappedAnim = true;
    }

	private void SetProgress(float val)
	{
		val = Mathf.Clamp01 (val);
		// This writes to a shared Material asset, not a property block, so every renderer that
		// uses this material shows the same value.
		this.trapProgressMaterial.SetFloat ("_Progress", val);
	}
    void OnGameEnd()
    {
		// Both the bar and the object are hidden only when the bar exists.
		if (this.progressBarGO != null) {
			this.progressBarGO.SetActive (false);
            gameObject.SetActive(false);
		}
    }

	void OnDestroy()
	{
		HammerSignals.OnGameEnd.Dispatched -= this.OnGameEnd;
	}
}
