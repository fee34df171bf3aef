/*
 * Replaces this placeholder at Awake with a new instance of a chosen prefab. The instance takes
 * the placeholder's parent, local pose, scale and name, and the placeholder is destroyed at once.
 */
using UnityEngine;

public class ObjectInstance : MonoBehaviour
{
    public GameObject objectToInstantiate;

    void Awake()
    {
        if (objectToInstantiate == null)
        {
            Debug.LogWarningFormat("Object to intantiate not set on {0}", this);
            return;
        }

        GameObject instance = Instantiate(objectToInstantiate);
        Transform instanceTransform = instance.transform;
        Transform parentTransform = transform;

        // The parent is set before the local values are copied, so they are read in the same space
        // as the placeholder's.
        instanceTransform.SetParent(parentTransform.parent);
        instanceTransform.localPosition = parentTransform.localPosition;
        instanceTransform.localRotation = parentTransform.localRotation;
        instanceTransform.localScale = parentTransform.localScale;

        instance.name = name;

        DestroyImmediate(gameObject);
    }
}
