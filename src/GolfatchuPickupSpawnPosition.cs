/*
 * Marker whose floor-snapping options GolfatchuPickupCluster reads when spawning a pickup here.
 */
using UnityEngine;
using EvbeDex;

public class GolfatchuPickupSpawnPosition : MonoBehaviour {
    [SerializeField]
    public GolfatchuPickup.Type type = GolfatchuPickup.Type.small;
    public bool adjustToFloor = true;
    public bool adjustToFloorOnlyLayer19;
}
