using UnityEngine;

public class FollowHeadPosition : MonoBehaviour
{
    public Transform headTransform;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        transform.position = headTransform.position;
    }
}
