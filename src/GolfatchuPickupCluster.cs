/*
 * Spawns a pickup at every child GolfatchuPickupSpawnPosition, found once in Awake, and removes
 * them again on request. SetStatus always stops any running spawn and destroys the current pickups
 * first, then respawns only when activated. Spawning starts at the end of a frame and places one
 * pickup per frame, optionally snapped just above the ground below its marker.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvbeDex;
using BelvaNia;

public class GolfatchuPickupCluster : MonoBehaviour {

    public GameObject smallPickupPrefab;
    public GameObject bigPickupPrefab;

    List<GolfatchuPickupSpawnPosition> spawnPositions;
    List<Transform> allPickupsVisualRoots;

    bool active;
    Quaternion rotation = new Quaternion();

    void Awake() {
        spawnPositions = new List<GolfatchuPickupSpawnPosition>();
        rotation = Quaternion.identity;
        allPickupsVisualRoots = new List<Transform>();

        var _spawnPos = gameObject.GetComponentsInChildren<GolfatchuPickupSpawnPosition>();
        for (int i = 0; i < _spawnPos.Length; i++) {
            spawnPositions.Add(_spawnPos[i]);
        }
    }

    public void SetStatus(bool active) {
        this.active = active;
        StopAllCoroutines();
        if (this.active) {
            removePickups();
            StartCoroutine(Activate());
        } else {
            removePickups();
        }
    }

    void removePickups() {
        for (int i = 0; i < allPickupsVisualRoots.Count; i++) {
            // Each entry is the first child of a spawned pickup, so destroying its parent removes
            // the whole instantiated pickup.
            DestroyImmediate(allPickupsVisualRoots[i].parent.gameObject);
        }
        allPickupsVisualRoots.Clear();
    }

    IEnumerator Activate() {
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < spawnPositions.Count; i++) {
            GameObject pickUp = Instantiate(smallPickupPrefab, spawnPositions[i].transform.position, Quaternion.identity);

            if (spawnPositions[i].adjustToFloor) {
                var ray = new Ray(pickUp.transform.position, Vector3.down);
                RaycastHit hit;
                // With the layer-19 option the ray reaches 999 units and hits only layer 19;
                // otherwise it hits any layer at any distance. A miss leaves the pickup at its
                // marker, and a hit places it 0.05 units above the hit point.
                if (spawnPositions[i].adjustToFloorOnlyLayer19) {
                    if (Physics.Raycast(ray, out hit, 999, 1 << 19)) {
                        pickUp.transform.position = hit.point + new Vector3(0, 0.05f, 0);
                    }
                } else if (Physics.Raycast(ray, out hit)) {
                    pickUp.transform.position = hit.point + new Vector3(0, 0.05f, 0);
                }
            }

            allPickupsVisualRoots.Add(pickUp.transform.GetChild(0).transform);

            pickUp.transform.parent = transform;

            yield return new WaitForEndOfFrame();
        }
        active = true;
    }
}
