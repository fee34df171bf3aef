/*
 * Each frame, watches the number keys 0 to 9 and F1, and each key press flips the active state of
 * the object in the matching slot of objs.
 */
using UnityEngine;

public class OptimizeTurnOff : MonoBehaviour
{
    /// <summary>
    /// Slot order matches the keys: Alpha0 to Alpha9 use indexes 0 to 9 and F1 uses index 10, so
    /// pressing a key needs an element at its index.
    /// </summary>
    public GameObject[] objs;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha0))         ToggleActive(objs[0].gameObject);
        if (Input.GetKeyDown(KeyCode.Alpha1))         ToggleActive(objs[1].gameObject);
        if (Input.GetKeyDown(KeyCode.Alpha2))         ToggleActive(objs[2].gameObject);
        if (Input.GetKeyDown(KeyCode.Alpha3))         ToggleActive(objs[3].gameObject);
        if (Input.GetKeyDown(KeyCode.Alpha4))         ToggleActive(objs[4].gameObject);
        if (Input.GetKeyDown(KeyCode.Alpha5))         ToggleActive(objs[5].gameObject);
        if (Input.GetKeyDown(KeyCode.Alpha6))         ToggleActive(objs[6].gameObject);
        if (Input.GetKeyDown(KeyCode.Alpha7))         ToggleActive(objs[7].gameObject);
        if (Input.GetKeyDown(KeyCode.Alpha8))         ToggleActive(objs[8].gameObject);
        if (Input.GetKeyDown(KeyCode.Alpha9))         ToggleActive(objs[9].gameObject);
        if (Input.GetKeyDown(KeyCode.F1))             ToggleActive(objs[10].gameObject);

    }

    /// <summary>
    /// Activates the object if it is inactive, and deactivates it otherwise.
    /// </summary>
    void ToggleActive(GameObject obj)
    {
        if (obj.activeSelf)
        {
            obj.SetActive(false);
        }
        else
        {
            obj.SetActive(true);
        }
    }
}
