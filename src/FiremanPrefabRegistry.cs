using UnityEngine;

/// <summary>
/// Used to keep track of prefabs that are hard references or not referenced by a Scriptable Object.
/// Used instead of Resources.Load to ensure code/art safety
/// </summary>
public class FiremanPrefabRegistry : MonoBehaviour {

    public enum PrefabId
    {
        ScorePopup,
        CannonFodder
    }

    [System.Serializable]
    public struct PrefabAndId
    {
        public PrefabId id;
        public GameObject prefab;
    }

    public PrefabAndId[] prefabs;
    

    /// <summary>
    /// Static instance
    /// </summary>
    private static FiremanPrefabRegistry instance;


    public static GameObject Get(PrefabId id)
    {
        if (instance != null)
        {
            for (int i = 0; i < instance.prefabs.Length; i++)
            {
                if (instance.prefabs[i].id == id)
                {
                    return instance.prefabs[i].prefab;
                }
            }

            throw new System.Exception("Could not find prefab with id: " + id);
        }

        throw new System.Exception("FiremanPrefabRegistry not instanciated");
    }

    private void Awake()
    {
        instance = this;
    }
    

    private void OnDestroy()
    {
        instance = null;
    }
}
