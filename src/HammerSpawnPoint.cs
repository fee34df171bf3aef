/*
 * Picks one of its configured prefabs at random, takes an instance by that prefab's name from the
 * ObjectPool, and places it at this transform's position and rotation.
 */
using UnityEngine;

public class HammerSpawnPoint : MonoBehaviour
{
	[SerializeField]
	GameObject[] ObjectsToSpawn;

	void Start () 
	{
	}
	
	public GameObject SpawnRandomObject()
	{
		GameObject toSpawn = ObjectsToSpawn[Random.Range(0, ObjectsToSpawn.Length)];
		GameObject poolGo = ObjectPool.instance.GetObjectForType(toSpawn.name, false);
		poolGo.transform.position = transform.position;
		poolGo.transform.rotation = transform.rotation;
		return poolGo;
	}
}
