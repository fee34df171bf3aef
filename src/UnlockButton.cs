/*
 * Physical unlock button for a minigame, shown or hidden by RefreshVisuals. When shown, it makes
 * sure one effect instance exists under unlockEffectRoot, creating it from the prefab the first
 * time, and it keeps the root hidden. The first trigger entry presses the button down and plays a
 * click. After 1.2 seconds it reveals the effect, plays the smoke sound and dispatches
 * AttractionUnlockButtonPressed with miniGame as an int.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvbeDex;
using DarkTonic.MasterAudio;

public class UnlockButton : MonoBehaviour
{
    [SerializeField] Transform buttonTransform = null;
    [SerializeField] GameObject unlockEffectPrefab = null;
    [SerializeField] GameObject unlockEffectRoot = null;

    public Minigame.Name miniGame = Minigame.Name.None;

    bool used = false;
    GameObject unlockEffectInstance = null;

    private void Awake()
    {
        used = false;

        unlockEffectRoot.SetActive(false);
    }

    public void RefreshVisuals(bool buttonAvailable)
    {
        if (!buttonAvailable)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            unlockEffectRoot.SetActive(false);

            if (unlockEffectInstance == null)
            {
                unlockEffectInstance = Object.Instantiate(unlockEffectPrefab, unlockEffectRoot.transform);
                unlockEffectInstance.transform.localPosition = Vector3.zero;
                unlockEffectInstance.transform.localRotation = Quaternion.identity;
            }
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        // used is set to false only in Awake, so any collider triggers the press at most once per
        // component lifetime.
        if (used == false)
        {
            used = true;
            StartCoroutine(UnlockCoroutine());
        }
    }

    private IEnumerator UnlockCoroutine()
    {
        buttonTransform.localPosition = Vector3.down * 0.1f;
        MasterAudio.PlaySound3DAtTransformAndForget("ButtonClick", transform);

        yield return new WaitForSeconds(1.2f);

        unlockEffectRoot.SetActive(true);
        MasterAudio.PlaySound3DAtTransformAndForget("SmokeEffectUnlock", transform);

        int attractionId = (int)miniGame;
        WorldSignals.AttractionUnlockButtonPressed.Dispatch(attractionId);
    }
}
