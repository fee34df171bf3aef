/*
 * Shows ticket pickups one at a time in shuffled order during a race and counts how many the
 * player collects. On TrackSetupComplete it gathers every TicketPickup and shuffles them. Update
 * then waits for the TweakData cooldown and for the previous pickup to resolve before showing the
 * next one after a short delay. OnPickup, handed to each shown pickup, reopens spawning and counts
 * player collections; the spawner disables itself at eight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PickupSpawner : MonoBehaviour
{
    private const float pickupSpawnDelay = 0.25f;

    private const int maxCollectedPickupsPerTrack = 8;

    TicketPickup[] pickups;
    private int indexToSpawn;
    private int numPickupsInWorld;
    private int pickupsCollected;
    IEnumerator pickupSpawnerCoroutine;

    private BelvaNia.ListenerList listenerList;

    float timeSinceLastPickupSpawnInSeconds;
    bool canSpawnPickup;

    void Start()
    {
        listenerList = new BelvaNia.ListenerList();

        listenerList.Add(PidgeySignals.TrackSetupComplete, OnTrackLoaded);
        listenerList.Add(PidgeySignals.RaceTrackFinished, OnRaceTrackFinished);
    }

    void OnTrackLoaded()
    {
        pickups = FindObjectsOfType<TicketPickup>();
        pickups = Shuffle(pickups);
        indexToSpawn = 0;
        canSpawnPickup = true;
    }

    TicketPickup[] Shuffle(TicketPickup[] array)
    {
        for (int i=0; i<array.Length; ++i)
        {
            // Random.Range with int arguments excludes its upper bound, so each slot i swaps with
            // a random slot from i to the end, shuffling the array in place.
            int randomIndex = UnityEngine.Random.Range(i, array.Length);
            TicketPickup tmp = array[randomIndex];
            array[randomIndex] = array[i];
            array[i] = tmp;
        }

        return array;
    }

    void OnRaceTrackFinished()
    {
        if (pickupSpawnerCoroutine != null)
        {
            // Stops any pending delayed show so no pickup appears after the race ends.
            StopCoroutine(pickupSpawnerCoroutine);
        }
    }

    void OnDestroy()
    {
        listenerList.Clear();
    }

    void SpawnNewPickup()
    {
        if (pickups.Length == 0)
        {
            return;
        }

        pickupSpawnerCoroutine = SpawnPickupWithDelay(indexToSpawn);
        StartCoroutine(pickupSpawnerCoroutine);

        canSpawnPickup = false;

        // Wraps around so pickups are reused once all have been shown; with 5 pickups, the index
        // goes from 4 back to 0.
        indexToSpawn = (indexToSpawn + 1) % pickups.Length;
    }

    IEnumerator SpawnPickupWithDelay(int index)
    {
        yield return new WaitForSeconds(pickupSpawnDelay);
        pickups[index].Show(OnPickup);
        pickupSpawnerCoroutine = null;
    }

    void Update()
    {
        // Once eight tickets have been collected, this component stops updating.
        if (pickupsCollected == maxCollectedPickupsPerTrack)
        {
            enabled = false;
            return;
        }

        timeSinceLastPickupSpawnInSeconds += Time.deltaTime;

        // canSpawnPickup stays false from a spawn until OnPickup and also before OnTrackLoaded, so
        // only one pickup is out at a time.
        if(timeSinceLastPickupSpawnInSeconds >= TweakData.Instance.PidgeyTicketSpawnCoolDown && canSpawnPickup)
        {
            SpawnNewPickup();
            timeSinceLastPickupSpawnInSeconds = 0.0f;
        }
    }

    public void OnPickup(TicketPickup pickup, bool pickedUpByPlayer)
    {
        numPickupsInWorld--;
        if (pickedUpByPlayer)
        {
            pickupsCollected++;
        }

        canSpawnPickup = true;
    }

    public int GetNumberOfCollectedTickets()
    {
        return pickupsCollected;
    }
}
