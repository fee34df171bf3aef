/*
 * Drives one golf ball's physics life cycle: it waits kinematic, is teleported to the tee when a
 * course starts, tracks its speed while rolling, and reports when it stops or drops into a hole.
 * Two static signals carry those events out. Incoming course-start and putter-hit signals reset
 * the return point and the speed history. Update and FixedUpdate share the rigidbody's kinematic
 * and sleep state plus the inHole and inMachine flags, which gate both the stop report and the
 * forced-stop check. Falling below y -5 or touching anything tagged OutOfBounds puts the ball back
 * where it was last hit.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class BallMovement : MonoBehaviour
{
    // signal for when the ball comes to a complete stop
    public static BelvaNia.Signal<GameObject> StopSignal = new BelvaNia.Signal<GameObject>(6001, Signals.localQueue);
    /// <summary>
    /// Dispatched with the hole's GameObject, not the ball, when the ball enters a Hole trigger.
    /// </summary>
    public static BelvaNia.Signal<GameObject> InHoleSignal = new BelvaNia.Signal<GameObject>(6002, Signals.localQueue);

    public float maxVelocity = 15f;

    /// <summary>
    /// Set once the ball reaches a hole and cleared only by a course start; while set, neither the
    /// stop report nor the forced-stop check runs.
    /// </summary>
    private bool inHole;
    /// <summary>
    /// Public and not written here; while true it suppresses the stop report and the forced-stop
    /// check just as inHole does.
    /// </summary>
    public bool inMachine;

    [Space(10f)]
    private Rigidbody ballBody;
    /// <summary>
    /// Where the ball returns on a reset: the tee after a course start, or the ball's position at
    /// the moment of each putter hit.
    /// </summary>
    private Vector3 lastShotPosition;

    /// <summary>
    /// Makes StopSignal fire once per sleep: set when the stop is reported, cleared on any frame
    /// the body is awake.
    /// </summary>
    private bool sleepEventDispatched;

    // magnitude history
    private float[] latestMagnitudes;
    /// <summary>
    /// Next slot to overwrite in latestMagnitudes; it wraps, so the array acts as a ring of the
    /// most recent squared speeds.
    /// </summary>
    private int magnitudeIndex;
    /// <summary>
    /// Compared against the mean squared speed, so it matches a speed of about 0.057 units per
    /// second held across the whole window.
    /// </summary>
    private const float minAverageMagnitude = 0.0033f;

    /// <summary>
    /// Seed value for every history slot; a fresh 60-slot window sums to 600, so every seeded slot
    /// must be overwritten by real samples before the mean can fall under 0.0033.
    /// </summary>
    private const float defaultMagnitude = 10;

    // AnimationCurves and sound names for hit-wall sound activation.
    [Space(10f)]
    [Header("The volume curves for wall hit sounds.")]
    [Tooltip("X = Speed of impact, Y = Volume.")]
    [SerializeField]
    private AnimationCurve wallHitHardSoundGraph = new AnimationCurve();

    [Tooltip("X = Speed of impact, Y = Volume.")]
    [SerializeField]
    private AnimationCurve wallHitSoftSoundGraph = new AnimationCurve();

    private string soundNameWallHitHard;
    private string soundNameWallHitSoft;


    /// <summary>
    /// Window length in seconds; Start turns it into a slot count at 60 samples per second, one per
    /// FixedUpdate call.
    /// </summary>
    private float timeToAverageMagnitudesOver = 1f;


    #region Traditional Unity Methods


    private void Awake()
    {
        // get references
        ballBody = GetComponent<Rigidbody>();
        ballBody.maxAngularVelocity = 200f;
        ballBody.sleepThreshold = 60;
        // Marked as already reported so the sleep forced here sends no StopSignal; the body is
        // also made kinematic, so it stays put until something clears isKinematic.
        sleepEventDispatched = true;
        ballBody.Sleep();
        ballBody.isKinematic = true;
    }

    private void Start()
    {
        // subscribe to signals
        CourseSet.StartCourseSignal.Dispatched += OnStartCourse;
        GolfatchuPutterHead.HitSignal.Dispatched += OnHit;

        // 1 second times 60 rounds to 60 slots; the array must exist before ResetMagnitudeVector
        // or FixedUpdate touch it.
        latestMagnitudes = new float[Mathf.RoundToInt(timeToAverageMagnitudesOver * 60.0f)];
        ResetMagnitudeVector();
        magnitudeIndex = 0;

        // set up hit stuff
        soundNameWallHitHard = "WallHitHard";
        soundNameWallHitSoft = "WallHitSoft";
    }

    private void ResetMagnitudeVector()
    {
        for (int i = 0; i < latestMagnitudes.Length; ++i)
        {
            latestMagnitudes[i] = defaultMagnitude;
        }
    }

    /// <summary>
    /// Reseeds the speed history with high values, so the forced stop cannot trigger during the
    /// first window after a shot, and records the shot origin for resets.
    /// </summary>
    private void OnHit(GameObject ball)
    {
        ResetMagnitudeVector();
        lastShotPosition = transform.position;
    }

    private void OnStartCourse(Course course)
    {
        // Move the ball to the start of this course
        SetKinematicAndMoveToPosition(course.teePos.position);
        // Teleporting also zeroes velocity and reseeds the history; the tee stays the reset point
        // until the next hit.
        lastShotPosition = course.teePos.position;

        inHole = false;
    }

    void Update()
    {
        // Only a non-kinematic, sleeping body outside a hole or machine counts as stopped; making
        // it kinematic afterwards freezes it, and this condition then stays false until it is
        // released.
        if (ballBody.IsSleeping() && !sleepEventDispatched && !inHole && !inMachine && !ballBody.isKinematic)
        {
            StopSignal.DispatchImmediately(gameObject);

            ballBody.isKinematic = true;

            sleepEventDispatched = true;
        }
        if (!ballBody.IsSleeping())
        {
            sleepEventDispatched = false;
        }
    }

    void FixedUpdate()
    {
        // Runs only while the ball is live; the ring takes one squared speed per physics step, and
        // the mean over all slots decides whether the ball is crawling.
        if (!ballBody.isKinematic && !ballBody.IsSleeping() && !inHole && !inMachine)
        {
            // see if the ball is moving too slowly for too long
            latestMagnitudes[magnitudeIndex] = ballBody.velocity.sqrMagnitude;

            float total = 0f;

            for (int i = 0; i < latestMagnitudes.Length; i++)
            {
                total += latestMagnitudes[i];
            }

            float average = total / latestMagnitudes.Length;

            // Advance and wrap the ring index; with 60 slots, index 59 goes back to 0.
            magnitudeIndex = (magnitudeIndex + 1) % latestMagnitudes.Length;
            // Zeroing the velocities and calling Sleep lets the next Update see a sleeping body
            // and send the StopSignal as for a natural stop.
            if (average < minAverageMagnitude)
            {
                ballBody.velocity = Vector3.zero;
                ballBody.angularVelocity = Vector3.zero;
                ballBody.Sleep();
                Debug.Log("Golf ball stopped and forced to sleep due to average magnitude over time falling below minimum level.");
            }
        }

        // Clamp max velocity
        if (ballBody.velocity.magnitude > 0.5f)
        {
            // Each axis is clamped separately, so the overall speed can still exceed maxVelocity;
            // with 15 on every axis the magnitude reaches about 26. Speeds at or below 0.5 skip
            // the clamp.
            ballBody.velocity = new Vector3(Mathf.Clamp(ballBody.velocity.x, -maxVelocity, maxVelocity), Mathf.Clamp(ballBody.velocity.y, -maxVelocity, maxVelocity), Mathf.Clamp(ballBody.velocity.z, -maxVelocity, maxVelocity));
        }

        // Below y -5 the ball counts as lost and is put back at the last shot position.
        if (transform.position.y < -5f)
        {
            ResetBallToLastShot();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Hole"))
        {
            MasterAudio.PlaySound3DAtTransform("Goal", transform);

            ballBody.velocity = Vector3.zero;
            InHoleSignal.DispatchImmediately(other.gameObject);
            // Set only after the signal handlers have run, so during dispatch inHole still reads
            // false.
            inHole = true;

            // Plays every particle system found under the hole object.
            ParticleSystem[] pSystem = other.transform.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < pSystem.Length; i++)
            {
                if (pSystem[i] != null)
                {
                    pSystem[i].Play();
                }
            }
        }

        if (other.CompareTag("OutOfBounds"))
        {
            ResetBallToLastShot();
        }
    }

    private void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.CompareTag("Wall"))
        {
            string soundName = "";
            float volume = 1f;
            // Impact speed from the relative velocity; above 0.5 the hard curve is read, at or
            // below it the soft one.
            float hitForce = other.relativeVelocity.magnitude;
            if (hitForce > 0.5f)
            {
                soundName = soundNameWallHitHard;
                // Curve input is half the impact speed but never below 1, e.g. 3 gives 1.5 and 1
                // gives 1.
                volume = wallHitHardSoundGraph.Evaluate(Mathf.Max(hitForce / 2, 1));
            }
            else
            {
                soundName = soundNameWallHitSoft;
                // Input is twice the impact speed capped at 1; this branch only sees speeds up to
                // 0.5, so 0.3 gives 0.6.
                volume = wallHitSoftSoundGraph.Evaluate(Mathf.Min(hitForce * 2, 1));
            }

            MasterAudio.PlaySound3DAtTransform(soundName, transform, volume);
        }

        if (other.gameObject.CompareTag("Ground"))
        {
            string soundName = null;
            float volume = 1f;

            // Only the vertical part of the relative velocity counts; a soundName left null means
            // no bounce sound plays.
            float verticalForce = other.relativeVelocity.y;
            if (verticalForce > 1f)
            {
                soundName = "BallBounce";
                // A bounce faster than 1 reads the hard wall curve at half its vertical speed,
                // floored at 1, e.g. 4 gives 2.
                volume = wallHitHardSoundGraph.Evaluate(Mathf.Max(verticalForce / 2, 1));
            }
            else if (verticalForce > 1f)
            {
                soundName = "BallBounce";
                volume = wallHitSoftSoundGraph.Evaluate(Mathf.Max(verticalForce * 2, 1));
            }

            if (soundName != null)
            {
                MasterAudio.PlaySound3DAtTransform(soundName, transform, volume);
            }
        }

        if (other.gameObject.CompareTag("OutOfBounds"))
        {
            ResetBallToLastShot();
        }
    }
    #endregion// traditional Unity methods

    private void SetKinematicAndMoveToPosition(Vector3 targetPosition)
    {
        // Kinematic on before setting position - prevents ball moving from last position to new position
        ballBody.isKinematic = true;

        // Reseeding the speed history keeps a teleport from looking like a crawl to the
        // forced-stop check.
        ResetMagnitudeVector();
        transform.position = targetPosition;
        ballBody.velocity = Vector3.zero;
        ballBody.angularVelocity = Vector3.zero;
    }

    /// <summary>
    /// Ends the current shot without waiting for sleep: the ball is frozen at lastShotPosition and
    /// StopSignal goes out at once, so listeners treat it like a normal stop.
    /// </summary>
    public void ResetBallToLastShot()
    {
        // Move the ball to the last shot
        SetKinematicAndMoveToPosition(lastShotPosition);

        // dispatch a stop event *now*
        StopSignal.DispatchImmediately(gameObject);

        // Play Audio
        MasterAudio.PlaySound3DAtTransform("NegativeSound", transform);
        MasterAudio.PlaySound3DAtTransform("NoseFlute", transform);
        MasterAudio.PlaySound3DAtTransform("SadTrombone", transform);
    }

    private void OnDestroy()
    {
        // remove Signal subscriptions
        CourseSet.StartCourseSignal.Dispatched -= OnStartCourse;
        // Static signals keep their subscribers, so both handlers are removed to stop calls into a
        // destroyed ball.
        GolfatchuPutterHead.HitSignal.Dispatched -= OnHit;
    }
}
