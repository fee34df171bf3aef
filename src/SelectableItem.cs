/*
 * Makes world items in a VR menu respond to a laser pointer. They tilt toward where the pointer
 * aims, can show a parent marker and an unavailable marker, and can slide away and back. Awake
 * caches the child SelectionFeedback parts, the optional marker children and the starting local
 * position, so it must run before any other call. UpdateForPointer turns the horizontal angle
 * between pointer and item into a signed amount that each cached feedback rotates toward. The
 * marker methods only set flags and a dirty bit, which LateUpdate applies at most once per frame.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class SelectableItem : MonoBehaviour
{
    /// <summary>
    /// Not serialized, so it is null on every instance until code assigns it.
    /// </summary>
    [NonSerialized]
    public Vector3? displayPosition;

    private bool showParentIndicator;
    private GameObject parentIndicator;
    private Vector3 startLocalPosition;
    /// <summary>
    /// Filled once in Awake, including inactive children; feedback objects added later are not
    /// tilted by UpdateForPointer.
    /// </summary>
    private SelectionFeedback[] feedbacks;

    private const float rotationResistance = 0.8f;
    /// <summary>
    /// Angular width of the item; an offset of half this, 10 degrees, maps to a fraction of 1.
    /// </summary>
    private const float sizeInDegrees = 20f;
    protected GameObject unavailableIndicator;

    public abstract void Select();

    #region Unity
    public virtual void Awake()
    {
        Transform parentIndicatorT = transform.Find("ParentIndicator");
        if (parentIndicatorT != null)
        {
            parentIndicator = parentIndicatorT.gameObject;
        }

        feedbacks = GetComponentsInChildren<SelectionFeedback>(true);

        Transform unavailableIndicatorT = transform.Find("SelectionAnimation/Visuals/UnavailableIndicator");
        if (unavailableIndicatorT != null)
        {
            unavailableIndicator = unavailableIndicatorT.gameObject;
        }

        // Rest point for SwipeAway and SwipeBack, taken once so later tweens do not shift it.
        startLocalPosition = transform.localPosition;
    }

    public virtual void OnDestroy()
    {

    }

    public void ShowParentIndicator()
    {
        if (!showParentIndicator)
        {
            showParentIndicator = true;
            // Only flags the change; LateUpdate toggles the object, so many calls in one frame
            // cost one SetActive.
            isDirty = true;
        }
    }

    public void HideParentIndicator()
    {
        if (showParentIndicator)
        {
            showParentIndicator = false;
            isDirty = true;
        }
    }

    public void UpdateForPointer(Ray pointer)
    {
        // Both angles use only X and Z, so the heights of pointer and item are ignored.
        float pointerAngle = Mathf.Atan2(pointer.direction.z, pointer.direction.x) * Mathf.Rad2Deg;
        Vector3 thisPosition = transform.position;
        float objAngle = Mathf.Atan2(thisPosition.z - pointer.origin.z, thisPosition.x - pointer.origin.x) * Mathf.Rad2Deg;

        // DeltaAngle gives the signed shortest difference in -180..180, avoiding a jump where
        // atan2 wraps.
        float angleDelta = Mathf.DeltaAngle(objAngle, pointerAngle);

        float rotAmount;
        // The curve gets a positive fraction and the sign is applied after: 5 degrees one way
        // gives fraction 0.5 and amount about +0.74, the other way about -0.74.
        if (angleDelta < 0.0f)
        {
            float fractionOfSize = -angleDelta / sizeInDegrees * 2.0f;
            rotAmount = GetRotationAmount(fractionOfSize);
        }
        else
        {
            float fractionOfSize = angleDelta / sizeInDegrees * 2.0f;
            rotAmount = -GetRotationAmount(fractionOfSize);
        }

        for (int i = 0, length = feedbacks.Length; i < length; ++i)
        {
            feedbacks[i].UpdateFeedback(rotAmount);
        }
    }

    public void RemovePointerSelectionFeedback(float animationTime, bool immediate = false)
    {
        int selectedFeedbacksCount = feedbacks.Length;
        for (int f = 0; f < selectedFeedbacksCount; ++f)
        {
            SelectionFeedback feedback = feedbacks[f];
            LeanTween.cancel(feedback.gameObject);
            LeanTween.rotate(feedback.gameObject, feedback.restingRotationEuler, animationTime);

            if (immediate)
            {
                // Snaps only the position; the rotation is still tweened over animationTime.
                feedback.transform.localPosition = feedback.localDisplayPosition;
            }
            else
            {
                LeanTween.moveLocal(feedback.gameObject, feedback.localDisplayPosition, animationTime);
            }
        }
    }

    public void AddPointerPositionalFeedback(float animationTime, float displacementAmount)
    {
        // Queried again on each call and, unlike the cached array, skips inactive children.
        SelectionFeedback[] selectedFeedbacks = GetComponentsInChildren<SelectionFeedback>(); // This is quite heavy for 60fps stuff.
        foreach (SelectionFeedback feedback in selectedFeedbacks)
        {
            LeanTween.cancel(feedback.gameObject);
            // Target lies displacementAmount of the way from the display position toward the
            // camera point in this item's local space; 0.1 moves a tenth of the way.
            LeanTween.moveLocal(feedback.gameObject,
                Vector3.Lerp(feedback.localDisplayPosition, transform.InverseTransformPoint(Camera.main.transform.position), displacementAmount),
                animationTime).setEase(LeanTweenType.easeOutElastic);
        }
    }

    private float GetRotationAmount(float angularFraction)
    {
        float a = angularFraction;
        float b = 0.5555555f;
        // Saturating curve: 0 gives 0, 1 gives 1, and large inputs approach b + 1, about 1.56.
        return a / (a + b) * (b + 1.0f);
    }
    #endregion

    #region Availability

    private bool isDirty = true;
    private bool isAvailable = true;

    private void LateUpdate()
    {
        if (isDirty)
        {
            isDirty = false;
            UpdateParentIndicator();
            UpdateAvailableVisuals();
        }
    }

    private void UpdateParentIndicator()
    {
        if (parentIndicator == null)
        {
            return;
        }

        if (showParentIndicator && !parentIndicator.activeSelf)
        {
            parentIndicator.SetActive(true);
        }
        else if (!showParentIndicator && parentIndicator.activeSelf)
        {
            parentIndicator.SetActive(false);
        }
    }

    private void UpdateAvailableVisuals()
    {
        if (unavailableIndicator)
        {
            unavailableIndicator.SetActive(!isAvailable);
        }
    }

    protected void ShowAvailable()
    {
        isDirty = true;
        isAvailable = true;
    }

    protected void ShowUnavailable()
    {
        isDirty = true;
        isAvailable = false;
    }
    #endregion

    public virtual void SelectedAsParent()
    {
    }

    public void SwipeAway(Vector3 direction)
    {
        LeanTween.cancel(gameObject);
        // Offset is from the start position, not the current one, so repeated swipes do not add
        // up; direction (1,0,0) ends 5 units right of start.
        LeanTween.moveLocal(gameObject, startLocalPosition + direction * 5f, 1f).setEase(LeanTweenType.easeOutQuad);
    }

    public void SwipeBack()
    {
        LeanTween.cancel(gameObject);
        LeanTween.moveLocal(gameObject, startLocalPosition, 0.7f).setEase(LeanTweenType.easeOutQuad);
    }
}
