/*
 * Keeps at most one collectible ticket in play. While the game is active and no ticket is shown, a
 * timer builds up. After TweakData's cooldown, the single ticket instance moves to the spawn point
 * of a random active hoop. The ticket reports a pickup through OnTicketPickup, and
 * BasketWaveManager calls OnHoopRemoved when a hoop leaves.
 */
using EvbeDex;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BasketTicketSpawner : SingleInstanceBehavior<BasketTicketSpawner> {

	public GameObject ticketPrefab;

	private TicketPickup ticket;

	private BasketGame basketGame;

	private Transform[] ticketSpawnPositions;
	private float timeBetweenTicketPickups = 0;
	private int numberOfTicketsInScene = 0;

	private BasketHoop hoopWithTicket = null;

	private void Start() {
		// One ticket is created here and reused for every spawn.
		GameObject ticketObject = Instantiate(ticketPrefab);
		ticketObject.transform.parent = transform;
		ticketObject.transform.localPosition = Vector3.zero;

		ticket = Find.ComponentOnGameObject<TicketPickup>(this, ticketObject);

		// Load ticket pickup spots off the hoops
		Transform container = Find.ChildTransformByName(this, "/Hoops");
		// One slot for each child of the Hoops container, filled in child order.
		ticketSpawnPositions = new Transform[container.childCount];

		basketGame = BasketGame.Instance;

		int index = 0;

		foreach(Transform hoop in container) {
			Transform spawnPoint = Find.ChildTransformByName(this, hoop, "TicketSpawnPosition");

			ticketSpawnPositions[index] = spawnPoint;

			index++;
		}
	}

	private void Update() {
		if(!basketGame.IsGameActive() || numberOfTicketsInScene > 0) { // Once a ticket is shows need to wait until it's picked up before spawning a second
			return;
		}

		// The timer only advances while no ticket is out, and it is set back to 0 on each spawn.
		timeBetweenTicketPickups += Time.deltaTime;

		if(timeBetweenTicketPickups >= TweakData.Instance.BasketTicketSpawnCoolDown && numberOfTicketsInScene < 1) {
			SpawnTicket();
		}
	}

	private void SpawnTicket() {
		List<Transform> activeSpawnLocations = new List<Transform>();

		for(int i=0; i<ticketSpawnPositions.Length; i++) {
			Transform spawnLocation = ticketSpawnPositions[i];

			BasketHoop hoop = spawnLocation.GetComponentInParent<BasketHoop>();

			if(hoop != null && hoop.IsActiveInGame()) {
				activeSpawnLocations.Add(spawnLocation);
			}
		}

		// If no hoop is active nothing spawns and the timer keeps its value, so the next frame
		// tries again.
		if(activeSpawnLocations.Count > 0) {
			int index = UnityEngine.Random.Range(0, activeSpawnLocations.Count);

			Transform spawnLocation = activeSpawnLocations[index];

			// Remembers the carrying hoop so that removing it can hide the ticket.
			hoopWithTicket = spawnLocation.GetComponentInParent<BasketHoop>();

			Vector3 location = spawnLocation.position;

			ticket.transform.position = location;
			ticket.Show(OnTicketPickup);

			numberOfTicketsInScene++;
			timeBetweenTicketPickups = 0;
		}
	}

	public void OnTicketPickup(TicketPickup ticket, bool pickedUpByPlayer) {
		// Callback handed to ticket.Show; lowering the count lets Update start the cooldown again.
		numberOfTicketsInScene--;
		/*
		 * Either player picked up the ticket through play so give them the award, otherwise it disappeared because the hoop was removed.
		 */
		if(pickedUpByPlayer) {
			basketGame.AddCollectedTicket();
		}

		hoopWithTicket = null;
	}

	public void OnHoopRemoved(BasketHoop hoopToBeRemoved) {
		if(hoopToBeRemoved == hoopWithTicket) {
			// Waits 0.25 s, matching the hoop's fade, before hiding the ticket that sits on the
			// removed hoop.
			LeanTween.delayedCall(this.gameObject, 0.25f, ticket.Hide);
		}
	}

	public override void OnDestroy() {
		base.OnDestroy();

		// Cancels a pending delayed Hide so it can't run after this object is destroyed.
		LeanTween.cancel(gameObject);
	}
}
