using DarkTonic.MasterAudio;
using EvbeDex;
using BelvaNia;
using UnityEngine;

public class GolfPlayer : MonoBehaviour
{
	// Change this value to set the time it takes for the screen to fade to black
	public float fadeTime = 0.4f;

	private Vector3 moveTarget;
	private GameObject puttingGameObject;
	private GameObject golfPutter;
	private Inventory inventory;
	private GolfatchuEquipmentRegistry equipmentRegistry;
	private Transform minigameRoot;
	private Transform cameraHolder;
	private Transform clubAimAxis;
	private Transform clubSwingAxis;

	// Position of the Camera Holder when the user has Left Handed as the Handedness setting.
	private readonly Vector3 leftCameraHolderPos = new Vector3(0.74f, 1.5f, 0.04f);

	// Position of the Camera Holder when the user has Right Handed as the Handedness setting.
	private readonly Vector3 rightCameraHolderPos = new Vector3(-0.74f, 1.5f, -0.04f);

	// If this is the first time we're fading the screen
	private bool firstFadeComplete;
	private bool showingCourseSetScore;

	// Setup all the needed references for this MonoBehaviour and set the state for the player.
	private void Start()
	{
		inventory = Inventory.Instance;
		equipmentRegistry = SingletonBehavior<GolfatchuEquipmentRegistry>.Instance;
		puttingGameObject = Find.ChildByName(this, gameObject, "Putter");
		golfPutter = Find.ChildByName(this, "Putter/ClubAimAxis/ClubSwingAxis/GolfPutter");
		minigameRoot = Find.ChildTransformByName(this, "CameraHolder/MinigameRoot");
		cameraHolder = Find.ChildTransformByName(this, "CameraHolder");
		clubAimAxis = Find.ChildTransformByName(this, "Putter/ClubAimAxis");
		clubSwingAxis = Find.ChildTransformByName(this, "Putter/ClubAimAxis/ClubSwingAxis");

		// Signals
		GolfatchuMenu.MenuReady.Dispatched += DisablePutting;
		CourseSet.StartCourseSetSignal.Dispatched += EnablePutting;
		CourseSet.StartCourseSignal.Dispatched += OnStartCourse;
		BallMovement.StopSignal.Dispatched += OnBallStop;
		CourseSet.FinishedLastCourseSignal.Dispatched += OnFinishedLastCourse;

		SetClubVisuals();
		DisablePutting();
		ReparentMinigame();

		firstFadeComplete = false;
	}

	// Updates this instances Handedness.
	private void UpdateGolfPlayerHandedness()
	{
		switch (SingleInstanceBehavior<GarteTro>.Instance.GetHandedness())
		{
			case GarteTro.Handedness.Left:
				cameraHolder.localPosition = leftCameraHolderPos;
				cameraHolder.localRotation = Quaternion.Euler(0f, -90f, 0f);
				puttingGameObject.transform.localScale = new Vector3(1f, 1f, -1f); // invert Z
				clubAimAxis.localScale = new Vector3(-1f, 1f, -1f); // invert X
				clubSwingAxis.localScale = new Vector3(1f, 1f, -1f); // invert Z
				golfPutter.transform.localScale = new Vector3(-1f, 1f, 1f); // invert X
				Vector3 axisOffset = clubAimAxis.localPosition;
				if (axisOffset.z < 0)
				{
					SwitchClubAimAxisPosZSign();
				}
				if (showingCourseSetScore)
				{
					transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
				}
				break;
			case GarteTro.Handedness.Right:
			default:
				cameraHolder.localPosition = rightCameraHolderPos;
				cameraHolder.localRotation = Quaternion.Euler(0f, 90f, 0f);
				puttingGameObject.transform.localScale = Vector3.one;
				clubAimAxis.localScale = Vector3.one;
				clubSwingAxis.localScale = Vector3.one;
				golfPutter.transform.localScale = Vector3.one;
				if (clubAimAxis.localPosition.z > 0)
				{
					SwitchClubAimAxisPosZSign();
				}
				if (showingCourseSetScore)
				{
					transform.localRotation = Quaternion.Euler(0f, -90f, 0f);
				}
				break;
		}
	}

	private void SwitchClubAimAxisPosZSign()
	{
		Vector3 axisOffset = clubAimAxis.localPosition;
		clubAimAxis.localPosition = new Vector3(axisOffset.x, axisOffset.y, -axisOffset.z);
	}

	private void SetClubVisuals()
	{
		InventoryCatalogue.ItemID equippedClub = inventory.GetEquippedItem(ItemCategory.GolfatchuClub);
		GolfatchuEquipmentRegistry.ClubSpecification clubSpec = equipmentRegistry.GetClub(equippedClub);

		golfPutter.GetComponent<MeshFilter>().mesh = clubSpec.mesh;
		golfPutter.GetComponent<MeshRenderer>().sharedMaterial = clubSpec.material;
	}

	private void EnablePutting()
	{
		puttingGameObject.SetActive(true);
	}

	private void DisablePutting()
	{
		puttingGameObject.SetActive(false);
	}

	private void ReparentMinigame()
	{
		MinigameUI minigameUI = SingleInstanceBehavior<MinigameUI>.Instance;
		if (minigameUI)
		{
			Transform minigameContainer = minigameUI.transform;
			minigameContainer.parent = minigameRoot;
			minigameContainer.localPosition = Vector3.zero;
			minigameContainer.localScale = Vector3.one;
			minigameContainer.localRotation = Quaternion.identity;
		}
	}

	// The user has finished the last course and needs to go back to the first tee box
	private void OnFinishedLastCourse()
	{
		showingCourseSetScore = true;
		FadeAndMove(SingletonBehavior<CourseSet>.Instance.courses[0].teePos.position);
	}

	// The user is moving between courses and needs to be warped to the new tee box
	private void OnStartCourse(Course course)
	{
		FadeAndMove(course.teePos.position);
	}

	// The user has shot their ball, we need to move them up to the ball to hit for the next shot
	private void OnBallStop(GameObject ball)
	{
		FadeAndMove(ball.transform.position);
	}

	private void FadeAndMove(Vector3 target)
	{
		float initialFadeTime = SingletonBehavior<GlobalFading>.Instance.fadeTime;

		// Update the target to move to
		moveTarget = target;

		// Disable user interaction while we're switching between the screens
		SingleInstanceBehavior<GarteTro>.Instance.DisableInteraction();

		// Make sure the main camera has a fade component
		Camera mainCamera = Camera.main;
		Find.ComponentOrCreate<CameraFade>(mainCamera.gameObject);

		// Fade the screen to black over time, move the player when complete, and fade back to visible
		SingletonBehavior<GlobalFading>.Instance.fadeTime = fadeTime;
		SingletonBehavior<GlobalFading>.Instance.FadeOut(OnFadeOutDone, false);

		// Restore the fading time back to what it was.
		SingletonBehavior<GlobalFading>.Instance.fadeTime = initialFadeTime;
	}

	// Once the screen is fully faded to black, move the player where they need to go
	private void OnFadeOutDone()
	{
		if (SingletonBehavior<CourseSet>.Instance != null)
		{
			// set up target and comeback positions
			Vector3 lookTarget = SingletonBehavior<CourseSet>.Instance.lookTarget;
			lookTarget.y = transform.position.y;
			Vector3 lookToVectorDirection = (lookTarget - moveTarget).normalized;
			lookToVectorDirection.y = 0f;
			Vector3 targetRot = Quaternion.FromToRotation(Vector3.forward, lookToVectorDirection).eulerAngles;
			LeanTween.rotate(gameObject, targetRot, fadeTime).setUseEstimatedTime(true);
		}
		if (!firstFadeComplete)
		{
			UpdateGolfPlayerHandedness();
			firstFadeComplete = true;
			Signals.handednessSettingsUpdated.Dispatched += UpdateGolfPlayerHandedness;
		}
		LeanTween.move(gameObject, moveTarget, fadeTime).setOnComplete(OnMoveDone).setUseEstimatedTime(true);
	}

	// We've moved, now fade the screen back to visible and let the player move again
	private void OnMoveDone()
	{
		SingletonBehavior<GlobalFading>.Instance.FadeIn(SingleInstanceBehavior<GarteTro>.Instance.EnableInteraction, false);
	}

	/// <summary>
	/// Handle all of our signal removal.  Can't trust that our signals don't change between
	/// scenes either.
	/// </summary>
	private void OnDestroy()
	{
		CourseSet.StartCourseSetSignal.Dispatched -= EnablePutting;
		CourseSet.StartCourseSignal.Dispatched -= OnStartCourse;
		BallMovement.StopSignal.Dispatched -= OnBallStop;
		GolfatchuMenu.MenuReady.Dispatched -= DisablePutting;
		CourseSet.FinishedLastCourseSignal.Dispatched -= OnFinishedLastCourse;
		Signals.handednessSettingsUpdated.Dispatched -= UpdateGolfPlayerHandedness;
	}
}
