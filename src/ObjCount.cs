using UnityEngine;

public class ObjCount : MonoBehaviour {

    // Use this for initialization
    void Awake () {
        Debug.Log(transform.childCount);
    }
}
