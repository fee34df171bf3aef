/*
 * Lets the pointer grab and drag objects on the PlayerInteract layer. While nothing is held,
 * Update raycasts the pointer ray, moves the hand to the hit point and grabs the collider's parent
 * on a click press. While grabbing, it projects the ray onto a plane at the grab depth, passes
 * that point to the update callback and releases on click release. Callers register callbacks with
 * SetCallbacks and switch it on with Enable; it starts disabled.
 */
using UnityEngine;

using EvbeDex;
using System;

namespace Psyduck
{
    public class WheelInteraction : SingletonBehavior<WheelInteraction>
    {
        const float rayLength = 20f;
        const GarteTro.Button inputButton = GarteTro.Button.Click;

        Transform handTransform;
        Transform myTransform;

        int layerMask;
        Ray ray;

        GameObject grabbedObject;

        GameObject handOpenObject;
        GameObject handClosedObject;

        Action<GameObject, Vector3> onGrabCallback;
        Action<Vector3> onGrabUpdateCallback;
        Action onReleaseCallback;

        /// <summary>
        /// Plane of constant z whose normal points back; Grab moves it to the grab point's depth.
        /// </summary>
        Plane grabbedPlane;

        bool isEnabled;

        bool IsGrabbing { get { return grabbedObject != null; } }

        #region Initialization

        void Start()
        {
            myTransform = transform;
            handTransform = Find.ChildByName(this, "Hand").transform;
            handOpenObject = Find.ChildByName(this, "Hand/Open");
            handClosedObject = Find.ChildByName(this, "Hand/Closed");

            layerMask = 1 << LayerMask.NameToLayer("PlayerInteract");
            ray = SingleInstanceBehavior<ControllerPointer>.Instance.pointerRay;

            Disable();

            grabbedPlane = new Plane(Vector3.back, Vector3.zero);
        }

        public void SetCallbacks(Action<GameObject, Vector3> newOnGrabCallback, Action<Vector3> newOnGrabUpdate, Action newOnReleaseCallback)
        {
            onGrabCallback = newOnGrabCallback;
            onGrabUpdateCallback = newOnGrabUpdate;
            onReleaseCallback = newOnReleaseCallback;
        }

        #endregion

        /// <summary>
        /// Releasing first lets the release callback run before the hand is hidden.
        /// </summary>
        public void Disable()
        {
            isEnabled = false;
            ReleaseIfGrabbing();
            HideHand();
        }

        public void Enable()
        {
            isEnabled = true;
        }

        void Update()
        {
            if (!isEnabled || SingleInstanceBehavior<MinigameUI>.Instance.GameShouldBePaused())
            {
                return;
            }

            // Refreshed each frame because Ray is a struct, copied out of the pointer.
            ray = SingleInstanceBehavior<ControllerPointer>.Instance.pointerRay;

            if (IsGrabbing)
            {
                float distance;

                // A ray parallel to the plane or pointing away from it gives no point, so the
                // update callback is skipped that frame.
                if (grabbedPlane.Raycast(ray, out distance))
                {
                    Vector3 point = ray.origin + ray.direction * distance;

                    if (onGrabUpdateCallback != null)
                    {
                        onGrabUpdateCallback(point);
                    }
                }

                if (SingleInstanceBehavior<GarteTro>.Instance.ButtonWasReleased(GarteTro.Button.Click))
                {
                    Release();
                }
            }
            else
            {
                RaycastHit hitInfo;
                bool isHit = Physics.Raycast(ray, out hitInfo, rayLength, layerMask);
                if (isHit)
                {
                    handTransform.position = hitInfo.point;

                    if (SingleInstanceBehavior<GarteTro>.Instance.ButtonWasPressed(GarteTro.Button.Click))
                    {
                        // The grabbed object is the hit collider's parent, so a grabbable collider
                        // needs a parent object.
                        Grab(hitInfo.collider.transform.parent.gameObject, hitInfo.point);
                    }
                }
                else
                {
                    HideHand();
                }
            }
        }

        void Grab(GameObject newGrabbedObject, Vector3 grabPoint)
        {
            grabbedObject = newGrabbedObject;

            if (onGrabCallback != null)
            {
                onGrabCallback(grabbedObject, grabPoint);
            }

            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("Grab", transform);
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("TimpaniRoll", transform);

            // With normal (0, 0, -1), the plane holds the points where -z + distance = 0, so a
            // grab at z = 3 gives a drag plane at z = 3.
            grabbedPlane.distance = grabPoint.z;

            RefreshHandObject();
        }

        void Release()
        {
            // Cleared before the callback runs, so IsGrabbing is already false inside it.
            grabbedObject = null;

            if (onReleaseCallback != null)
            {
                onReleaseCallback();
                DarkTonic.MasterAudio.MasterAudio.FadeOutAllOfSound("TimpaniRoll", 0.7f);
            }

            RefreshHandObject();
        }

        void ReleaseIfGrabbing()
        {
            if(IsGrabbing)
            {
                Release();
            }
        }

        /// <summary>
        /// Reads IsGrabbing, so grabbedObject must be set or cleared before this is called. While
        /// grabbing, the hand is parented to the grabbed object and follows it; on release it
        /// returns under this object with its local rotation reset.
        /// </summary>
        void RefreshHandObject()
        {
            bool isGrabbing = IsGrabbing;
            handOpenObject.SetActive(!isGrabbing);
            handClosedObject.SetActive(isGrabbing);

            if(isGrabbing)
            {
                handTransform.parent = grabbedObject.transform;
            }
            else
            {
                handTransform.parent = myTransform;
                handTransform.localRotation = Quaternion.identity;
            }
        }

        void HideHand()
        {
            // Moves the hand far below the scene instead of deactivating it.
            handTransform.position = new Vector3(0f, -10000f, 0f);
        }
    } // class WheelInteraction
} // namespace Psyduck
