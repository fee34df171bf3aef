/*
 * Returns the object to the pool delayTime seconds after each enable.
 */
using UnityEngine;

public class DestroyOnEnable : MonoBehaviour
{

    public float delayTime;

    void OnEnable()
    {
        Invoke("Destroy", delayTime);
    }

    void Destroy()
    {
        ObjectPool.instance.PoolObject(gameObject);
    }
}
