/*
 * Tracks scores for each course in a course set and keeps best results in PlayerPrefs as JSON.
 * Signals drive the flow. Starting a set loads that set's record and clears the scores. Each
 * course start appends a CourseScore. Ball hits and small pickups increment counters on the
 * current course's score. Finishing a course raises that course's record if it was beaten, then
 * saves. UpdateCourseSetRecord sums all course totals into the set record and the recent-score
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using EvbeDex;
using DarkTonic.MasterAudio;
using BelvaNia;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GolfatchuScoreTracker : SingletonBehavior<GolfatchuScoreTracker> {
    public CourseSetRecord CourseSetRecord { get; private set; }

    public List<CourseScore> AllCourseScores { get; private set; }
    /// <summary>
    /// Only valid while currentCourseNumber is below the number of courses started since the set
    /// began; otherwise the list index throws.
    /// </summary>
    public CourseScore CurrentCourseScore { get { return AllCourseScores[CourseSet.Instance.currentCourseNumber]; } }

    // particle effect
    public GameObject ticketPickupParticleEffectInScene;

    /// <summary>
    /// timeSinceLastTicketSpawnInSeconds and coinsSinceLastTicket together gate ticket generation
    /// in OnPickup.
    /// </summary>
    private float timeSinceLastTicketSpawnInSeconds;
    private int coinsSinceLastTicket;

    private void Start() {
        AllCourseScores = new List<CourseScore>();

        GolfatchuPutterHead.HitSignal.Dispatched += OnBallHit;
        GolfatchuPickup.PickUp.Dispatched += OnPickup;
        CourseSet.StartCourseSignal.Dispatched += OnStartCourse;
        CourseSet.StartCourseSetSignal.Dispatched += OnStartCourseSet;
        CourseSet.FinishedCourseSignal.Dispatched += OnFinishedCourse;
    }

    private void OnStartCourseSet() {
        CourseSetRecord = LoadCourseSetRecord(CourseSet.Instance.id);
        AllCourseScores.Clear();
    }

    private void OnStartCourse(Course course) {
        var courseScore = new CourseScore(course.par);
        AllCourseScores.Add(courseScore);
        // Adds a slot holding 0 so the record list is at least as long as the score list, which
        // lets OnFinishedCourse index it.
        if (CourseSetRecord.courseRecords.Count < AllCourseScores.Count) { CourseSetRecord.courseRecords.Add(0); }
    }

    private void OnFinishedCourse(Course course) {
        int oldRecord = CourseSetRecord.courseRecords[CourseSet.Instance.currentCourseNumber];
        int newRecord = CurrentCourseScore.GetTotalScore();

        // Only a strictly higher total replaces the record, but the record is saved on every
        // finish.
        if (newRecord > oldRecord) { CourseSetRecord.courseRecords[CourseSet.Instance.currentCourseNumber] = newRecord; }

        SaveCourseSetRecord();
    }

    public void UpdateCourseSetRecord() {
        int thisCourseSetScore = AllCourseScores.Sum(s => s.GetTotalScore());
        if (thisCourseSetScore > CourseSetRecord.courseSetRecord) { CourseSetRecord.courseSetRecord = thisCourseSetScore; }

        CourseSetRecord.AddRecentScore(System.DateTime.Now.ToShortTimeString(), thisCourseSetScore);

        SaveCourseSetRecord();
    }

    private void OnBallHit(GameObject ball) {
        CurrentCourseScore.numShots++;
    }

    private void Update()
    {
        timeSinceLastTicketSpawnInSeconds += Time.deltaTime;
    }

    private void OnPickup(GolfatchuPickup pickup) {
        if (pickup.type == GolfatchuPickup.Type.small) {
            CurrentCourseScore.numPickUpSmall++;

            // Coins count toward a ticket only after the cooldown has passed. Once counting, the
            // fourth counted coin (the counter exceeds 3) generates a ticket and resets both the
            // timer and the counter.
            if (timeSinceLastTicketSpawnInSeconds > TweakData.Instance.MiniGolfTicketSpawnCoolDown) { 
                coinsSinceLastTicket++;
            
                if (coinsSinceLastTicket > 3) {
                    
                    timeSinceLastTicketSpawnInSeconds = 0;
                    coinsSinceLastTicket = 0;
                    CurrentCourseScore.numGeneratedTickets++;
                    transform.position = pickup.transform.position;
                    ticketPickupParticleEffectInScene.SetActive(true);
                    
                    // Hides the effect after 3 seconds. The call is bound to this gameObject, so
                    // LeanTween.cancel in OnDestroy drops it if it is still pending.
                    LeanTween.delayedCall(gameObject, 3, () => {
                        ticketPickupParticleEffectInScene.SetActive(false);
                        
                    });

                    MasterAudio.PlaySound3DAtTransformAndForget("TicketsZipAway", pickup.transform);
                    MasterAudio.PlaySound3DAtTransformAndForget("Chimes", pickup.transform);
                }
            }
        }
    }
    
    public void SaveCourseSetRecord() {
        var key = GetRecordPlayerPrefsKey(CourseSet.Instance.id);
        var value = JsonUtility.ToJson(CourseSetRecord);
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }

    public CourseSetRecord LoadCourseSetRecord(int courseSetId) {
        var key = GetRecordPlayerPrefsKey(courseSetId);

        // A set with no saved key starts from a fresh CourseSetRecord.
        if (PlayerPrefs.HasKey(key)) {
            return JsonUtility.FromJson<CourseSetRecord>(PlayerPrefs.GetString(key));
        } else {
            return new CourseSetRecord();
        }
        
    }

    public void DeleteCourseSetRecord(int courseSetId) { //debug func
        var key = GetRecordPlayerPrefsKey(courseSetId);
        if (PlayerPrefs.HasKey(key)) { PlayerPrefs.DeleteKey(key); }
    }

    private string GetRecordPlayerPrefsKey(int courseSetId) {
        // For id 3 the key is "GolfatchuCourseSet3Record".
        return string.Format("GolfatchuCourseSet{0}Record", courseSetId.ToString());
    }

    public override void OnDestroy() {
        GolfatchuPutterHead.HitSignal.Dispatched -= OnBallHit;
        GolfatchuPickup.PickUp.Dispatched -= OnPickup;
        CourseSet.StartCourseSignal.Dispatched -= OnStartCourse;
        CourseSet.StartCourseSetSignal.Dispatched -= OnStartCourseSet;
        CourseSet.FinishedCourseSignal.Dispatched -= OnFinishedCourse;

        LeanTween.cancel(gameObject);
        base.OnDestroy();
    }
}
