/*
 * Shows a colored mesh for a single frame: FlashOn enables the renderer, and a coroutine hides it
 * again at the end of that frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenFlash : MonoBehaviour
{
    public MeshRenderer rend;
    public Color color;
    // Use this for initialization

    void Awake()
    {
        rend.material.color = color;
    }

    public void FlashOn()
    {
        rend.enabled = true;
        StartCoroutine("FlashOff");
    }

    IEnumerator FlashOff()
    {
        yield return new WaitForEndOfFrame();
        rend.enabled = false;
    }
}
