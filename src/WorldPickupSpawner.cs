/*
 * Keeps at most one ticket pickup shown at a time, chosen at random from every TicketPickup found
 * at Start. A coroutine retries on a fixed interval while Progression allows tickets in the world,
 * and the pass-and-play signals hide the current pickup and pause spawning or resume it.
 * Collecting a pickup grants one UniverseCurrencyA item and one door ticket and records where it
 * was collected.
 */
using System.Collections;
using EvbeDex;
using BelvaNia;
using UnityEngine;

public class WorldPickupSpawner : SingleInstanceBehavior<WorldPickupSpawner>
{
	public Vector3? lastPickedUpPickupPos;

	private TicketPickup currentPickup;

	private TicketPickup lastPickedUpPickup;

	private TicketPickup[] allPickups;

	private bool isSpawningAllowed = true;

	private void Start()
	{
		lastPickedUpPickupPos = null;
		allPickups = Object.FindObjectsOfType<TicketPickup>();
		StartCoroutine(SpawnPickups());
		WorldSignals.PassAndPlayPickAttraction.Dispatched += OnPassAndPlayPickAttraction;
		WorldSignals.PassAndPlayCancelPickAttraction.Dispatched += OnPassAndPlayCancelPickAttraction;
	}

	private void OnPassAndPlayPickAttraction()
	{
		if (currentPickup != null)
		{
			currentPickup.Hide();
		}
		isSpawningAllowed = false;
	}

	private void OnPassAndPlayCancelPickAttraction()
	{
		isSpawningAllowed = true;
	}

	private IEnumerator SpawnPickups()
	{
		yield return new WaitForSeconds(SingletonBehavior<TweakData>.Instance.WorldTicketSpawnFirstDelay + Random.Range(0.5f, 5f));
		// The random offset is drawn once, so every later wait uses the same interval for this
		// object's lifetime.
		WaitForSeconds waitPerLoop = new WaitForSeconds(SingletonBehavior<TweakData>.Instance.WorldTicketSpawnCoolDown + Random.Range(0.5f, 10f));
		while (true)
		{
			if (SingletonBehavior<Progression>.Instance.IsTicketsInWorldAllowed())
			{
				SpawnPickup();
			}
			yield return waitPerLoop;
		}
	}

	private void SpawnPickup()
	{
		// Spawns only if no pickup is up and spawning is not paused.
		if (currentPickup == null && isSpawningAllowed)
		{
			TicketPickup ticketPickup = allPickups[Random.Range(0, allPickups.Length)];
			int attempts = 0;
			// Rerolls to avoid repeating the last collected pickup; after 51 rerolls it gives up
			// this round, which can happen when only that pickup exists.
			while (ticketPickup == lastPickedUpPickup)
			{
				attempts++;
				ticketPickup = allPickups[Random.Range(0, allPickups.Length)];
				if (attempts > 50)
				{
					ticketPickup = null;
					break;
				}
			}
			if (ticketPickup != null)
			{
				ticketPickup.Show(OnPickup);
				currentPickup = ticketPickup;
			}
		}
	}

	/// <summary>
	/// Clears currentPickup whether or not the player collected it, so the next loop may spawn
	/// again.
	/// </summary>
	private void OnPickup(TicketPickup pickup, bool pickedUpByPlayer)
	{
		if (pickedUpByPlayer)
		{
			lastPickedUpPickup = pickup;
			lastPickedUpPickupPos = lastPickedUpPickup.transform.position;
			Inventory.Instance.AddItem(InventoryCatalogue.ItemID.UniverseCurrencyA, 1);
			PsyduckAttraction.AddDoorTickets(1);
		}
		currentPickup = null;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		// Unsubscribing keeps the signals from calling back into a destroyed object.
		WorldSignals.PassAndPlayPickAttraction.Dispatched -= OnPassAndPlayPickAttraction;
		WorldSignals.PassAndPlayCancelPickAttraction.Dispatched -= OnPassAndPlayCancelPickAttraction;
	}
}
