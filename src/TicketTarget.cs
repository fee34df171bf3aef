/*
 * A collectible ticket that stays hidden until SpawnTicket. Once spawned it grows in with an
 * elastic scale, spins about world up and counts down lifeTime seconds. A water hit while
 * targetable adds a ticket to ScoreCounter, raises OnTargetHitEvent and hides the ticket at once
 * with collection effects. A timeout, or the final wave starting, raises OnLifeTimeOverEvent and
 * shrinks the ticket away.
 */
using DarkTonic.MasterAudio;
using EvbeDex;
using UnityEngine;

public class TicketTarget : MonoBehaviour, IWaterInteractable
{
    const float heightDisplacement = 3f;

    bool isTargetable;
    CountdownTime countdownTimer;
    Vector3 originalScale;
    Vector3 originalPosition;
    ParticleSystem particles;
    Transform collectedParticles;
    bool isRotating;
    const float ticketTiltAngle = -55f;

    public float lifeTime= 5f;
    
    [SerializeField]
    float rotationSpeed= 25f;

    public delegate void OnTargetHitHandler(TicketTarget sender);
    public event OnTargetHitHandler OnTargetHitEvent;

    public delegate void OnLifeTimeOver(TicketTarget sender);
    public event OnLifeTimeOver OnLifeTimeOverEvent;

    void Start()
    {
        // Both particle objects are looked up under the parent, not this object, so they stay
        // active when the ticket deactivates and are switched on and off separately.
        particles = Find.ComponentOnChild<ParticleSystem>(this, transform.parent.gameObject, "TicketParticles");
        collectedParticles = Find.ComponentOnChild<Transform>(this, transform.parent.gameObject, "TicketCollectedFX");
        TinderTownSignals.OnFinalWaveStarted.Dispatched += OnFinalWave;

        originalPosition= transform.position;
        originalScale = transform.localScale;
        // The tilt is applied once, to the ticket and its particles alike, so the two stay
        // aligned; the spin in Update then adds to it.
        transform.Rotate(0, ticketTiltAngle, 0);
        particles.transform.Rotate(0, ticketTiltAngle, 0);

        isTargetable = false;
        isRotating = false;
        gameObject.SetActive(false);
        
        particles.gameObject.SetActive(false);

        // SpawnTicket uses particles and countdownTimer, so Start has to run before the first
        // spawn; each spawn resets the timer.
        countdownTimer = new CountdownTime(lifeTime);
    }

    void Update()
    {
        if (isTargetable )
        {
            // The countdown advances only while the ticket is targetable, so a hit or an earlier
            // despawn stops it.
            countdownTimer.Countdown(Time.deltaTime);
            if (countdownTimer.HasEnded)
            {
                DespawnTicket();
            }
        }

        if (isRotating)
        {
            // Scaling by deltaTime makes rotationSpeed degrees per second about world up.
            transform.Rotate(Vector3.up * Time.deltaTime * rotationSpeed, Space.World);
        }
    }

    void OnFinalWave()
    {
        // Only a ticket that is still up is removed when the final wave starts; one that is
        // already despawned is left alone.
        if (isTargetable)
        {
            DespawnTicket();
        }
    }

    public bool TicketIsTargetable
    {
        get { return isTargetable; }
    }

    public void SpawnTicket()
    {
        
        isTargetable = true;
        gameObject.SetActive(true);
        isRotating = true;
        PlaySpawnAnimation();
        particles.gameObject.SetActive(true);
        countdownTimer.Reset();
        MasterAudio.PlaySound3DAtTransformAndForget("TicketAppear", transform);
        MasterAudio.PlaySound3DAtTransformAndForget("TicketsTest", transform);
    }
    
    public void OnWaterCollision(Collision col, GameObject waterProjectile)
    {
        if (isTargetable)
        {
            SingleInstanceBehavior<ScoreCounter>.Instance.AddTicket();
            DespawnHitTicket();
            // The looping ticket sound fades out over 2 s while the one-shot collect sounds play
            // at the ticket.
            MasterAudio.FadeOutAllOfSound("TicketsTest", 2f);
            MasterAudio.PlaySound3DAtTransformAndForget("TicketDisappear", transform);
            MasterAudio.PlaySound3DAtTransformAndForget("TicketsZipAway", transform);
            MasterAudio.PlaySound3DAtTransformAndForget("BigPickUpp", transform);
        }

    }

    void OnDestroy()
    {
        TinderTownSignals.OnFinalWaveStarted.Dispatched -= OnFinalWave;
        LeanTween.cancel(gameObject, true);
    }
    

    void PlaySpawnAnimation()
    {
        // Cancelling first stops a despawn shrink that is still running; its completion would
        // otherwise deactivate the newly spawned ticket.
        LeanTween.cancel(gameObject);

        transform.localScale = Vector3.zero;
        transform.position= originalPosition;
        LeanTween.scale(gameObject, originalScale, 3f).setEase(LeanTweenType.easeOutElastic);
    }

    void DespawnTicket()
    {

        isTargetable = false;
        // Listeners hear of the expiry immediately, before the shrink animation runs.
        OnLifeTimeOverEvent(this);
        MasterAudio.FadeOutAllOfSound("TicketsTest", 2f);
        MasterAudio.PlaySound3DAndForget("TicketDisappear");

        // The ticket pops to 1.3 times its size in 0.3 s, then shrinks to zero in 0.2 s and
        // deactivates. Its particles turn off when the pop ends.
        LeanTween.scale(gameObject, originalScale * 1.3f, 0.3f).setEase(LeanTweenType.easeOutExpo).setOnComplete(() =>
        {
            LeanTween.scale(gameObject, Vector3.zero, 0.2f).setEase(LeanTweenType.linear).setOnComplete(() =>
            {
              
              gameObject.SetActive(false);
            });
            
            particles.gameObject.SetActive(false);
        });
    }

    void DespawnHitTicket()
    {
        isTargetable = false;

        // Unlike a timeout, a hit hides the ticket at once. The collected effect lives under the
        // parent and is turned off by a 3 s delayed call.
        OnTargetHitEvent(this);
        particles.gameObject.SetActive(false);
        collectedParticles.gameObject.SetActive(true);
        LeanTween.delayedCall(gameObject, 3f, () => collectedParticles.gameObject.SetActive(false));
        gameObject.SetActive(false);
    }
}
