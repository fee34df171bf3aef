/*
 * Drives the wheel's lamp patterns across a left row and a right row lit in pairs by index, one
 * mid lamp, and a combined row. A grab resets the rows. A successful spin fills every pair, lights
 * the mid lamp and flashes alternating lamps with growing gaps until isGameOver is set. A failed
 * spin fills only a share of the pairs, then empties them again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WheelLamps : MonoBehaviour
{
    [System.NonSerialized]
    public bool isGameOver = false;

    // Private
    private Lamp[] leftLamps;
    private Lamp midLamp;
    private Lamp[] rightLamps;
    /// <summary>
    /// Ordered left row, mid lamp, then the right row reversed; LightPatternEveryOther alternates
    /// by position in this list.
    /// </summary>
    private List<Lamp> allLampsLeftoRight;
    private const float flashTimeIncreaseExponent = 1.25f;

    // Serialized
    [SerializeField]private float timeBetweenLamps = 0.1f;
    [SerializeField]private float timeIncreaseBetweenFlashes = 1f;

    #region Initialize

    void Start()
    {
        GameObject leftLampsGroup = EvbeDex.Find.ChildByName(this, "LeftLamps");
        leftLamps = leftLampsGroup.GetComponentsInChildren<Lamp>();

        GameObject rightLampsGroup = EvbeDex.Find.ChildByName(this, "RightLamps");
        rightLamps = rightLampsGroup.GetComponentsInChildren<Lamp>();

        midLamp = EvbeDex.Find.ComponentOnChild<Lamp>(this, "MidLamp/Lamp_grp_01");

        // Create reversed copy of right lamps
        Lamp[] rightLampsLeftToRight = new Lamp[rightLamps.Length];
        System.Array.Copy(rightLamps, rightLampsLeftToRight, rightLamps.Length);
        System.Array.Reverse(rightLampsLeftToRight);

        allLampsLeftoRight = new List<Lamp>();
        allLampsLeftoRight.AddRange(leftLamps);
        allLampsLeftoRight.Add(midLamp);
        allLampsLeftoRight.AddRange(rightLampsLeftToRight);
    }

    #endregion
        
    #region Interface

    /// <summary>
    /// Stopping coroutines first keeps an earlier fill or flash loop from overwriting the reset.
    /// </summary>
    public void LightWheelOnGrab()
    {
        StopAllCoroutines ();
        ResetLightsOnGrab();
    }

    public void LightSuccessfulSpin()
    {
        StartCoroutine(LightSuccessfulSpinCoroutine());
    }

    public void LightFailedSpin(float percentageToSuccessfulSpin)
    {
        StartCoroutine(LightFailedSpinCoroutine(percentageToSuccessfulSpin));
    }

    #endregion

    #region Lighting coroutines

    /// <summary>
    /// Lights only pair 0 and turns the rest off. The loop runs over the left row's length for both
    /// rows, so the right row needs at least as many lamps.
    /// </summary>
    void ResetLightsOnGrab()
    {
        leftLamps [0].turnOn ();
        rightLamps [0].turnOn ();

        for (int i = 1; i < leftLamps.Length; i++) 
        {
            leftLamps[i].turnOff();
            rightLamps[i].turnOff();
        }
    }

    IEnumerator LightSuccessfulSpinCoroutine()
    {
        yield return TurnOnSideLights(leftLamps.Length);

        yield return new WaitForSeconds(timeBetweenLamps);
        midLamp.turnOn();

        yield return new WaitForSeconds(0.2f);

        float timeBetweenFlashes = timeBetweenLamps;

        // isGameOver is checked only after both halves of a flash cycle.
        while(!isGameOver)
        {
            LightPatternEveryOther(true);
            yield return new WaitForSeconds(timeBetweenFlashes);
            timeBetweenFlashes = IncreaseFlashTime(timeBetweenFlashes);

            LightPatternEveryOther(false);
            yield return new WaitForSeconds(timeBetweenFlashes);
            timeBetweenFlashes = IncreaseFlashTime(timeBetweenFlashes);
        }
    }

    float IncreaseFlashTime(float timeBetweenFlashes)
    {
        // Adds timeIncreaseBetweenFlashes^1.25 × frame time. With the default of 1 at 60 fps, each
        // gap grows by about 0.0167 s: 0.1, 0.117, 0.133 and so on.
        timeBetweenFlashes += Mathf.Pow(timeIncreaseBetweenFlashes, flashTimeIncreaseExponent) * Time.deltaTime;
        return timeBetweenFlashes;
    }

    void LightPatternEveryOther(bool value)
    {
        for(int i = 0 ; i < allLampsLeftoRight.Count ; i++)
        {
            // true lights even positions and darkens odd ones; false swaps them.
            if(i % 2 == 0)
            {
                allLampsLeftoRight[i].power(value);
            }
            else
            {
                allLampsLeftoRight[i].power(!value);
            }
        }
    }

    IEnumerator LightFailedSpinCoroutine(float percentage)
    {
        // Rounds the share to a lamp count per side. With 5 lamps, 0.62 gives 3, so pairs 0–2
        // light, hold for 1 s, then turn off as 2, 1, 0, each after 4 × timeBetweenLamps. A value
        // from 0 to 1 keeps the count within the rows.
        int numberOfLampstoLight = Mathf.RoundToInt(percentage * leftLamps.Length);

        // With nothing to light, only pair 0, which a grab turns on, is switched off.
        if(numberOfLampstoLight == 0)
        {
            yield return new WaitForSeconds(timeBetweenLamps);

            leftLamps[0].turnOff();
            rightLamps[0].turnOff();

            yield break;
        }

        yield return TurnOnSideLights(numberOfLampstoLight);

        // pause
        yield return new WaitForSeconds(1f);

        // start turning off lamps from the middle, closest lamp first
        yield return TurnOffSideLightsInversed(numberOfLampstoLight - 1);
    }
        
    #endregion

    #region Utilities

    IEnumerator TurnOnSideLights(int numberOfLampsToLight)
    {
        for(int i =0 ; i< numberOfLampsToLight ; i++)
        {
            leftLamps[i].turnOn();
            rightLamps[i].turnOn();

            yield return new WaitForSeconds(timeBetweenLamps);
        }
    }

    IEnumerator TurnOffSideLightsInversed(int firstIndex)
    {
        //turning off lamps from the middle, closest lamp first
        for(int i = firstIndex ; i >= 0 ; i--)
        {
            yield return new WaitForSeconds(timeBetweenLamps * 4);

            leftLamps[i].turnOff();
            rightLamps[i].turnOff();
        }
    }

    #endregion
}
