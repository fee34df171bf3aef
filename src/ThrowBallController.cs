/*
 * Lets the player throw basketballs taken from an object pool. After a short delay, a new ball is
 * attached to a throwing arc, and its position along the arc follows the controller's pitch. The
 * ball is thrown when the touch button is released or, with releaseTouchToThrow off, when the
 * forward controller speed starts to drop after exceeding minForceToThrow. The launch impulse is
 * solved to reach the gazed-at hoop target, or a point 4.5 units ahead of the camera when nothing
 * is gazed at, then blended with the player's measured swing strength. Nothing runs until
 * EnableThrowing is called, or while the minigame UI asks to pause.
 */
using UnityEngine;

using EvbeDex;
using DarkTonic.MasterAudio;

public class ThrowBallController : MonoBehaviour
{
    private const float GRAVITY = 9.8f;

    /// <summary>
    /// Controller pitch range in degrees mapped onto the arc; pitches outside it are clamped, so
    /// the ball rests at one end of the arc.
    /// </summary>
    public float MIN_ANGLE = 95;
    public float MAX_ANGLE = 140;

    public bool useHardCodedAngle;
    public Vector2 crosshairDeviation = new Vector2(0.4f, 0.4f);
    public Vector2 aimDeviation = new Vector2(1.0f, 1.0f); 

    /// <summary>
    /// Weight of the player's swing strength in the launch force: 0.2 means 80% solved force plus
    /// 20% swing.
    /// </summary>
    [Range(0f,1f)]
    public float userForceMixedIn = 0.2f;
    public float hardCodedAngle = 60;
    /// <summary>
    /// Used only when releaseTouchToThrow is false: the peak forward swing speed must exceed this
    /// before a slowdown triggers a throw.
    /// </summary>
    public float minForceToThrow = 5;

    public bool releaseTouchToThrow = true;

    /// <summary>
    /// Scales the sampled controller movement before it is mixed into the force.
    /// </summary>
    [Range(0f,1f)]
    public float userForceModifier = 1.0f;

    private Transform ball;
    private Transform[] hoops;

    private Vector3 lockOnTarget;

    private BasketBallAimTarget currentHightlightedTarget;
    private bool isAiming;
    private GameObject gazeReticle;

    private string basketBallPrefabName = BasketGame.basketBallPrefabName;

    private Transform throwedBallParent;

    private LeanTweenPath throwingArcLeanTweenPath;
    private Transform throwingArcPivot;
    private LTBezierPath throwingArcBezierPath;

    private Transform spawnBallParent;

    /// <summary>
    /// isHoldingBall is true from spawn until the throw. preparingToThrow gates the throw on touch
    /// release and is cleared on a throw or when throwing is disabled. currentThrowSpeed is the
    /// peak swing speed since the spawn.
    /// </summary>
    private bool isHoldingBall;
    private bool preparingToThrow;
    private float currentThrowSpeed;

    private Rigidbody ballRb;

    private bool isThrowingAllowed = false;

    private Transform cameraTransform;

    private int lastGazeHitInstanceID;

    private ControllerRotationHelper rotHelper;

    /// <summary>
    /// Seconds without a held ball; a new ball spawns once this reaches timeToSpawnNewBall.
    /// </summary>
    private float newBallSpawnCounter;

    public float timeToSpawnNewBall = 0.33333f;

	// Use this for initialization
	void Start () 
    {
        GameObject throwingArcPivotGO = Find.ChildByName(this, "/ThrowingArcPivot");
        throwingArcPivot = throwingArcPivotGO.transform;

        throwingArcLeanTweenPath = Find.ComponentOnChild<LeanTweenPath>(this, throwingArcPivotGO, "ThrowingArc");
        // Control points are read as local positions, matching ball.localPosition, which is set
        // from this path while the ball is parented under the ThrowingArc transform.
        var tempVecArray = new Vector3[throwingArcLeanTweenPath.pts.Length];
    
        for (int i = 0; i < tempVecArray.Length; i++)
        {
            tempVecArray[i] = throwingArcLeanTweenPath.pts[i].localPosition;
        }
        throwingArcBezierPath = new LTBezierPath(tempVecArray);

        throwedBallParent = transform;

        spawnBallParent = Find.ComponentOnChild<Transform>(this, throwingArcPivotGO, "ThrowingArc");

        Transform hoopsParent = Find.ComponentOnChild<Transform>(this, "/Hoops");
        hoops = new Transform[hoopsParent.childCount];
        for (int i = 0; i < hoopsParent.childCount; i++)
        {
            var hoopTrans = hoopsParent.GetChild(i);
            hoops[i] = Find.ComponentOnChild<Transform>(this, hoopTrans.gameObject, "HoopActive/AimTarget");
        }

        cameraTransform = Camera.main.transform;
        rotHelper = Find.ComponentOnChild<ControllerRotationHelper>(this, "/ControllerHelper");
        gazeReticle = Find.ChildByName(this, cameraTransform.gameObject, "BasketCrosshairReticle");
	}

    private void SpawnNewBall()
    {
        var go = ObjectPool.instance.GetObjectForType(basketBallPrefabName, false);
        ball = go.transform;

        ball.parent = spawnBallParent;
        ballRb = Find.ComponentOnGameObject<Rigidbody>(this, go);

        MasterAudio.PlaySound3DAtTransformAndForget("Catch", transform);
    }

    public void EnableThrowing()
    {
        isThrowingAllowed = true;
    }

    public void DisableThrowing()
    {
        // Disabling mid-hold hides the held ball and counts it as no longer held.
        if (currentHightlightedTarget)
        {
            currentHightlightedTarget.Hide();
        }
        if (preparingToThrow)
        {
            ball.gameObject.SetActive(false);
            isHoldingBall = false;
            preparingToThrow = false;
        }
        gazeReticle.SetActive(false);

        isThrowingAllowed = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Returning here also stops the spawn timer, so paused time does not count toward the next
        // ball.
        if (!isThrowingAllowed || MinigameUI.Instance.GameShouldBePaused())
        {
            return;
        }

        UpdateGazeAim();

        if (!isHoldingBall)
        {
            newBallSpawnCounter += Time.deltaTime;
            if (newBallSpawnCounter >= timeToSpawnNewBall)
            {
                SpawnNewBall();
                isHoldingBall = true;
                preparingToThrow = true;

                // A pooled ball may still carry velocity from an earlier throw. It is zeroed and
                // made kinematic so the ball follows the arc instead of physics, and
                // rotHelper.Reset restarts the swing measurement for this ball.
                ballRb.velocity = Vector3.zero;
                ballRb.isKinematic = true;
                rotHelper.Reset();
                currentThrowSpeed = 0.0f;

                newBallSpawnCounter = 0f;
            }
        }

        // This check runs on the same frame as the spawn, so if touch is not held when a ball
        // appears, the ball is thrown at once.
        if (releaseTouchToThrow && preparingToThrow && !GarteTro.Instance.ButtonIsDown(GarteTro.Button.Touch))
        {
            preparingToThrow = false;

            ThrowBall();
        }
        if (isHoldingBall)
        {
            float angle = rotHelper.GetAngleAroundX();
            float arcT = GetArcRatioFromAngle(angle);

            ball.localPosition = throwingArcBezierPath.point(arcT);

            //Vmade to make the pivot face the player at all times
            Vector3 fwd = cameraTransform.forward;

            // Flattening forward onto the horizontal keeps the arc upright when the player looks
            // up or down; fwd is also the forward reference for swing direction below.
            fwd.y = 0;
            throwingArcPivot.forward = fwd;
            throwingArcPivot.position = cameraTransform.position;

            if (!releaseTouchToThrow)
            {
                Vector3 sampledDeltaPos = rotHelper.GetSampledDeltaPos(0.05f);
                float currentSpeed = sampledDeltaPos.magnitude;

                // Movement with a backward component counts as zero speed, so pulling back never
                // builds throw speed and, once a peak above the threshold exists, triggers the
                // throw just as slowing down does.
                float dot = Vector3.Dot(sampledDeltaPos, fwd);
                bool controllerGoingForward = dot >= 0.0f;

                if (!controllerGoingForward)
                {
                    currentSpeed = 0;
                }
                // The throw fires on the first frame the speed falls below the recorded peak, but
                // only if that peak exceeded minForceToThrow; a weaker swing keeps the ball held,
                // with its peak kept.
                if (currentSpeed >= currentThrowSpeed)
                {
                    currentThrowSpeed = currentSpeed;
                }
                else
                {
                    if (currentThrowSpeed > minForceToThrow)
                    {
                        ThrowBall();
                    }
                }
            }
        }
    }

    private void ThrowBall()
    {
        // Returns without effect when no ball is held.
        if (ball == null)
        {
            return;
        }

        isHoldingBall = false;
        preparingToThrow = false;

        MasterAudio.PlaySound3DAtTransformAndForget("BasketWhoosh", transform);

        float angle = rotHelper.GetAngleAroundX();
        float arcT = GetArcRatioFromAngle(angle);

        // The launch pitch comes from the arc's tangent, found from two points 0.001 apart in t;
        // Atan2(y, z) gives its angle in the arc's local y-z plane.
        float epsilon = 0.001f;

        var posOnArc = throwingArcBezierPath.point(arcT);
        var posOnArcMinus1 = throwingArcBezierPath.point(arcT - epsilon);

        var delta = posOnArc - posOnArcMinus1;

        float aimAngle = Mathf.Atan2(delta.y, delta.z) * Mathf.Rad2Deg;
        var userForce = rotHelper.GetSampledDeltaPos(0.05f);
        float userThrowStrength = userForce.magnitude * userForceModifier;

        // Without a gazed target, aims 4.5 units straight ahead of the camera; otherwise
        // UpdateGazeAim has already set lockOnTarget this frame.
        if (!isAiming)
        {
            lockOnTarget = cameraTransform.position + cameraTransform.forward * 4.5f;
        }

        float angleToUse = useHardCodedAngle ? hardCodedAngle : aimAngle; 
        var optimalForceVec = SolveForInitialForce(ball.position, lockOnTarget, angleToUse); 

        var optimalForceMagnitude = optimalForceVec.magnitude;
        // Only the magnitude is blended, and the direction stays the solved one. Example: a solved
        // magnitude of 10 with swing strength 5 and a mix of 0.2 gives 0.8×10 + 0.2×5 = 9.
        var actualForceMagnitude = (1-userForceMixedIn) * optimalForceMagnitude + userForceMixedIn * userThrowStrength;

        var actualForceVec = optimalForceVec.normalized * actualForceMagnitude;

        ballRb.isKinematic = false;
        ballRb.AddForce(actualForceVec, ForceMode.Impulse);

        // Reparenting detaches the ball from the arc, so the pivot's per-frame movement no longer
        // carries it. Clearing the references makes ThrowBall return early until the next spawn.
        ball.parent = throwedBallParent;

        ball = null;
        ballRb = null;

        BasketGame.Instance.AddBall();
    }

    private void UpdateGazeAim()
    {
        var hit = new RaycastHit();
        // Casts 10 units along the view direction, against the GazeInteraction layer only. The hit
        // collider's parent is taken as the hoop, and its AimTarget child is looked up.
        if (Physics.Raycast(new Ray(cameraTransform.position, cameraTransform.forward), out hit, 10, 1 << LayerMask.NameToLayer("GazeInteraction")))
        {
            isAiming = true;
            var hitObject = hit.collider.transform.parent.gameObject;
            var basketBallTarget = Find.ComponentOnChild<BasketBallAimTarget>(this, hitObject, "AimTarget");

            UpdateAimCrosshairPosition(basketBallTarget, hit.point);

            // The highlight switches only when the gazed object changes, while the crosshair is
            // moved on every frame the gaze hits; the reticle is hidden while a target is
            // highlighted.
            if (hitObject.GetInstanceID() != lastGazeHitInstanceID)
            {
                lastGazeHitInstanceID = hitObject.GetInstanceID();

                if (currentHightlightedTarget != null)
                {
                    hideCurrentHighlitedTarget();
                }

                currentHightlightedTarget = basketBallTarget;
                currentHightlightedTarget.Show();
                gazeReticle.SetActive(false); 
            }
        }
        else
        {
            isAiming = false;
            if (currentHightlightedTarget != null)
            {
                hideCurrentHighlitedTarget();
                currentHightlightedTarget = null;
                // Resetting to 0 makes the next hit count as new, even on the object just left.
                lastGazeHitInstanceID = 0;
            }
        }            
    }

    private void hideCurrentHighlitedTarget()
    {
        currentHightlightedTarget.Hide();
        gazeReticle.SetActive(true);
    }

    private float GetArcRatioFromAngle(float angle)
    {
        // Pitch 95 maps to t = 1 and 140 to t = 0; for example, 117.5 gives ratio 0.5 and t = 0.5,
        // and 160 clamps to 140, giving t = 0.
        angle = Mathf.Clamp(angle, MIN_ANGLE, MAX_ANGLE);
        float ratio = (angle - MIN_ANGLE) / (MAX_ANGLE - MIN_ANGLE);
        return 1 - ratio;
    }

    private void UpdateAimCrosshairPosition(BasketBallAimTarget aimTarget, Vector3 worldPosHit)
    {
        var aimTargetPos = aimTarget.transform.position;
        var hitPos = worldPosHit;
        var localDelta = aimTargetPos - hitPos;

        // All axes of the offset from the gaze hit to the target centre are scaled by x, then
        // height is rescaled by y. Each point moves from the target centre back toward the hit by
        // that fraction: 1.0 lands on the hit point, 0 on the centre.
        var targetVecDev = localDelta * crosshairDeviation.x;
        targetVecDev.y = localDelta.y * crosshairDeviation.y;

        var targetPos = aimTargetPos - targetVecDev;

        var lockOnTargetVecDev = localDelta * aimDeviation.x;
        lockOnTargetVecDev.y = localDelta.y * aimDeviation.y;
        lockOnTarget = aimTargetPos - lockOnTargetVecDev;

        var crosshair = aimTarget.GetCrosshair();
        crosshair.position = targetPos;
    }

    private Vector3 SolveForInitialForce(Vector3 startPos, Vector3 targetPos, float angle)
    {
        Vector3 v = Trajectory.SolveForLaunchForceGivenAngle(startPos, targetPos, angle);

        // A zero vector from the solver is treated as no solution, and a guess along the direction
        // to the target, with its vertical part halved, is returned instead.
        if (v == Vector3.zero)
        {
            Vector3 manualGuess = targetPos - startPos;
            manualGuess.y *= 0.5f;
            float magnitude = manualGuess.magnitude;
            manualGuess *= 1.0f/magnitude * magnitude * 0.5f;

            return manualGuess;
        }

        return v;
    }
}
