/*
 * Drives an exit object in the collection menu that fades in only while the menu's current level
 * is named "Categories", lifts toward the camera when the controller pointer hovers it, and
 * returns to the world on click. Each frame, Update first runs UpdateControllerInput, which sets
 * the target alphas and starts tweens. It then eases the mesh and text alphas toward those targets
 * with a frame-rate-scaled Lerp. Renderers and the text object are switched off once their alpha
 * falls below 0.01, so fully faded parts stop rendering. Start must run before Update, since it
 * caches the menu, the fadeable renderers and the text.
 */
using UnityEngine;
using System.Collections.Generic;

using DarkTonic.MasterAudio;

using UnityEngine.UI;
using EvbeDex;


public class CollectionExit : MonoBehaviour
{
    private const string enabledAtMenuLevel = "Categories";

    private const float fadeSpeed = 9.0f;

    private HierarchicalMenu menu;
    private Renderer[] fadeableRenderers;
    private Text exitText;

    private float currentMeshAlpha;
    private float currentTextAlpha;

    private float targetMeshAlpha;
    private float targetTextAlpha;

    /// <summary>
    /// Remembers whether the exit is enabled, so EnableExit and DisableExit run once per change of
    /// menu level rather than every frame.
    /// </summary>
    private bool exitAvailable = false;

    /// <summary>
    /// Holds this component if it was hit on the previous frame, otherwise null; comparing it with
    /// this frame's hit detects when hover starts and ends.
    /// </summary>
    private CollectionExit itemPreviouslyHit;

    /// <summary>
    /// Reused buffer for RaycastNonAlloc; hits beyond the eighth along the ray are not reported.
    /// </summary>
    private RaycastHit[] raycastHits = new RaycastHit[8]; 

    private Vector3 restingPosition;

    private const float highlightDisplacementAmount = 0.1f;
    private const float highlightMoveTime = 0.5f;
    private const float unhighlightMoveTime = 0.05f;

    void Start()
    {
        restingPosition = this.transform.position;

        // The mesh starts fully visible and the text hidden. targetMeshAlpha defaults to 0, so the
        // mesh fades out unless the Categories level enables it.
        currentMeshAlpha = 1;
        currentTextAlpha = 0;

        GameObject menuGO = GameObject.Find("Menu");
        menu = Find.ComponentOnGameObject<HierarchicalMenu>(this, menuGO);

        var rendererList = new List<Renderer>();
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            // Only renderers whose material has an _Alpha property are faded. Each one gets its
            // own copy of the material, so setting _Alpha through sharedMaterial leaves other
            // objects that use the original material unchanged.
            if (r.sharedMaterial.HasProperty("_Alpha"))
            {
                Material originalMaterial = r.sharedMaterial;
                Material newInstance = new Material(originalMaterial);
                r.sharedMaterial = newInstance;
                rendererList.Add(r);
            }
        }
        fadeableRenderers = rendererList.ToArray();
        exitText = Find.ComponentOnChild<Text>(this, "Canvas/ExitText");
    }

    void Update()
    {
        UpdateControllerInput();
        // With t = fadeSpeed * deltaTime, each frame covers a fixed fraction of the remaining gap.
        // At 60 fps t is 0.15, so a fade from 1 toward 0 leaves 0.85 after one frame and drops
        // below 0.01 after about 28 frames.
        float lerpedMeshAlpha = Mathf.Lerp(currentMeshAlpha, targetMeshAlpha, fadeSpeed * Time.deltaTime);

        for (int i = 0; i < fadeableRenderers.Length; i++)
        {
            Renderer r = fadeableRenderers[i];
            if (lerpedMeshAlpha < 0.01f && r.enabled)
            {
                r.enabled = false;
            }
            else if (lerpedMeshAlpha >= 0.01f && !r.enabled)
            {
                r.enabled = true;
            }
        }

        // Material writes are skipped once the per-frame change falls under 0.0001, that is, once
        // the fade has settled.
        if (Mathf.Abs(currentMeshAlpha - lerpedMeshAlpha) > 0.0001)
        {
            for (int i = 0; i < fadeableRenderers.Length; i++)
            {
                Renderer r = fadeableRenderers[i];
                r.sharedMaterial.SetFloat("_Alpha", lerpedMeshAlpha);
            }
        }
        currentMeshAlpha = lerpedMeshAlpha;


        float lerpedTextAlpha = Mathf.Lerp(currentTextAlpha, targetTextAlpha, fadeSpeed * Time.deltaTime);

        UpdateTextActiveStatus(lerpedTextAlpha);

        if (Mathf.Abs(currentTextAlpha - lerpedTextAlpha) > 0.0001)
        {
            UpdatTextAlpha(lerpedTextAlpha);
        }

        currentTextAlpha = lerpedTextAlpha;
    }

    private void UpdateTextActiveStatus(float newAlpha)
    {
        if (newAlpha < 0.01f && exitText.gameObject.activeSelf)
        {
            exitText.gameObject.SetActive(false);
        }
        else if (newAlpha >= 0.01f && !exitText.gameObject.activeSelf)
        {
            exitText.gameObject.SetActive(true);
        }
    }

    private void UpdatTextAlpha(float newAlpha)
    {
        var col = exitText.color; 
        col.a = newAlpha;
        exitText.color = col;
    }

    private void UpdateControllerInput()
    {
        MenuLevel ml = menu.CurrentLevel;
        // Matching is by the level object's name, so the exit is active only while the menu sits
        // at the level named Categories.
        if (ml.name == enabledAtMenuLevel)
        {
            if (!exitAvailable)
            {
                EnableExit();
            }
            ControllerPointer cp = ControllerPointer.Instance;
            int raycastCount = Physics.RaycastNonAlloc(cp.pointerRay, raycastHits); 
            CollectionExit hitItem = null;
            // Only a hit on this exact component counts, so each exit in the scene reacts only to
            // its own collider.
            for (int i = 0; i < raycastCount; i++)
            {
                CollectionExit item = raycastHits[i].transform.GetComponent<CollectionExit>();
                if (item != null)
                {
                    if(item == this)
                    {
                        hitItem = item;
                    }
                }
            }

            if (hitItem != null && itemPreviouslyHit == null) // we entered hover
            {
                highlight();
            }

            // The click is checked on every frame the pointer rests on the exit, not only on the
            // frame hover begins.
            if (hitItem != null && GarteTro.Instance.ButtonWasPressed(GarteTro.Button.Click))
            {
                MasterAudio.PlaySound("UiSoundKlick");
                ExitToWorld();
            }

            if (hitItem == null && itemPreviouslyHit != null) // we left hover
            {
                removeHighlight();
            }

            itemPreviouslyHit = hitItem;
        }
        else
        {
            if (exitAvailable)
            {
                DisableExit();
            }
        }
    }

    private void removeHighlight()
    {
        targetTextAlpha = 0;
        LeanTween.cancel(this.gameObject);

        // Returns to the resting position cached in Start in 0.05 s, much faster than the 0.5 s
        // elastic lift.
        LeanTween.move(this.gameObject, restingPosition, unhighlightMoveTime);
    }

    private void highlight()
    {
        targetTextAlpha = 1;
        // Cancelling first stops any move still running, so the new tween is the only one driving
        // the position.
        LeanTween.cancel(this.gameObject);
        // The lift target lies 10% of the way from the resting position toward the main camera.
        LeanTween.move(this.gameObject, Vector3.Lerp(restingPosition, Camera.main.transform.position, highlightDisplacementAmount), highlightMoveTime).setEase(LeanTweenType.easeOutElastic);
        MasterAudio.PlaySound3DAtTransformAndForget("UiSoundHoover", this.transform);
    }
    
    private void EnableExit()
    {
        exitAvailable = true;
        targetMeshAlpha = 1; 
    }

    private void DisableExit()
    {
        exitAvailable = false;
        targetMeshAlpha = 0;
    }
        
    private void ExitToWorld()
    {
        Universe.ShowWorld();
    }
}
