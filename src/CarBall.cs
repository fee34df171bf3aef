/*
 * Drives a physics ball along a tilting track. It rolls in the TCInput.RollForward direction,
 * boosts on click after a cooldown, spawns particles for the surface under it, plays wall-impact
 * sounds and respawns after a fall. The rigidbody stays kinematic until PlayOnTrack releases it,
 * and RestOnTrack freezes it again; Update and FixedUpdate do nothing while it is kinematic.
 * TiltCarAssembler fills particlePool and carBallShadow, which Start and PlayOnTrack then use. A
 * fall runs FallOfTrack, then RespawnAfterFall a second later, then a one-second hold and a short
 * velocity warmup in FixedUpdate before normal rolling resumes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CarBall : MonoBehaviour {
    // Unity assigned:

    [SerializeField]
    AnimationCurve boost;

    [SerializeField]
    float radius = 0.025f;

    [HideInInspector]
    public ParticlePool particlePool;

    [HideInInspector]
    public CarBallShadow carBallShadow;

    [Tooltip("How much more force will be applied when boosting (when boost curve is at 1.0)")]
    [SerializeField]
    float boostForce = 10;

    [Tooltip("For how long a boost lasts")]
    [SerializeField]
    float boostLength = 1;

    [Tooltip("For how long after a boost particles should be spawned")]
    [SerializeField]
    float boostParticleLength = 0.2f;

    [Tooltip("How many seconds after starting a boost that it's possible to boost again")]
    [SerializeField]
    float waitBetweenBoosts = 3;

    /// <summary>
    /// Multiplies the (RollForward + down) force on each physics step; SlowdownOnTrackFinished
    /// tweens it, so it is not constant during a race.
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAs("additionalForceDown")]
    [SerializeField]
    float rollingForce = 10;

    [Tooltip("How much the ball jumps when boosting")]
    [SerializeField]
    float verticalBoost = 2;


    [Header("Minimum Particle Spawn Velocities")]
    [SerializeField]
    float minDirtVelocity = 0.55f;

    [SerializeField]
    float minGrassVelocity = 0.2f;

    // Defined by code:
    float minTimeBetweenParticles = 0.1f;
    /// <summary>
    /// Particle interval while boosting, shorter than minTimeBetweenParticles so the boost trail is
    /// denser.
    /// </summary>
    float minTimeBetweenParticlesBoosting = 0.025f;

    float slowDownTime = 0.5f;
    /// <summary>
    /// Negative target, so after the slowdown the rolling force points against RollForward and
    /// upward, braking the ball.
    /// </summary>
    float slowdownTargetValue = -1.25f;

    /// <summary>
    /// Velocity multiplier ramp used after a respawn; starting at 1 keeps the warmup in FixedUpdate
    /// off until RespawnAfterFall resets it to 0.
    /// </summary>
    float fallRespawnWarmup = 1f;
    

    Rigidbody myRigidbody;

    float lastCollisionTime;
    float boostStartTime;
    bool isBoosting;
    Animator visualAnimator;

    float lastParticleTime;
    Dictionary<RacingParticleDefinition.Type, RacingParticleDefinition> particleDefinitionsDict;

    /// <summary>
    /// Keeps the inspector rolling force so each slowdown tweens from the race value even after
    /// rollingForce has changed.
    /// </summary>
    float racingRollingForce;

    bool isFalling;
    Transform fallRespawnPos;

    float fallRespawnActivateCountdown;
    bool isFallRespawning;

    Renderer skinRenderer;

    /// <summary>
    /// Set while paused so a click still held when the game resumes does not start a boost; cleared
    /// once the button is released.
    /// </summary>
    bool waitForClickRelease;

    /// <summary>
    /// Captured when a boost starts, so steering during a boost does not bend its direction.
    /// </summary>
    Vector3 boostDirection;

    void Awake()
    {
        myRigidbody = EvbeDex.Find.ComponentOnGameObject<Rigidbody>(this);
        // Starts frozen; PlayOnTrack turns physics on once the ball is placed.
        myRigidbody.isKinematic = true;
        // Far in the past so the first wall hit passes the 0.4 second debounce in
        // OnCollisionEnter.
        lastCollisionTime = -100;
        racingRollingForce = rollingForce;
    }

    void Start()
    {
        visualAnimator = GetComponentInChildren<Animator>();

        particleDefinitionsDict = new Dictionary<RacingParticleDefinition.Type, RacingParticleDefinition>();
        // Maps each particle type to its definition; Add throws if two pooled systems share a
        // type, and particlePool must already be assigned by this point.
        for (int i = 0; i < particlePool.NumberOfParticleSystems(); i++)
        {
            var spDef = EvbeDex.Find.ComponentOnGameObject<RacingParticleDefinition>(this, particlePool.GetParticleGameObject(i));
            particleDefinitionsDict.Add(spDef.type, spDef);
        }

        skinRenderer = GetComponentInChildren<Renderer>();
    }
    
    public void PlayOnTrack(Transform startingTransform)
    {
        // The ball, the particle pool and the shadow are all parented to the same track transform,
        // which CarBallShadow relies on when it copies local positions.
        transform.parent = startingTransform;

        SetFallRespawnPoint(startingTransform);

        particlePool.transform.parent = startingTransform;
        carBallShadow.EnableShadow(startingTransform);

        myRigidbody.isKinematic = false;
    }
    
    public void SlowdownOnTrackFinished(Action OnSlowdownComplete)
    {
        // Tweens from racingRollingForce to slowdownTargetValue over slowDownTime (0.5 s by
        // default), writing each step into rollingForce, then calls the callback if one was given.
        LeanTween.value(gameObject, racingRollingForce, slowdownTargetValue, slowDownTime).setOnUpdate ((float val) => {
            rollingForce = val;
        }).setOnComplete (() => {
            if(OnSlowdownComplete != null)
                OnSlowdownComplete();
        });
    }   

    public void RestOnTrack()
    {
        myRigidbody.isKinematic = true;
    }

    /// <summary>
    /// Moves the ball along an arc and reads the target's position on every update, so a moving
    /// target is still reached. The sine term adds no height at either end and the full jumpHeight
    /// at t = 0.5. The tween is returned so callers can chain on it.
    /// </summary>
    public LTDescr TweenToTransform(Transform toTransform, float time, float jumpHeight)
    {
        Vector3 fromPosition = this.transform.position;

        // create a value tween and use a lambda to do work inside the update callback
        return LeanTween.value(gameObject, (float t)=>
        {
            var toPosition = toTransform.position;
            transform.position = new Vector3(
                Mathf.Lerp(fromPosition.x, toPosition.x, t),
                Mathf.Lerp(fromPosition.y, toPosition.y, t) + Mathf.Sin(t * Mathf.PI) *jumpHeight,
                Mathf.Lerp(fromPosition.z, toPosition.z, t)
                );
        }, 0f, 1f, time).setEase(LeanTweenType.easeInOutQuad);
    }

    void Update()
    {
        // Marking the click as held stops a press made to dismiss the pause from also boosting.
        if (EvbeDex.SingleInstanceBehavior<MinigameUI>.Instance.GameShouldBePaused()) {
            waitForClickRelease = true;
            return;
        }

        if (myRigidbody.isKinematic || isFalling)
            return;

        // Below y = -2 the ball counts as lost and respawns at once, without the one-second delay
        // of FallOfTrack.
        if(transform.position.y < -2.0f)
        {
            RespawnAfterFall();
        }

        if (waitForClickRelease && EvbeDex.SingleInstanceBehavior<GarteTro>.Instance.ButtonIsDown(GarteTro.Button.Click))
        {
            return;
        }else
        {
            if (waitForClickRelease)
            {
                waitForClickRelease = false;
            }
        }

        // The cooldown counts from the start of the last boost: with waitBetweenBoosts 3, a boost
        // at 10 s allows the next one from 13 s.
        if (EvbeDex.SingleInstanceBehavior<GarteTro>.Instance.ButtonWasPressed(GarteTro.Button.Click) &&
            Time.time - boostStartTime >= waitBetweenBoosts)
        {
            StartBoost();
        }

        
    }

    public void SetFallRespawnPoint(Transform t)
    {
        fallRespawnPos = t;
    }

    void FixedUpdate()
    {
        if (myRigidbody.isKinematic || EvbeDex.SingleInstanceBehavior<MinigameUI>.Instance.GameShouldBePaused())
            return;
        
        
        // The ground check casts against TCInput.TiltUp, just past the ball radius (0.03 with the
        // default 0.025), so it follows the tilted track rather than world down.
        Ray ray = new Ray(transform.position, -TCInput.TiltUp);
        RaycastHit hit;

        bool isGrounded = Physics.Raycast(ray, out hit, radius + 0.005f);

        // Used when airborne or when the hit collider has no TrackPhysicsType; drag then keeps its
        // last value.
        TrackPhysicsType.Type groundType = TrackPhysicsType.Type.DirtRoad;

        if (isGrounded)
        {
            TrackPhysicsType trackPhysicsType = hit.collider.gameObject.GetComponent<TrackPhysicsType>();
            if (trackPhysicsType != null)
            {
                myRigidbody.drag = trackPhysicsType.GetDrag();
                groundType = trackPhysicsType.getGroundType();
            }
                
        }


        // During the one-second respawn hold the ball may only move vertically, so it drops onto
        // the track without rolling; Time.deltaTime here is the physics step.
        if (isFallRespawning)
        {
            fallRespawnActivateCountdown -= Time.deltaTime;

            myRigidbody.velocity = new Vector3(0f, myRigidbody.velocity.y, 0f);
            myRigidbody.angularVelocity = Vector3.zero;

            if (fallRespawnActivateCountdown <= 0f)
            {
                isFallRespawning = false;
                myRigidbody.velocity = Vector3.zero;
                myRigidbody.angularVelocity = Vector3.zero;
            }

            return;
        }

        // Forces apply only on the ground, so a boost started mid-air gives no push until the ball
        // lands.
        if (isFalling || !isGrounded)
            return;


        // Down is added to the roll direction to keep the ball pressed to the track.
        myRigidbody.AddForce((TCInput.RollForward + Vector3.down) * rollingForce);
        myRigidbody.AddForce(GetCurrentBoost());

        float timeSinceParticle = Time.timeSinceLevelLoad - lastParticleTime;

        // Surface particles appear at most every 0.1 s and only above a speed set per surface;
        // ground types other than dirt and grass spawn none.
        if (timeSinceParticle > minTimeBetweenParticles && !isBoosting && !isFalling)
        {
            lastParticleTime = Time.timeSinceLevelLoad;

            switch(groundType)
            {
                
                case TrackPhysicsType.Type.DirtRoad:
                    if (myRigidbody.velocity.magnitude > minDirtVelocity)
                    {
                        ShowParticleWithHeightDisplacement(RacingParticleDefinition.Type.Dirt);
                    }
                        
                    break;

                case TrackPhysicsType.Type.Grass:
                    if (myRigidbody.velocity.magnitude > minGrassVelocity)
                    {
                        ShowParticleWithHeightDisplacement(RacingParticleDefinition.Type.Grass);
                    }
                        
                    break;
            }
        }else if(isBoosting && timeSinceParticle > minTimeBetweenParticlesBoosting)
        {
            lastParticleTime = Time.timeSinceLevelLoad;
            ShowParticleWithHeightDisplacement(RacingParticleDefinition.Type.BoostTrail);
        }

        // speed up ball slowly after respawn
        if(fallRespawnWarmup < 1f)
        {
            var v = myRigidbody.velocity;
            v *= fallRespawnWarmup;
            myRigidbody.velocity = v;
            fallRespawnWarmup += 0.05f;
        }    
    }

    void ShowParticleWithHeightDisplacement(RacingParticleDefinition.Type type)
    {
        // Only the y of the spawn displacement is used, applied along the tilt's up direction so
        // particles sit above the ball on a tilted track; a type missing from the dictionary
        // throws.
        var h = particleDefinitionsDict[type].spawnDiscplacement.y;
        var p = this.transform.position + TCInput.TiltUp.normalized * h;
        particlePool.showParticleSystemAt(particleDefinitionsDict[type].name, p);
    }
    

    void OnCollisionEnter(Collision collision)
    {
        if (!collision.gameObject.CompareTag("Wall"))
            return;

        var timeSinceLastCollision = Time.timeSinceLevelLoad - lastCollisionTime;
        // Contacts within 0.4 s of the last counted impact are ignored, so one scrape does not
        // repeat the sound.
        if (timeSinceLastCollision < 0.4f)
            return;

        float impactSpeed = collision.relativeVelocity.magnitude;
        // Dot of the contact normal and the impact direction: near 1 for a head-on hit, near 0 for
        // a glancing one.
        float impactForward = Vector3.Dot(collision.contacts[0].normal, collision.relativeVelocity.normalized);

        // Two tiers: speed 0.3 at a dot of 0.8 plays only the short sound, while speed 0.6 also
        // fires the hard-hit event and animation. Only counted impacts restart the debounce.
        if (impactForward > 0.4f && impactSpeed > 0.2f)
        {
            lastCollisionTime = Time.timeSinceLevelLoad;
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("ImpactBubblesShort", transform);

            if (impactForward > 0.4f && impactSpeed > 0.5f)
            {
                DarkTonic.MasterAudio.MasterAudio.FireCustomEvent("HitWallHard", transform.position);

                if (visualAnimator != null)
                {
                    visualAnimator.SetTrigger("HitWall");
                }
            }
        }
    }

    Vector3 GetCurrentBoost()
    {
        var t = Time.time - boostStartTime;
        if (t >= boostLength)
        {
            return Vector3.zero;
        }

        var unitForce = boost.Evaluate(t / boostLength);
        // The forward part uses the captured direction and the upward part uses the current tilt,
        // both scaled by the curve. With boostLength 1, a time of 0.25 s samples the curve at
        // 0.25.
        return (boostDirection * boostForce + TCInput.TiltUp * verticalBoost) * unitForce;
    }

    void StartBoost()
    {
        boostDirection = TCInput.RollForward;
        boostStartTime = Time.time;
        
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransform("tnt_barrel", transform);
        DarkTonic.MasterAudio.MasterAudio.FireCustomEvent("Boost", transform.position);

        isBoosting = true;
        particlePool.showParticleSystemAt(particleDefinitionsDict[RacingParticleDefinition.Type.BoostStart].name, transform.position);

        // Ends only the particle trail; the boost force keeps running through GetCurrentBoost
        // until boostLength.
        LeanTween.delayedCall(gameObject, boostParticleLength, () => { 
            isBoosting = false; 
        });
    }

    public void FallOfTrack()
    {
        isFalling = true;
        carBallShadow.Hide();
        skinRenderer.enabled = false;
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("Hole", transform);
        LeanTween.delayedCall(gameObject, 1f, RespawnAfterFall);
    }

    void RespawnAfterFall()
    {
        isFalling = false;
        
        skinRenderer.enabled = true;

        myRigidbody.velocity = Vector3.zero;
        var p = fallRespawnPos.position;
        // The world position comes from the respawn point, then the local height is fixed at 0.012
        // above the parent, which is the track after PlayOnTrack.
        transform.position = p;
        transform.localPosition = new Vector3(transform.localPosition.x, 0.012f, transform.localPosition.z);
        
        fallRespawnActivateCountdown = 1f;
        isFallRespawning = true;
        fallRespawnWarmup = 0f;

        carBallShadow.Show();
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("Spawn", transform);

        // Restarts the boost cooldown, so no new boost can start for waitBetweenBoosts seconds
        // after respawning.
        boostStartTime = Time.time;
    }
    void OnDestroy()
    {
        // Cancels pending tweens and delayed calls on this object so none of them run after it is
        // destroyed.
        LeanTween.cancel(gameObject);
    }
}
