/*
 * Turns a putter swing into a push on the golf ball. Between Activate and Deactivate the head
 * keeps the world rotation it had at Activate and logs its position with a real-time stamp every
 * frame. On touching a Ball, GetVelocity estimates the head's recent speed from that log; the ball
 * gets a horizontal force along the head's negative right axis scaled by that speed, HitSignal
 * fires and a hard or soft sound plays. The collider is then disabled, so each activation strikes
 * at most once.
 */
using UnityEngine;
using System.Collections.Generic;
using EvbeDex;
using BelvaNia;

public class GolfatchuPutterHead : MonoBehaviour {

    private struct PositionTimeStamp {
        public readonly float timeStamp;
        public readonly Vector3 position;

        public PositionTimeStamp(float timeStamp, Vector3 position) {
            this.timeStamp = timeStamp;
            this.position = position;
        }

    }

    public static Signal<GameObject> HitSignal = new Signal<GameObject>(6000, Signals.localQueue);

    private float forceFactor = 370;
    /// <summary>
    /// Speed is measured over roughly the last 1/12 s of samples; minSwingVelocity is the floor
    /// used when the estimate is lower.
    /// </summary>
    private const float maxSwingMeasuringTime = 1.0f / 12.0f;
    private const float minSwingVelocity = 0.02f;

    private Collider putterCollider;
    private Quaternion swingStartRotation;
    private bool isActive;

    private string soundNameHard;
    private string soundNameSoft;

    private List<PositionTimeStamp> positionTimeStamps;

    void Awake() {
        putterCollider = EvbeDex.Find.ComponentOnGameObject<Collider>(gameObject);
        positionTimeStamps = new List<PositionTimeStamp>(60);
    }

    void Start() {
        var currentClubID = Inventory.Instance.GetEquippedItem(ItemCategory.GolfatchuClub);
        var club = SingletonBehavior<GolfatchuEquipmentRegistry>.Instance.GetClub(currentClubID);
        string soundNamePrefix = string.Empty;
        // Sound names are the club's prefix followed by ClubHard or ClubSoft, or just those names
        // when there is no prefix.
        if (club != null && !string.IsNullOrEmpty(club.soundGroupPrefix)) {
            soundNamePrefix = club.soundGroupPrefix;
        }
        soundNameHard = string.Format("{0}ClubHard", soundNamePrefix);
        soundNameSoft = string.Format("{0}ClubSoft", soundNamePrefix);
    }

    public void Activate() {
        isActive = true;
        putterCollider.enabled = true;
        swingStartRotation = transform.rotation;
    }

    public void Deactivate() {
        isActive = false;
        putterCollider.enabled = false;
        transform.localRotation = Quaternion.identity;
        positionTimeStamps.Clear();
    }

    void Update() {

        if (isActive) {
			// No sample is recorded while game time is stopped, so paused frames don't enter the
			// speed estimate.
			if (Time.deltaTime == 0)
				return;

            transform.rotation = swingStartRotation;
            positionTimeStamps.Add(new PositionTimeStamp(Time.realtimeSinceStartup, transform.position));
        }
    }

    private void OnTriggerEnter(Collider other) {
        if (!other.CompareTag("Ball")) {
            return;
        }

        var hitSpeed = Mathf.Max(minSwingVelocity, GetVelocity());
        var force = hitSpeed * forceFactor;

        var rb = other.gameObject.GetComponent<Rigidbody>();
        // Forces have no effect on a kinematic rigidbody, so the ball is switched to simulated
        // first.
        rb.isKinematic = false;

        var direction = -transform.right;
        direction.y = 0;

        rb.AddForce(direction * force);

        HitSignal.DispatchImmediately(other.gameObject);
        PlayHitSound(hitSpeed);

        putterCollider.enabled = false;
    }

    private float GetVelocity() {
        // With fewer than two samples the speed is 0, which OnTriggerEnter raises to
        // minSwingVelocity.
        if (positionTimeStamps.Count < 2) {
            return 0;
        }

        if (positionTimeStamps.Count == 2) {
            var distance = Vector3.Distance(positionTimeStamps[0].position, positionTimeStamps[1].position);
            var deltaTime = positionTimeStamps[1].timeStamp - positionTimeStamps[0].timeStamp;
            return distance / deltaTime;
        }

        const int oldestValidTimeStamp = 2;

        PositionTimeStamp newestTimeStamp = positionTimeStamps[positionTimeStamps.Count - 1];
        float newestTime = newestTimeStamp.timeStamp;
        // Starts at the third-newest sample and walks back until a sample is at least 1/12 s older
        // than the newest or the log runs out, then steps forward one; if the starting sample is
        // already that old, Count - 2 is used. Example at 11 ms per frame with ten samples: index
        // 7 is 22 ms old, walking back stops at index 1 (88 ms), so index 2 (77 ms) is used.
        int indexOfOldestTimestamp = positionTimeStamps.Count - (oldestValidTimeStamp + 1);

        float age = newestTime - positionTimeStamps[indexOfOldestTimestamp].timeStamp;
        while (age < maxSwingMeasuringTime) {
            indexOfOldestTimestamp--;
            if (indexOfOldestTimestamp >= 0) {
                age = newestTime - positionTimeStamps[indexOfOldestTimestamp].timeStamp;
                continue;
            }
            break;
        }
        indexOfOldestTimestamp++;
        age = newestTime - positionTimeStamps[indexOfOldestTimestamp].timeStamp;

        var dis = Vector3.Distance(
            newestTimeStamp.position,
            positionTimeStamps[indexOfOldestTimestamp].position
            );


        // Samples up to two before the one used are dropped to keep the log short; in the example
        // only index 0 is removed.
        indexOfOldestTimestamp -= 2;
        if (indexOfOldestTimestamp >= 0) {
            RemoveOldTimeStamps(indexOfOldestTimestamp);
        }
        return dis / age;
    }

    private void RemoveOldTimeStamps(int index) {
        positionTimeStamps.RemoveRange(0, index + 1);
    }


    private void PlayHitSound(float hitSpeed) {
        string soundName;
        float volumeModifier = 2f;
        // Example: a hit at 1.5 units per second gives a force of 555 and the soft sound; 3 units
        // per second gives 1110 and the hard sound.
        if (hitSpeed > 2) {
            soundName = soundNameHard;
        } else {
            soundName = soundNameSoft;
        }

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform(soundName, transform, volumeModifier);
    }
}
