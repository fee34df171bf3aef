/*
 * Signals that the collection opened and starts tracking on start; on destroy, marks all held
 * items as no longer new.
 */
using UnityEngine;

using EvbeDex;


public class CollectionSignalSender : MonoBehaviour 
{
    void Start()
    {
        CollectionSignals.CollectionOpened.Dispatch();
        CollectionTracking.Instance.StartStopwatch().SendCollectionEvent("rg_collection_started");
    }

    private void OnDestroy()
    {
        Inventory.Instance.SetAllHeldItemsAsOldInCollection();
    }
}
