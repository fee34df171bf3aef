/*
 * Keeps per-name stocks of inactive, premade copies of prefabs, reached through the static
 * instance, so callers can take and return objects instead of creating and destroying them. Each
 * name gets one inactive template under a container object plus a list of spare copies. Taking
 * pops the list or clones the template, and returning deactivates the object and reparents it
 * under the container. Object names act as pool keys throughout, so a returned object must keep
 * the name it was given.
 */
using System;
using System.Security;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

public class ObjectPool : MonoBehaviour {
  public static ObjectPool instance;

  [FormerlySerializedAs("objectPrefabs")]public GameObject[] presetObjectPrefabs;

  private Dictionary<string, List<GameObject>> pooledObjects;
  private Dictionary<string, GameObject> clonablePrefab;

  public int[] amountToBuffer;
  public int defaultBufferAmount = 3;

  protected GameObject containerObject = null;

  void Awake() {
    instance = this;
    containerObject = new GameObject("ObjectPool");
    // This object gets parented to the scene we instantiate it in. This can be confusing,
    // as it will get destroyed when the parent scene is destroyed.
    SceneManager.MoveGameObjectToScene(containerObject, gameObject.scene);
    pooledObjects = new Dictionary<string, List<GameObject>>();
    clonablePrefab = new Dictionary<string, GameObject>();

    for (int i = 0; i < presetObjectPrefabs.Length; i++) {
      // Buffer sizes pair with prefabs by index and fall back to the default when the array is
      // shorter. For example, three prefabs with amountToBuffer {5} buffer 5, 3 and 3.
      int amountToBufferForObject = i < amountToBuffer.Length ? amountToBuffer[i] : defaultBufferAmount;
      AddNewObjectToBePooled(presetObjectPrefabs[i], amountToBufferForObject);
    }
  }

  public GameObject GetObjectForType(string objectName, bool onlyPooled = false) {
    // A name that was never registered makes this dictionary lookup throw rather than return null.
    List<GameObject> objList = pooledObjects[objectName];

    if (objList.Count > 0) {
      var result = objList[0];
      objList.RemoveAt(0);
      result.transform.SetParent(null);
      result.SetActive(true);

      return result;
    }

    // When the list is empty, onlyPooled true yields null. Otherwise the template is cloned and
    // named after its key, so PoolObject will take it back later.
    if (!onlyPooled) {
      var prefab = clonablePrefab[objectName];
      var clone  = Instantiate(prefab);
      clone.name = objectName;
      clone.SetActive(true);
      return clone;
    }

    return null;
  }

  public void PoolObject(GameObject obj) {
    // Objects whose name is not a registered key are left untouched and stay active.
    if (pooledObjects.ContainsKey(obj.name)) {
      obj.SetActive(false);
      obj.transform.SetParent(containerObject.transform);
      pooledObjects[obj.name].Add(obj);
    }
  }

  public void AddNewObjectToBePooled(GameObject obj, int? amountToBuffer = null) {
    AddNewObjectToBePooled(obj, obj.name, amountToBuffer);
  }

  public void AddNewObjectToBePooled(GameObject obj, String nameInPool, int? amountToBuffer = null) {
    if (PooledObjectExists(nameInPool)) {
      throw new Exception(String.Format("Object with name '{0}' already exists in objectPool", nameInPool));
    }

    GameObject localPrefab = Instantiate(obj);
    localPrefab.name = nameInPool;
    localPrefab.SetActive(false);
    localPrefab.transform.SetParent(containerObject.transform);

    clonablePrefab.Add(nameInPool, localPrefab);
    pooledObjects.Add(nameInPool, new List<GameObject>());

    if (!amountToBuffer.HasValue) {
      amountToBuffer = defaultBufferAmount;
    }

    for (int i = 0; i < amountToBuffer.Value; ++i) {
      GameObject pooledObject = Instantiate(localPrefab);
      pooledObject.name = nameInPool;
      PoolObject(pooledObject);
    }
  }

  public bool PooledObjectExists(String name) {
    return pooledObjects.ContainsKey(name);
  }

  public String ObjectPoolContainerName() {
    return containerObject.name;
  }
}
