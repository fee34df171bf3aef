/*
 * Turns the controller orientation from GarteTro into the hammer's rotation each frame, stopping
 * its head at the table colliders and recording how hard it swings down. Update casts three rays
 * under the head and converts the highest hit into a pitch limit. It then clamps pitch and yaw,
 * smooths the result, and applies hover, roll-freeze, hit-stick and trap effects before placing
 * the shadow. Downward speeds fill a 30-slot ring whose maximum is read as hit force; callers
 * clear it directly or defer that to the next Update. Start must run first, since it builds the
 * ring and caches the angle scale, offsets and shadow references.
 */
using UnityEngine;
using EvbeDex;

public class HammerController : MonoBehaviour
{
    /// <summary>
    /// Node of a doubly linked ring that holds a fixed-size history of per-frame downward speeds. A
    /// NaN value marks a slot cleared since the last hit, and reads stop there.
    /// </summary>
    private class CircBuffer
    {
        public float value; // public for simplicity

        public CircBuffer prev;
        public CircBuffer next;
    }

    public Transform raycastMarker; // where our raycast hits the collider
    public LayerMask hammerRaycastMask;

    private CircBuffer current;

    private int bufferLen;
    /// <summary>
    /// Set by ClearHammerForceNextFrame and by hit-stick requests, so the ring is emptied at the
    /// start of the next Update, before that frame's speed is appended.
    /// </summary>
    private bool clearBufferNextFrame;
    private bool trapped = false;
    /// <summary>
    /// Lerp weight toward trappedRotation while trapped: each frame the hammer sits 90% of the way
    /// from the controller aim to the trap direction.
    /// </summary>
    private float trapStrength = 0.9f;

    private MinigameUI minigameUI;

    // Values for hammer
    private Transform hammerRaycastCenterPoint;
    private Vector3 raycastCenterPos;
    private float raycastOffsetLeft;
    private float raycastOffsetRight;
    /// <summary>
    /// Degrees of pitch per unit of height at the hammer's reach, set once in Start; it converts
    /// both collider heights and sideways offsets into angles.
    /// </summary>
    private float anglesPerUnit;
    /// <summary>
    /// Taken from the centre crush point's local y, so the head's centre stops that far above the
    /// highest hit.
    /// </summary>
    private float hammerHalfRadius;


    // Update values
    private Vector3 targetPos;
    private Vector3 targetEulerRotation;

    private Vector3 hammerEulerRotation;

    private Quaternion targetRotation;
    private Quaternion hammerRotation;
    private Quaternion trappedRotation;

    private Vector3 lastFrameTargetPos;
    /// <summary>
    /// Holds the previous frame's clamp state (isClamped), which gates whether a speed is recorded.
    /// </summary>
    private bool lastFrameWasOnTopOfCollider;

    /// <summary>
    /// Runs down from 1 while the hammer rests below hooverAngle; 1 minus the timer is the weight
    /// pulling pitch back up.
    /// </summary>
    private float hammerHooverTimer;

    private AnimationCurveReader hitSlerp;
    private Quaternion hitTargetRotation;

    /// <summary>
    /// Set to 1 by a fast downward move and decayed at freezeHammerZRotationTimerFactor per second
    /// of scaled time. With the factor 6, roll stays forced toward zero for about a sixth of a
    /// second.
    /// </summary>
    private float freezeHammerZRotationTimer;
    private float freezeHammerZRotationTimerFactor = 6f;

    /// <summary>
    /// Starting at 0 means the bell is also blocked during the first 0.6 seconds of Time.time.
    /// </summary>
    private float timeWhenUntrapped = 0f;

    private Transform hammerShadow;
    private Renderer hammerShadowRenderer;
    private MaterialPropertyBlock hammerShadowProp;

    /// <summary>
    /// Needs bufferSize of at least 2: with 1, the lone node keeps null links. New nodes hold 0,
    /// not NaN, so before any clear the maximum is at least 0.
    /// </summary>
    void SetupCircularBuffer(int bufferSize)
    {
        bufferLen = bufferSize;
        CircBuffer first = new CircBuffer();
        CircBuffer buf = first;

        CircBuffer newBuf = null;
        for(int i = 1; i < bufferLen; i++)
        {
            newBuf = new CircBuffer();
            newBuf.prev = buf;
            buf.next = newBuf;
            buf = newBuf;
        }

        if(newBuf != null)
        {
            newBuf.next = first;
            first.prev = newBuf;
        }
        current = first;
    }

    /// <summary>
    /// Walks back from the newest slot over at most bufferLen slots and returns the largest value
    /// seen before the first NaN. It returns -999 when the newest slot is NaN. Example:
    /// newest-first values 0, 0, 14, 3, NaN give 14.
    /// </summary>
    float GetBiggestValueFromCircularBuffer()
    {
        int iBuffer = bufferLen;
        float biggestVelocity = -999f;
        CircBuffer buf = current;
        while(iBuffer-- > 0)
        {
            if(float.IsNaN(buf.value))
            {
                return biggestVelocity;
            }

            if(buf.value > biggestVelocity)
            {
                biggestVelocity = buf.value;
            }

            buf = buf.prev;
        }
        return biggestVelocity;
    }

    /// <summary>
    /// In the full ring, stepping forward lands on the value written bufferLen appends ago, which
    /// is overwritten.
    /// </summary>
    void AppendValueToCircularBuffer(float v)
    {
        current = current.next;
        current.value = v;
    }

    /// <summary>
    /// Walks backwards writing NaN until it meets a slot that is already NaN, and leaves current
    /// there. The next append fills the slot after it, so later reads see only values appended
    /// since the clear. If no slot was NaN, the walk makes one full lap and stops on the first slot
    /// it cleared.
    /// </summary>
    void ClearCircularBuffer()
    {
        while(!float.IsNaN(current.value))
        {
            current.value = float.NaN;
            current = current.prev;
        }
    }

    void Start()
    {
        minigameUI = MinigameUI.Instance;

        // The angle between two points 0.01 apart vertically at the hammer's reach, times 100,
        // gives degrees per unit of height. Example: at a reach of 1 the angle is about 0.573
        // degrees, so anglesPerUnit is about 57.3.
        Vector3 point0 = new Vector3(0f, 0f, HammerWaveManager.distToHammer);
        Vector3 point1 = point0 + new Vector3(0f, .01f, 0f);
        float angleDif = Vector3.Angle(point0, point1);
        anglesPerUnit = angleDif * 100;

        UpdateVisualHammer();

        hammerShadow = Find.ChildTransformByName(this, "/GameContainer/GameHammerShadow");
        hammerShadowRenderer = Find.ComponentOnGameObject<Renderer>(this, hammerShadow.gameObject);
        hammerShadowProp = new MaterialPropertyBlock();
        hammerShadowRenderer.GetPropertyBlock(hammerShadowProp);

        hammerRaycastCenterPoint = Find.ChildTransformByName(this, "CrushPointMid");
        Transform raycastOffsetLeftTransform = Find.ChildTransformByName(this, "CrushPointLeft");
        Transform raycastOffsetRightTransform = Find.ChildTransformByName(this, "CrushPointRight");

        raycastCenterPos = hammerRaycastCenterPoint.localPosition;
        // Turns each side crush point's local x offset into a yaw offset in radians at the same
        // reach, so the side rays fall under the ends of the head. This needs anglesPerUnit, so it
        // must follow the line that sets it.
        raycastOffsetLeft = raycastOffsetLeftTransform.localPosition.x * anglesPerUnit * Mathf.Deg2Rad;
        raycastOffsetRight = raycastOffsetRightTransform.localPosition.x * anglesPerUnit * Mathf.Deg2Rad;

        hammerHalfRadius = hammerRaycastCenterPoint.localPosition.y;

        SetupCircularBuffer(30);

        hammerRotation = GarteTro.Instance.GetOrientation();
        targetRotation = hammerRotation;

        hitSlerp = new AnimationCurveReader(HammerGame.Instance.hammerFreezeOnHit, 0f);

        hitTargetRotation = Quaternion.identity;

        HammerSignals.OnTrapRelease.Dispatched += UntrapPlayer;
        HammerSignals.RequestHammerStickToTableWithTimeScale.Dispatched += OnStartHammerStickToTable;
    }

    /// <summary>
    /// Replaces the hammer model and its hit particles with the prefabs for the equipped hammer. It
    /// destroys the first child of Visual and any particle object with the fixed name, then loads
    /// "Hammers/&lt;item&gt;" and the same path with "Particles" appended. It hands the new
    /// particle system to HammerGame.
    /// </summary>
    private void UpdateVisualHammer()
    {
        Transform hammerVisualHolder = Find.ChildTransformByName(this, "Visual");
        Transform particlesHolder = Find.ChildTransformByName(this, "/GameContainer");

        string particleName = "HammerHitParticlesSystem";

        if(hammerVisualHolder.childCount > 0)
        {
            Destroy(hammerVisualHolder.GetChild(0).gameObject);
        }

        Transform particleTransform = particlesHolder.Find(particleName);
        if(particleTransform != null)
        {
            Destroy(particleTransform.gameObject);
        }

        string resourcePath = "Hammers/" + Inventory.Instance.GetEquippedItem(ItemCategory.Hammer);
        GameObject hammerPrefab = Resources.Load<GameObject>(resourcePath);

        GameObject hammerGameObj = GameObject.Instantiate(hammerPrefab, hammerVisualHolder);
        hammerGameObj.transform.localPosition = Vector3.zero;
        hammerGameObj.transform.localRotation = Quaternion.identity;

        string particleResourcePath = resourcePath + "Particles";
        GameObject particlePrefab = Resources.Load<GameObject>(particleResourcePath);

        GameObject particleGameObj = GameObject.Instantiate(particlePrefab, particlesHolder);
        particleGameObj.name = particleName;

        ParticleSystem particleComp = Find.ComponentOnGameObject<ParticleSystem>(this, particleGameObj);

        HammerGame.Instance.SetHammerHitParticles(particleComp);
    }

    void OnDestroy()
    {
        HammerSignals.OnTrapRelease.Dispatched -= UntrapPlayer;
        HammerSignals.RequestHammerStickToTableWithTimeScale.Dispatched -= OnStartHammerStickToTable;
    }

    void Update()
    {
        if(minigameUI.GameShouldBePaused())
        {
            return;
        }
        // Clearing before this frame appends keeps the force of the swing that just hit from being
        // read again.
        if(clearBufferNextFrame)
        {
            ClearCircularBuffer();
            clearBufferNextFrame = false;
        }

        bool isClamped = false;

        targetRotation = GarteTro.Instance.GetOrientation();
        targetEulerRotation = targetRotation.eulerAngles;

        float targetAngleAimingDown = targetEulerRotation.x;
        float targetAimRotation = targetEulerRotation.y;

        float targetAngleColliderDown = -360f;

        float[] raycastOffsets = { 0f, raycastOffsetLeft, raycastOffsetRight };

        Vector3 debugRaycastPos = Vector3.zero;
        // Stays at -999 when no ray hits, which makes the collider pitch limit too large to clamp
        // anything.
        float heighestPoint = -999f;

        float rayCastingAngle = targetAimRotation * Mathf.Deg2Rad;

        // Iterate over three raycasts: middle, left, right
        // The height of where the colider intersects the highest out of the three becomes the vertical position of the visual hammer
        for (int i = 0; i < raycastOffsets.Length; i++)
        {
            // Points on a circle of radius distToHammer around the pivot, at the aim yaw plus the
            // ray's offset. Each ray starts 0.27 above the pivot and is cast straight down.
            // Example: yaw 90 with no offset gives x equal to the reach and z equal to 0.
            float posX = Mathf.Sin(rayCastingAngle + raycastOffsets[i]) * HammerWaveManager.distToHammer;
            float posZ = Mathf.Cos(rayCastingAngle + raycastOffsets[i]) * HammerWaveManager.distToHammer;

            Vector3 raycastPos = new Vector3(posX, 0.27f, posZ) + transform.position;

            if (i == 0)
            {
                debugRaycastPos = raycastPos;
            }

            RaycastHit hit = new RaycastHit();

            Physics.Raycast(new Ray(raycastPos, Vector3.down), out hit, 9999f, hammerRaycastMask.value);

            if (hit.collider != null)
            {
                Debug.DrawLine(raycastPos, hit.point);

                float newHeighestPoint = hit.point.y;
                if(newHeighestPoint > heighestPoint)
                {
                    heighestPoint = newHeighestPoint;
                }
            }
        }
        debugRaycastPos.y = heighestPoint;

        raycastMarker.position = debugRaycastPos;

        // Pivot height minus the highest hit plus the head's half height, turned into the pitch at
        // which the head touches. Example: pivot at 1, hit at 0.8 and half radius 0.05 give 0.25
        // units, about 14.3 degrees with an angle scale of 57.3.
        float currCollisionHeight = transform.position.y - heighestPoint + hammerHalfRadius;
        targetAngleColliderDown = currCollisionHeight * anglesPerUnit;  // angle at which the hammer hits the colliders

        // Unity pitch grows as the hammer tips down, so a wrapped pitch above the limit aims into
        // the collider and is pulled back to touching it.
        isClamped = AngleIsBiggerThan(targetAngleAimingDown, targetAngleColliderDown);
        if (isClamped)
        {
            targetAngleAimingDown = targetAngleColliderDown;
        }

        // Example: with minSwingRotation -50, a pitch of 300 wraps to -60 and is set to -50.
        if(AngleIsBiggerThan(HammerGame.Instance.minSwingRotation, targetAngleAimingDown))
        {
            targetAngleAimingDown = HammerGame.Instance.minSwingRotation;
        }

        // Example: a yaw of 80 becomes 72, while 290 wraps to -70 and stays unchanged.
        if (WrapAngle(targetAimRotation) > HammerGame.Instance.maxRightAngle)
        {
            targetAimRotation = HammerGame.Instance.maxRightAngle;
        }

        if (WrapAngle(targetAimRotation) < HammerGame.Instance.minRightAngle)
        {
            targetAimRotation = HammerGame.Instance.minRightAngle;
        }

        targetEulerRotation.x = targetAngleAimingDown;
        targetEulerRotation.y = targetAimRotation;
        targetRotation = Quaternion.Euler(targetEulerRotation);

        targetPos = transform.position + targetRotation * raycastCenterPos;

        DebugText.Print(WrapAngle(targetAimRotation).ToString(), "targetAimRotation");

        bool onTopOfCollider = lastFrameTargetPos.y - targetPos.y > 0f;
        float velocity = CalcVelocity(lastFrameTargetPos, targetPos);

        // A speed is recorded only on a downward frame whose previous frame was not clamped. Every
        // other frame pushes 0, so the maximum covers only swings within the last 30 frames.
        if(onTopOfCollider && !lastFrameWasOnTopOfCollider)
        {
            AppendValueToCircularBuffer(velocity);
        } else
        {
            AppendValueToCircularBuffer(0f);
        }

        lastFrameWasOnTopOfCollider = isClamped;
        lastFrameTargetPos = targetPos;

        if (trapped)
        {
            // While trapped, no smoothing, hover or shadow update runs; the rotation is rebuilt
            // from the current aim each frame.
            transform.rotation = Quaternion.Lerp(targetRotation, trappedRotation, trapStrength);
        } else
        {
            float slerpTime = 0.9f;
            // The weight is per frame, so how fast the hammer catches up with the aim depends on
            // the frame rate.
            hammerRotation = Quaternion.Slerp(transform.rotation, targetRotation, slerpTime);

            hammerEulerRotation = hammerRotation.eulerAngles;

            float newHammerRotY = hammerEulerRotation.y;
            float newHammerRotX = hammerEulerRotation.x;
            if(HammerGame.Instance.useHooverAngle)
            {
                float hooverAngle = HammerGame.Instance.hooverAngle;
                float hooverRecoverFactor = HammerGame.Instance.hooverRecoverFactor;

                // The timer drops only on frames that are not moving down, so an active swing is
                // left alone. A resting hammer lifts back to hooverAngle in about
                // 1/hooverRecoverFactor seconds of unscaled time, for example about 0.17 seconds
                // with the factor 6.
                if (AngleIsBiggerThan(newHammerRotX, hooverAngle))
                {
                    float t = Mathf.Clamp01(1f - hammerHooverTimer);
                    newHammerRotX = LerpAngle(newHammerRotX, hooverAngle, t);

                    if (!onTopOfCollider)
                    {
                        hammerHooverTimer -= Time.unscaledDeltaTime * hooverRecoverFactor;
                    }
                }
                else
                {
                    // Reset once the hammer is at or above the hover angle, so the next descent
                    // starts with no pull.
                    hammerHooverTimer = 1f;
                }
            }
            
            if (onTopOfCollider && velocity > 7f)
            {
                freezeHammerZRotationTimer = 1f;
            } else
            {
                if(freezeHammerZRotationTimer > 0f)
                {
                    freezeHammerZRotationTimer -= Time.deltaTime * freezeHammerZRotationTimerFactor;
                }
            }

            hammerEulerRotation.x = newHammerRotX;
            hammerEulerRotation.y = newHammerRotY;
            // A timer of 1 gives zero roll; as it decays, roll returns to the aim's roll, and
            // negative timer values clamp to the aim's roll inside Mathf.Lerp.
            hammerEulerRotation.z = LerpAngle(targetRotation.eulerAngles.z, 0f, freezeHammerZRotationTimer );

            hammerRotation = Quaternion.Euler(hammerEulerRotation);

            
            // Runs on unscaled time, so slowed time does not lengthen the stick toward the
            // rotation captured at the hit.
            if ( hitSlerp.IsRunning() )
            {
                hitSlerp.SetCurrentTime(Time.unscaledTime);
                float slerpValue = hitSlerp.GetValue();

                DebugText.Print(slerpValue.ToString(), "hitSlerp");

                hammerRotation = Quaternion.Slerp(hammerRotation, hitTargetRotation, slerpValue);
            }
            

            transform.rotation = hammerRotation;

            float rotation_Y_RAD = hammerRotation.eulerAngles.y * Mathf.Deg2Rad;

            hammerShadow.localPosition = new Vector3(
                Mathf.Sin(rotation_Y_RAD) * HammerWaveManager.distToHammer,
                hammerShadow.localPosition.y,
                Mathf.Cos(rotation_Y_RAD) * HammerWaveManager.distToHammer
            );

            float rot_x = WrapAngle(hammerRotation.eulerAngles.x);

            float maxAngle = -22f;
            float minAngle = -80f;
            float full_alpha_angle = -48f;

            float max_shadow_scale = 0.3f;

            // Scale falls linearly from full at pitch -22 to zero at -80, and alpha falls from 1
            // at -22 to 0 at -48. Example: pitch -51 gives shadowScale 0.5 and scale 0.15, and
            // pitch -35 gives alpha 0.5.
            float shadowScale = 1f - Mathf.Clamp01((rot_x - maxAngle) / (minAngle - maxAngle));

            float scale = max_shadow_scale * shadowScale;

            hammerShadow.localScale = new Vector3(scale, scale, scale);

            float alpha = 1f - Mathf.Clamp01((rot_x - maxAngle) / ( full_alpha_angle - maxAngle ));

            DebugText.Print( rot_x + " --> " + alpha, "alpha");

            // Reading the block first keeps any other properties already on the renderer when only
            // _Alpha is written.
            hammerShadowRenderer.GetPropertyBlock(hammerShadowProp);
            hammerShadowProp.SetFloat("_Alpha", alpha);
            hammerShadowRenderer.SetPropertyBlock(hammerShadowProp);
        }
    }

    /// <summary>
    /// Evaluates movement speed since the last frame. Low speed = already rotating towards the opposite direction
    /// or just slightly rotating in the same direction. The factor keeps the values tuned at 60 frames a second.
    /// </summary>
    private float CalcVelocity(Vector3 pos0, Vector3 pos1)
    {
        // Squared distance over squared frame time, so doubling the speed quadruples the value.
        // Example: 0.1 units in 1/60 second gives 0.01 × 3600 × 0.463 ≈ 16.7, above the 12 that
        // HammerGame.OnHit requires.
        return (pos0 - pos1).sqrMagnitude / (Time.unscaledDeltaTime * Time.unscaledDeltaTime) * 0.463f;
    }


    /// <summary>
    /// Custom implementation for checking if the angle is going overriding the 'Max'-angle and needs to be clamped.
    /// </summary>
    private bool AngleIsBiggerThan(float angle, float comparedToAngle)
    {
        // Example: 350 wraps to -10, so AngleIsBiggerThan(350, -20) is true.
        return WrapAngle(angle) > WrapAngle(comparedToAngle);
    }


    /// <summary>
    /// Lerps from current to target angle but properly handeles the case when its 'between' 180 degrees and -180
    /// E.g. when moving from 0 to -20, angle would be 340.
    /// </summary>
    private float LerpAngle(float currentValue, float targetValue, float t)
    {
        // Example: LerpAngle(340, 0, 0.5) wraps 340 to -20 and returns -10.
        return Mathf.Lerp(WrapAngle(currentValue), WrapAngle(targetValue), t);
    }


    /// <summary>
    /// Makes sure that the angles are in range from -180 (exclusive) to 180 (inclusive)
    /// </summary>
    private float WrapAngle(float angle)
    {
        // Subtracts 360 only once, which maps eulerAngles output in [0, 360) into (-180, 180].
        return angle > 180f ? (angle - 360f) : angle;
    }

    private bool isDifferentPolarity(float value1, float value2)
    {
        if (value1 == 0 && value2 == 0)
        {
            return false;
        }

        return value1 * value2 < 0;
    }


    public Transform GetHammerHitPos()
    {
        return hammerRaycastCenterPoint;
    }

    public void ClearHammerForceNextFrame()
    {
        clearBufferNextFrame = true;  
    }

    public float GetCurrentHammerForce()
    {
        return GetBiggestValueFromCircularBuffer();
    }

    public void ResetBreakableForce()
    {
        ClearCircularBuffer();
    }

    /// <summary>
    /// Update then holds the hammer mostly pointed from its pivot toward this point until
    /// UntrapPlayer runs.
    /// </summary>
    public void TrapPlayer(Vector3 trapAtPosition)
    {
        trapped = true;
        Vector3 dir = trapAtPosition - transform.position;
        trappedRotation = Quaternion.LookRotation(dir);
    }

    /// <summary>
    /// Ignores the request while a running stick curve has a larger time factor than the new one.
    /// Otherwise it captures the current rotation as the stick target, restarts the curve with the
    /// new factor, and clears the force next frame so the hit is not read again.
    /// </summary>
    void OnStartHammerStickToTable(float timeScaleFactor)
    {
        if(hitSlerp.IsRunning() && hitSlerp.GetCurrentTimeFactor() > timeScaleFactor)
        {
            return;
        }

        hitTargetRotation = transform.rotation;

        hitSlerp.SetTimeFactor(timeScaleFactor);
        hitSlerp.Start(Time.unscaledTime);

        clearBufferNextFrame = true;
    }

    public void OnHammerHitObject(float hitSlerpTimeScale)
    {
        
    }

    public void UntrapPlayer()
    {
        trapped = false;
        timeWhenUntrapped = Time.time;
    }

    public bool IsTrapped()
    {
        return trapped;
    }

    public bool CanHitBellAfterTrapped()
    {
        return (Time.time - timeWhenUntrapped) >= 0.6f;
    }
}
