using UnityEngine;

// Attach this script to ONE gameobject per wave with the same name as the wave prefab it represents
// Ensure that the wave has the correct 'waveNumber' associated in this component's inspector


public class HammerWaveConfig : MonoBehaviour {

    public int waveNumber; // duplicate waveNumber is NOT allowed

    // The list of allowed items (names) that can randomly be spawned on wave tables
    public GameObject[] allowedItems;
    // The list of items that can be spawned as a bonus
    public GameObject[] rewardItems;
    // Do not set this to -1 for auto because most waves have collisions between the table edges and the walls
    public float angleWidth = -1;

	public int numTables = 1;

	public float minItemSpacing = 1;
    public float maxItemSpacing = 10;

    public int minSlots = 99;
    public int maxSlots = 99;
}
