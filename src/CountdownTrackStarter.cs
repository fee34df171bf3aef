/*
 * Runs the start countdown. StartCountdown shows the object and starts a coroutine that lights the
 * red lamps one by one, 0.85 s apart, then swaps them for the green lamps. It then triggers
 * "Start" on the start pen's animator, calls the done callback and schedules Hide five seconds
 * later. Hide shrinks the object to zero scale over two seconds and then deactivates it.
 */
using UnityEngine;
using System;
using System.Collections;

public class CountdownTrackStarter : MonoBehaviour {
    // assigned by Unity
    [SerializeField]
    GameObject[] countdownReds;
    [SerializeField]
    GameObject[] countdownGreens;

    [SerializeField]
    AudioClip countdownLow;
    [SerializeField]
    AudioClip countdownHigh;

    // determined by code
    GameObject myGameObject;

    void Awake()
    {
        myGameObject = gameObject;

        // All lamps start off so the sequence alone turns them on.
        foreach (var element in countdownReds)
        {
            element.SetActive(false);
        }

        foreach (var element in countdownGreens)
        {
            element.SetActive(false);
        }
    }

    public void Hide()
    {
        LeanTween.scale(gameObject, Vector3.zero, 2f).setOnComplete(() => {
            myGameObject.SetActive(false);
        });
    }

    public void StartCountdown(Action doneCallback)
    {
        myGameObject.SetActive(true);
        StartCoroutine(CountdownSequence(doneCallback));
    }

    IEnumerator CountdownSequence(Action doneCallback)
    {
        // One wait object is reused; with three red lamps, the reds take 2.55 s before the greens
        // appear.
        WaitForSeconds wait1 = new WaitForSeconds(0.85f);

        for (int i = 0; i < countdownReds.Length; i++)
        {
            countdownReds[i].SetActive(true);
            yield return wait1;
        }

        foreach (var element in countdownReds)
        {
            element.SetActive(false);
        }

        foreach (var element in countdownGreens)
        {
            element.SetActive(true);
        }

        // Falls back to the one-armed pen when the standard one is absent.
        var startPen = GameObject.Find("StartPen");
        if (startPen == null)
            startPen = GameObject.Find("StartPenOneArmed");

        Animator anim = startPen.GetComponent<Animator>();
        anim.SetTrigger("Start");

        if (doneCallback != null)
            doneCallback();

        // Invoke calls Hide by name, so renaming Hide would break this without a compile error.
        Invoke("Hide", 5f);
    }
}
