/*
 * Keeps a pool of ticket targets found under a parent and, each time the TweakData cooldown
 * passes, spawns a random inactive one, up to a concurrent maximum. A spawned ticket leaves the
 * inactive list and is listened to. When it is hit or its lifetime ends, the listeners are removed
 * and it returns to the list. The owner must call UpdateTickerSpawner regularly with the elapsed
 * time.
 */
using System.Collections.Generic;
using UnityEngine;

public class TicketSpawner
{
	int activeTicketCount;
	float timeSinceLastTicketSpawnInSeconds;
	List<TicketTarget> inactiveTickets;

	public TicketSpawner(Transform ticketParent)
	{
		// Inactive tickets are included, so the pool holds every ticket under the parent.
		var tickets = new List<TicketTarget>(ticketParent.GetComponentsInChildren<TicketTarget>(true));
		inactiveTickets = new List<TicketTarget>(tickets);
	}

	public void UpdateTickerSpawner(float deltaTime)
	{
		timeSinceLastTicketSpawnInSeconds += deltaTime;

		// The timer resets even when SpawnTicket adds nothing, for example at the cap or with an
		// empty pool, so the next attempt waits a full cooldown.
		if (timeSinceLastTicketSpawnInSeconds > EvbeDex.SingletonBehavior<TweakData>.Instance.TindertownTicketSpawnCoolDown)
		{
			SpawnTicket();
			timeSinceLastTicketSpawnInSeconds = 0;
		}
	}

	void SpawnTicket()
	{
		if (activeTicketCount < EvbeDex.SingletonBehavior<TweakData>.Instance.TindertownMaxConcurrentTickets)
		{
			var randomTicket = GetInactiveTicket();

			if (randomTicket != null)
			{
				//Add event listeners
				randomTicket.OnLifeTimeOverEvent += OnLifeTimeOverEvent;
				randomTicket.OnTargetHitEvent += OnTargetHitEvent;

				randomTicket.SpawnTicket();

				inactiveTickets.Remove(randomTicket);
				activeTicketCount++;
			}
		}
	}
	
	void OnTargetHitEvent(TicketTarget ticket)
	{
		//Remove event listeners
		removeEventListeners(ticket);

		inactiveTickets.Add(ticket);
		activeTicketCount--;
	}

	void OnLifeTimeOverEvent(TicketTarget ticket)
	{
		//Remove event listeners
		removeEventListeners(ticket);

		inactiveTickets.Add(ticket);
		activeTicketCount--;
	}

	void removeEventListeners(TicketTarget ticket)
	{
		ticket.OnLifeTimeOverEvent -= OnLifeTimeOverEvent;
		ticket.OnTargetHitEvent -= OnTargetHitEvent;
	}

	TicketTarget GetInactiveTicket()
	{
		if (inactiveTickets.Count > 0)
		{
			int randIndex = UnityEngine.Random.Range(0, inactiveTickets.Count);
			return inactiveTickets[randIndex];
		}

		return null;
	}
}
