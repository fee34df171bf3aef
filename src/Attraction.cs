/*
 * Gives a world attraction a locked or available state and shows the matching visuals. Start finds
 * the exit, the entrance and the two visual roots by child path. It then subscribes to player
 * progress updates and works out the state once. UpdateLockStatus asks Progression whether the
 * minigame in sceneToLoad is locked and stores the answer in isAvailable. It then toggles the two
 * roots and refreshes the optional UnlockButton. Subclasses override IsLocked and PlayerCanEnter
 * to add conditions.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using DarkTonic.MasterAudio;
using EvbeDex;

public class Attraction : MonoBehaviour
{
	// Non-serialized Fields
	private Transform exitTransform = null;
	private GameObject availableRoot = null;
	private GameObject unavailableRoot = null;
    private UnlockButton unlockButton = null;

	// Editor - Fields
    public Minigame.Name sceneToLoad = Minigame.Name.None;
    /// <summary>
    /// Copied from the Entrance child in Start, so it keeps the entrance position from that moment
    /// and does not follow later moves.
    /// </summary>
    [HideInInspector] public Vector3 entrancePosition;

    private bool isAvailable = false;

    public virtual void Start()
    {
        // Find exit position
        exitTransform = Find.ChildTransformByName(this, "AvailableRoot/Exit");
        availableRoot = Find.ChildByName(this, "AvailableRoot");
        unavailableRoot = Find.ChildByName(this, "UnavailableRoot");
        Transform entrance = Find.ChildTransformByName(this, "AvailableRoot/Entrance");
        entrancePosition = entrance.position;

        unlockButton = gameObject.GetComponentInChildren<UnlockButton>(true);

        Signals.PlayerProgressStateUpdated.Dispatched += OnPlayerProgressUpdate;
        UpdateLockStatus();
    }

    void OnPlayerProgressUpdate(int state)
    {
        UpdateLockStatus();
    }

    public void UpdateLockStatus()
    {
        // An attraction with no scene is never available, and Progression is not asked about None.
        if(sceneToLoad == Minigame.Name.None)
        {
            isAvailable = false;
        }
        else
        {
            isAvailable = !SingletonBehavior<Progression>.Instance.IsAttractionLocked(sceneToLoad);
        }

        UpdateLockVisuals();
        UpdateUnlockButtonStatus();
    }

    public void UpdateLockVisuals()
    {
        // Either root may be absent, and Unity's null test on an unassigned object skips it.
        if (availableRoot)
        {
            availableRoot.SetActive(isAvailable);
        }

        if (unavailableRoot)
        {
            unavailableRoot.SetActive(!isAvailable);
        }
    }

    private void UpdateUnlockButtonStatus()
    {
        if (unlockButton != null)
        {
            bool unlockButtonAvailable = SingletonBehavior<Progression>.Instance.IsAttractionUnlockButtonAvailable(sceneToLoad);
            unlockButton.RefreshVisuals(unlockButtonAvailable);
        }
    }

    public virtual bool IsLocked()
    {
        return !isAvailable;
    }

    public Vector3 GetExitPosition()
    {
        // Valid only after Start has found the AvailableRoot/Exit child.
        return exitTransform.position;
    }

    public Quaternion GetExitRotation()
    {
        return exitTransform.rotation;
    }

    public virtual bool PlayerCanEnter()
    {
        return !IsLocked();
    }

    private void OnDestroy()
    {
        Signals.PlayerProgressStateUpdated.Dispatched -= OnPlayerProgressUpdate;
    }
}
