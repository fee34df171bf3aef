/*
 * Runs one wave from a LaunchSettings: after preDelay, Update launches one item per period, in
 * random order, through the game singleton, until all are out or Stop clears the list.
 */
using UnityEngine;

using EvbeDex;

public class Launcher : MonoBehaviour
{
    private LaunchSettings launchSettings;
    private int itemsSpawned;
    private float timeToNext;
    private SlowpokeItem.Type[] itemTypes;

    void Update()
    {
        if (IsFinished())
        {
            return;
        }

        timeToNext -= Time.deltaTime;
        if (timeToNext <= 0f)
        {
            SpawnNext();
        }
    }

    public void StartWave(LaunchSettings launchSettings)
    {
        this.launchSettings = launchSettings;
        itemsSpawned = 0;
        timeToNext = this.launchSettings.preDelay;
        itemTypes = launchSettings.GetItems();
    }

    public bool IsFinished()
    {
        return itemTypes == null || itemsSpawned == itemTypes.Length;
    }

    private void SpawnNext()
    {
        // Picks uniformly from the items not yet launched and moves the item at the front of that
        // range into the picked slot, so the unlaunched part stays contiguous. For S, C, T,
        // picking index 2 launches T and leaves C, S.
        int nextItemIndex = UnityEngine.Random.Range(itemsSpawned, itemTypes.Length);

        SlowpokeItem.Type itemType = itemTypes[nextItemIndex];
        itemTypes[nextItemIndex] = itemTypes[itemsSpawned]; // swap
        ++itemsSpawned;

        timeToNext = launchSettings.period;

        SingleInstanceBehavior<SlowpokeGame>.Instance.LaunchItem(
            itemType,
            launchSettings.GetLaunchPosition(),
            launchSettings.GetRandomLaunchVelocity());
    }

    public void Stop()
    {
        itemTypes = null;
    }
}
