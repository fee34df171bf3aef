/*
 * Drives a ticket wheel whose door opens once the player holds enough UniverseCurrencyA for a
 * spin, at 30 tickets per turn of a scrolling progress material. UpdateInteractStatus rebuilds
 * whole spins and the leftover fraction from the inventory. It treats the static numDoorTickets as
 * tickets not yet shown: a positive count flies in as particles, each adding 1/30 to the target
 * when it dies, and a negative count lowers the target directly. Update moves currentFillFraction
 * toward the target and wraps through 0 and 1 to count spins, open or close the door and step the
 * ticket text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.DeComments;
using DG.Tweening;
using UnityEngine.UI;
using EvbeDex;

public class PsyduckAttraction : Attraction
{
    [HeaderAttribute("Psyduck")]
    [SerializeField] private Animator animator;
    [SerializeField] private MeshRenderer progressionRenderer;
    [SerializeField] private Text ticketAmountText;
    [SerializeField] private GameObject getSpinEffect;
    [SerializeField] private ParticleMover particleMover;

    public const int TicketsRequiredToSpin = 30;
    private static int ANIMID_OPEN = Animator.StringToHash("Open");
    private static int ANIMID_INSTANT_OPEN = Animator.StringToHash("InstantOpen");

    /// <summary>
    /// Static, so the pending count survives scene loads and is shared by every instance.
    /// UpdateInteractStatus consumes it and sets it back to 0.
    /// </summary>
    private static int numDoorTickets = 0;

    private bool canEnter = false;
    private Material progressionMaterial;
    private float fillRate = 0.5f; //fill-wheel 2 seconds/spin = 0.5
    private float emptyRate = 0.2f; //fill-wheel 5 seconds/one single loss = 0.2
    private int countingNumSpins;
    /// <summary>
    /// Current and target normally lie in 0 to 1. Whenever a wrap occurs, Update shifts both by 1,
    /// so the gap between them is kept.
    /// </summary>
    private float currentFillFraction;
    private float targetFillFraction;
    readonly int maxHeldTickets = 999;
    private int numberOfTicketsDisplayed;
    /// <summary>
    /// Collects the amount emptied, so that every 1/30 emptied takes one ticket off the displayed
    /// count.
    /// </summary>
    private float totalFillFractionDecreased;

    public static void SetDoorTickets(int amount)
    {
        numDoorTickets = amount;
    }

    public static void AddDoorTickets(int amount)
    {
        numDoorTickets += amount;
    }

    public static void RemoveDoorTickets(int amount)
    {
        numDoorTickets -= amount;
    }

    public static int GetNumDoorTickets()
    {
        return numDoorTickets;
    }

    public override void Start()
    {
        Signals.InventoryItemChanged.Dispatched += OnItemChanged;
        Signals.onboardingStartTickets.Dispatched += OnOnboardingStartTickets;
        WorldSignals.PassAndPlayPickAttraction.Dispatched += OnPassAndPlayPickAttraction;
        WorldSignals.PassAndPlayCancelPickAttraction.Dispatched += OnPassAndPlayCancelPickAttraction;

        // The shared material is written directly, so every renderer using it sees the scroll
        // value, and OnDestroy sets it back to 0.
        progressionMaterial = progressionRenderer.sharedMaterial;
        getSpinEffect.SetActive(false);
        totalFillFractionDecreased = 0.0f;
        // The coroutine yields one frame first, so the first count happens after both this Start
        // and base.Start have finished.
        StartCoroutine(DelayedUpdateStatus());
        base.Start();
        particleMover.SetDeathCallback(OnParticleDeath);
    }

    IEnumerator DelayedUpdateStatus()
    {
        yield return null;
        UpdateInteractStatus();
    }

    void OnDestroy()
    {
        Signals.InventoryItemChanged.Dispatched -= OnItemChanged;
        Signals.onboardingStartTickets.Dispatched -= OnOnboardingStartTickets;
        WorldSignals.PassAndPlayPickAttraction.Dispatched -= OnPassAndPlayPickAttraction;
        WorldSignals.PassAndPlayCancelPickAttraction.Dispatched -= OnPassAndPlayCancelPickAttraction;

        progressionMaterial.SetFloat("_ScrollPositionX", 0.0f);
    }

    // Update is called once per frame
    void Update()
    {
        if(currentFillFraction < targetFillFraction)
        {
            currentFillFraction += Time.deltaTime * fillRate;
            // Example: current 0.9 and target 1.3. After 0.4 s at 0.5 per second, current reaches
            // 1.1, both drop by 1 to 0.1 and 0.3, one spin is added and the door opens.
            if (currentFillFraction >= 1.0f)
            {
                currentFillFraction -= 1.0f;
                targetFillFraction -= 1.0f;
                ++countingNumSpins;
                animator.SetBool(ANIMID_OPEN, true);
                // canEnter becomes true only after EnableClickInteraction's 4.5 second wait.
                StartCoroutine(EnableClickInteraction());
                getSpinEffect.SetActive(true);
            }
            if (currentFillFraction > targetFillFraction)
            {
                currentFillFraction = targetFillFraction;
            }
            RefreshProgression();
        }

        if(currentFillFraction > targetFillFraction)
        {
            float decrease = Time.deltaTime * emptyRate;
            currentFillFraction -= decrease;
            totalFillFractionDecreased += decrease;

            // too much is emptied for this arrangement
            if (currentFillFraction < targetFillFraction)
            {
                // Once the target is reached, the text is synced to the real inventory count
                // instead of relying on the per-ticket steps.
                totalFillFractionDecreased = 0.0f;
                currentFillFraction = targetFillFraction;
                SetNumberOfTicketsToDisplay(Inventory.Instance.GetNumItems(InventoryCatalogue.ItemID.UniverseCurrencyA));
            }
            else
            {
                // Example: 1/30, about 0.033, is emptied in roughly 0.17 s at 0.2 per second. Then
                // one ticket leaves the display and 1/30 leaves the accumulator.
                if (totalFillFractionDecreased * PsyduckAttraction.TicketsRequiredToSpin >= 1.0f)
                {
                    totalFillFractionDecreased -= 1.0f / TicketsRequiredToSpin;
                    SetNumberOfTicketsToDisplay(numberOfTicketsDisplayed - 1);
                }
            }

            // Example: current 0.2 and target -0.3 after 15 lost tickets. Emptying below 0 lifts
            // both by 1 and removes one spin, and the door closes when no spins are left.
            if (currentFillFraction < 0.0f)
            {
                currentFillFraction += 1.0f;
                targetFillFraction += 1.0f;
                --countingNumSpins;

                if(countingNumSpins == 0)
                {
                    animator.SetBool(ANIMID_OPEN, false);
                }
            }
            RefreshProgression();
        }
       
    }

    void OnItemChanged(InventoryCatalogue.ItemID itemID)
    {
        if(itemID == InventoryCatalogue.ItemID.UniverseCurrencyA)
        {
            UpdateInteractStatus();
        }
    }

    private void OnOnboardingStartTickets()
    {
        // Forcing skips the flying-tickets check, so the wheel fills during onboarding even before
        // Progression allows it.
        UpdateInteractStatus(true);
    }

    private void OnPassAndPlayPickAttraction()
    {
        animator.SetBool(ANIMID_OPEN, false);
        canEnter = false;
    }

    private void OnPassAndPlayCancelPickAttraction()
    {
        // This value stays only when UpdateInteractStatus returns early; otherwise that call works
        // canEnter out again.
        canEnter = true;

        UpdateInteractStatus(false, false);
    }

    public override bool IsLocked()
    {
        // While pass-and-play mode is active, this attraction counts as locked, so
        // ClickInteractionAttraction offers no interaction.
        return base.IsLocked() || SingletonBehavior<PassAndPlay>.Instance.PassAndPlayModeActive;
    }

    public override bool PlayerCanEnter()
    {
        // within this context "can enter" refers to "can play" (spin)
        return base.PlayerCanEnter() && canEnter;
    }

    // Gets called when item purchased, when entering/spinning
    void UpdateInteractStatus(bool force = false, bool instantOpen = true)
    {
        // When not forced and flying tickets are not allowed, the display shows 0 and
        // numDoorTickets is kept for a later call.
        if(!force && !SingletonBehavior<Progression>.Instance.IsFlyingTicketsAllowed())
        {
            SetNumberOfTicketsToDisplay(0);
            return;
        }

        int totalTickets = Inventory.Instance.GetNumItems(InventoryCatalogue.ItemID.UniverseCurrencyA);
        // Example: 1010 held with 20 pending. The inventory is set to 999, the count before the
        // pending tickets is 990, so pending becomes 9, and 990 + 9 = 999.
        if (totalTickets > maxHeldTickets)
        {
            Inventory.Instance.SetItemQuantity(InventoryCatalogue.ItemID.UniverseCurrencyA, maxHeldTickets);

            if(numDoorTickets > 0)
            {
                int numTicketsBeforeProcessingOfDoorTickets = (totalTickets - numDoorTickets);
                numDoorTickets = maxHeldTickets - numTicketsBeforeProcessingOfDoorTickets;
            }

            totalTickets = maxHeldTickets;
        }

        // Example: 75 here gives 2 whole spins and a 0.5 fraction. Current equals target, so
        // Update does nothing until particles or losses move the target.
        int numTicketsAfterProcessingOfDoorTickets = totalTickets - numDoorTickets;
        float convertToSpinAmount = numTicketsAfterProcessingOfDoorTickets;
        convertToSpinAmount /= TicketsRequiredToSpin;
        float wholeSpins = Mathf.Floor(convertToSpinAmount);
        countingNumSpins = (int)wholeSpins;
        currentFillFraction = convertToSpinAmount - wholeSpins;
        targetFillFraction = currentFillFraction;
        SetNumberOfTicketsToDisplay(numTicketsAfterProcessingOfDoorTickets);
        RefreshProgression();

        // The local hides the field until the end, so this path opens entry only when at least one
        // whole spin exists.
        bool canEnter = false;
        if (countingNumSpins > 0)
        {
            if (instantOpen)
            {
                animator.SetTrigger(ANIMID_INSTANT_OPEN);
            }

            animator.SetBool(ANIMID_OPEN, true);
            canEnter = true;
        }

        // It might be true that we would find ourselves with neither trigger or animator entered if we
        // have enough currency for one spin, but don't spin through. I think this is okay because when
        // leaving vestibules, the current set of tickets becomes the last seen total tickets, and all we
        // need to do then is ensure that the animation is playing.
        if (totalTickets < TicketsRequiredToSpin)
        {
            // This uses the total including pending tickets. With 40 held before a pending loss of
            // 20, the wheel shows one spin but the total is 20, so entry is refused.
            canEnter = false;
        }

        this.canEnter = canEnter;

        if (numDoorTickets > 0)
        {
            // One particle per pending ticket; OnParticleDeath adds each one to the target as it
            // arrives.
            StartCoroutine(SpawnParticles(numDoorTickets));
        }

        // we lost some tickets when this is negative, so we reduce how many tickets we consider added (we
        // already took them away from the Inventory system upon entering Psyduck.
        if(numDoorTickets < 0)
        {
            // Example: -15 pending lowers the target by 0.5, and Update then empties it at 0.2 per
            // second.
            targetFillFraction += numDoorTickets / (float)TicketsRequiredToSpin;
        }

        // Reset so that the same pending tickets are not animated again on the next call.
        numDoorTickets = 0;
    }

    private void SetNumberOfTicketsToDisplay(int numTicketsBeforeCounting)
    {
        numberOfTicketsDisplayed = numTicketsBeforeCounting;
        ticketAmountText.text = "" + numTicketsBeforeCounting;
    }

    IEnumerator SpawnParticles(int numParticles)
    { 
        Vector3 spawnPosition = transform.position;
        // The spawn point is the last picked-up pickup if there is one, else the last minigame's
        // exit after a one-second wait, else this attraction's own position.
        Vector3? lastPickedUpPickupPos = WorldPickupSpawner.Instance.lastPickedUpPickupPos;
        if (lastPickedUpPickupPos.HasValue)
        {
            spawnPosition = lastPickedUpPickupPos.Value;
        }
        else if (LastMiniGamePlayed.Instance.ExitPosition.HasValue) {
            spawnPosition = LastMiniGamePlayed.Instance.ExitPosition.Value;
            yield return new WaitForSeconds(1.0f);
        }

        particleMover.Spawn(spawnPosition, numParticles);

        MasterAudio.PlaySound3DFollowTransform("TicketsFlyByStart", transform);
        MasterAudio.PlaySound3DFollowTransform("Chimes", transform);
        MasterAudio.PlaySound3DFollowTransform("tnt_barrel", transform);
    }

    void OnParticleDeath()
    {
        // Each particle is one ticket: 1/30 of a turn on the target and one more on the displayed
        // count.
        targetFillFraction += 1.0f / TicketsRequiredToSpin;
        SetNumberOfTicketsToDisplay(numberOfTicketsDisplayed + 1);
        particleMover.DecreaseMaxParticleCount(1);
        MasterAudio.PlaySound("TicketsHit");
    }

    private void RefreshProgression()
    {
        // Halving maps a fill fraction of 0 to 1 onto a scroll of 0 to 0.5; for example, 0.5
        // becomes 0.25.
        progressionMaterial.SetFloat("_ScrollPositionX", currentFillFraction / 2.0f);
    }

    public IEnumerator EnableClickInteraction()
    {
        Debug.Log("Wait for it!");
        yield return new WaitForSeconds(4.5f);
        Debug.Log("AnimationCallback_EnableClickInteraction, wohoo!");
        canEnter = true;
    }
}
