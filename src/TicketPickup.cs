/*
 * Shows and hides a ticket pickup through its Animator's Visible and PickedUpByPlayer flags and
 * plays the appear and pickup sounds. Show makes the ticket visible and stores a callback. Later,
 * a trigger contact from an object tagged Player, or a call to Hide, reports the outcome to that
 * callback and starts the hide animation. The Animator is looked up in Start, so Show and Hide
 * need Start to have run first.
 */
using System;
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;

public class TicketPickup : MonoBehaviour
{
    /// <summary>
    /// When set, Start shows the ticket with no callback, so its pickup is animated but reported to
    /// nothing.
    /// </summary>
    public bool ShowWhenSpawned;

    Animator visuals;
    bool visible;
    Action<TicketPickup, bool> onPickup;
    Coroutine disableAnimator;

    void Start()
    {
        visuals = GetComponent<Animator>();
        visuals.enabled = false;
        visible = false;

        if (ShowWhenSpawned)
        {
            Show(null);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        bool pickedUpByPlayer = other.CompareTag("Player");
        OnPickup(pickedUpByPlayer);
    }

    public void Show(Action<TicketPickup, bool> newOnPickup)
    {
        if (disableAnimator != null)
        {
            StopCoroutine(disableAnimator);
        }
        visible = true;
        visuals.enabled = true;
        visuals.SetBool("Visible", visible);
        MasterAudio.PlaySound3DAtTransformAndForget("TicketAppear", transform);
        onPickup = newOnPickup;
    }

    public void OnPickup(bool pickedUpByPlayer)
    {
        // Contacts with a hidden ticket are ignored, so each Show reports at most one pickup.
        if (!visible)
        {
            return;
        }

        if (!pickedUpByPlayer)
        {
            return;
        }

        MasterAudio.PlaySound3DAtTransform("PickUppSmall", transform);
        MasterAudio.PlaySound3DAtTransformAndForget("TicketDisappear", transform);
        ReportPickupAndHide(pickedUpByPlayer);
    }

    public void Hide()
    {
        if (visible)
        {
            // Reports the ticket to the callback as not collected by the player.
            const bool pickedUpByPlayer = false;
            ReportPickupAndHide(pickedUpByPlayer);
        }
    }

    void ReportPickupAndHide(bool pickedUpByPlayer)
    {
        if (onPickup != null)
        {
            onPickup(this, pickedUpByPlayer);
        }

        // Pickups with many ticket bonuses may be picked up in quick succession. Therefore we run the object despawn logic even in cases when it is technically already despawned

        visible = false;
        visuals.SetBool("PickedUpByPlayer", pickedUpByPlayer);
        visuals.SetBool("Visible", false);

        // Note: In play build .Play() doesn't get triggered for some reason if the GameObject is being set inactive. Therefore we instead disable the Animator component - that works fine!
        disableAnimator = StartCoroutine(DisableAnimatorAfterDelay(3));
    }

    IEnumerator DisableAnimatorAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        visuals.enabled = false;
    }
}
