/*
 * Keeps a shadow under its target: each LateUpdate copies the target's local position but pins the
 * height to lockedHeight. Because local positions are copied, the shadow and the target must share
 * a parent, which EnableShadow and CarBall.PlayOnTrack both set to the track transform.
 */
using UnityEngine;

public class CarBallShadow : MonoBehaviour {

    // assigned by Unity
    public Transform targetToFollow;
    [SerializeField]
    float lockedHeight;

    // determined by code
    Transform myTransform;
    Vector3 initialScale;
    Quaternion initialRotation;
    Renderer shadowRenderer;
    
    void Awake()
    {
        myTransform = transform;

        // Saved so EnableShadow can restore local rotation and scale after reparenting.
        initialScale = myTransform.localScale;
        initialRotation = myTransform.localRotation;

        shadowRenderer = EvbeDex.Find.ComponentOnGameObject<Renderer>(this);
    }

    public void EnableShadow(Transform parentTransform)
    {
        myTransform.parent = parentTransform;
        myTransform.localRotation = initialRotation;
        myTransform.localScale = initialScale;
        shadowRenderer.enabled = true;
    }

    public void Show()
    {
        shadowRenderer.enabled = true;
    }

    public void Hide()
    {
        shadowRenderer.enabled = false;
    }

    /// <summary>
    /// Runs after Update and physics, so the shadow uses the target's position for the current
    /// frame.
    /// </summary>
    void LateUpdate()
    {
        if (targetToFollow != null)
        {
            var target = targetToFollow.localPosition;
            target.y = lockedHeight;

            myTransform.localPosition = target;
        }
    }
}
