/*
 * Turns controller orientation into putter motion through two states. In Aim, the controller's yaw
 * turns this object to choose a direction; in Swing, the yaw change since the button press tilts
 * the swing axis. Ball and course signals switch interactionEnabled, which gates only entering
 * Swing, while releasing the button always returns to Aim. The aim-line texture shows the active
 * state, and a handedness setting mirrors both rotations.
 */
using UnityEngine;

public class ClubSwinging : MonoBehaviour
{

    public Texture aimLineAimTexture;
    public Texture aimLineSwingTexture;

    private GarteTro input;
    private Transform swingAxis;
    private GolfatchuPutterHead putterHead;
    private Projector aimLineProjector;

    private Quaternion aimAxisStartRotation;
    private Quaternion swingAxisStartRotation;
    private float swingStartAngle;
    private ClubState currentState;

    private bool interactionEnabled;
    /// <summary>
    /// -1 for left-handed, 1 otherwise; multiplies the z term in Aim and the swing angle in Swing.
    /// </summary>
    private int handednessCoeff;

    public enum ClubState
    {
        Aim,
        Swing
    }

    void Awake()
    {
        // Subscribing in Awake rather than Start means signals sent before Start are still
        // received.
        BallMovement.StopSignal.Dispatched += OnBallStop;
        BallMovement.InHoleSignal.Dispatched += OnBallInHole;
        CourseSet.StartCourseSignal.Dispatched += OnStartCourse;
        GolfatchuPutterHead.HitSignal.Dispatched += OnBallHit;
    }

    // Use this for initialization
    void Start()
    {
        input = EvbeDex.SingleInstanceBehavior<GarteTro>.Instance;
        putterHead = EvbeDex.Find.ComponentOnChild<GolfatchuPutterHead>(this, "ClubSwingAxis/GolfPutter/PutterHead");
        swingAxis = EvbeDex.Find.ChildTransformByName(this, transform, "ClubSwingAxis");
        aimLineProjector = EvbeDex.Find.ComponentOnChild<Projector>(this, "AimLineProjector");

        swingAxisStartRotation = swingAxis.localRotation;
        aimAxisStartRotation = transform.localRotation;

        UpdateSwingingHandedness();
        // Keeps the coefficient in sync when the handedness setting changes later.
        Signals.handednessSettingsUpdated.Dispatched += UpdateSwingingHandedness;

        EnterAimState();
    }

    private void UpdateSwingingHandedness()
    {
        switch (EvbeDex.SingleInstanceBehavior<GarteTro>.Instance.GetHandedness())
        {
            case GarteTro.Handedness.Left:
                handednessCoeff = -1;
                break;

            case GarteTro.Handedness.Right:
            // Any handedness other than Left falls back to right-handed.
            default:
                handednessCoeff = 1;
                break;
        }
    }

    /// <summary>
    /// Shots are allowed after a course starts and after the ball stops; a hit or sinking the ball
    /// blocks new swings.
    /// </summary>
    private void OnStartCourse(Course course)
    {
        interactionEnabled = true;
    }

    private void OnBallInHole(GameObject ball)
    {
        interactionEnabled = false;
    }

    private void OnBallStop(GameObject ball)
    {
        interactionEnabled = true;
    }

    private void OnBallHit(GameObject ball)
    {
        interactionEnabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (input.ButtonWasPressed(GarteTro.Button.Click) && interactionEnabled)
        {
            currentState = ClubState.Swing;
            putterHead.Activate();
            // Yaw at the press becomes the zero point for the swing angle.
            swingStartAngle = input.GetOrientation().eulerAngles.y;
            aimLineProjector.material.SetTexture("_ShadowTex", aimLineSwingTexture);
        }
        // Release is checked after press, so a press and release in the same frame end back in
        // Aim.
        if (input.ButtonWasReleased(GarteTro.Button.Click))
        {
            EnterAimState();
        }

        switch (currentState)
        {
            case ClubState.Aim:
                // Rotates the local right axis by the controller orientation and takes its
                // horizontal heading; right-handed with pose (0,0,1) gives -atan2(1,0) = -90
                // degrees, and left-handed flips it to 90.
                Vector3 pose = input.GetOrientation() * Vector3.right;
                float angle = -Mathf.Atan2(handednessCoeff * pose.z, pose.x) * Mathf.Rad2Deg;
                transform.localRotation = aimAxisStartRotation * Quaternion.Euler(0f, angle, 0f);
                break;

            case ClubState.Swing:
                // Tilts around the local x axis by the yaw turned since the press; start 30 and
                // now 10 gives 20 degrees right-handed, or -20 left-handed.
                swingAxis.localRotation = swingAxisStartRotation * Quaternion.Euler(
                    handednessCoeff * (swingStartAngle - input.GetOrientation().eulerAngles.y),
                    0f,
                    0f);
                break;
        }
    }

    private void EnterAimState()
    {
        // Both rotations return to their start values, the putter head is deactivated and the
        // projector shows the aim texture.
        transform.localRotation = aimAxisStartRotation;
        swingAxis.localRotation = swingAxisStartRotation;
        currentState = ClubState.Aim;
        putterHead.Deactivate();
        aimLineProjector.material.SetTexture("_ShadowTex", aimLineAimTexture);
    }

    void OnDestroy()
    {
        // Removes all five handlers so the static signals stop calling into a destroyed club.
        BallMovement.StopSignal.Dispatched -= OnBallStop;
        BallMovement.InHoleSignal.Dispatched -= OnBallInHole;
        CourseSet.StartCourseSignal.Dispatched -= OnStartCourse;
        GolfatchuPutterHead.HitSignal.Dispatched -= OnBallHit;
        Signals.handednessSettingsUpdated.Dispatched -= UpdateSwingingHandedness;
    }

}
