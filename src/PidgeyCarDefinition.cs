/*
 * Inspector data that ties a car item ID to its normal and ghost visual prefabs and a particle
 * pool.
 */
using EvbeDex;
using UnityEngine;

public class PidgeyCarDefinition : MonoBehaviour
{
    public InventoryCatalogue.ItemID itemID;
    public GameObject visualPrefab;
    public GameObject visualGhostPrefab;
    public GameObject racingParticlePool;
}
