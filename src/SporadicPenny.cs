/*
 * Decides when Penny speaks on her own. After each scene-load signal it waits a short delay, then
 * evaluates every few seconds, trying welcome back, return from mini game, item hint and generic
 * idle in that order. Each try rolls a random number against a curve of time since that track last
 * fired; a hit shows the dialog, resets suppression and saves the track's timestamp to PlayerPrefs
 * so spacing survives restarts.
 */
using System;
using System.Globalization;
using EvbeDex;
using UnityEngine;

public class SporadicPenny : MonoBehaviour
{
    /// <summary>
    /// Elapsed time is truncated to whole units and mapped linearly so startTime reads the curve at
    /// 0 and endTime at 1, then scaled by suppress; for example Hours, startTime 2, endTime 10 and
    /// 6.8 hours elapsed gives (6 - 2) / 8 = 0.5.
    /// </summary>
    [Serializable]
    private class TrackProbability
    {
        public enum TimeUnit
        {
            Seconds,
            Minutes,
            Hours,
            Days
        }
        
        public AnimationCurve probability;
        public int startTime;
        public int endTime;
        public TimeUnit timeUnit;

        public bool Evaluate(TimeSpan timeSpan, float suppress)
        {
            int interval = -1;

            switch (timeUnit)
            {
                case TimeUnit.Seconds:
                    interval = (int)timeSpan.TotalSeconds;
                    break;

                case TimeUnit.Minutes:
                    interval = (int)timeSpan.TotalMinutes;
                    break;

                case TimeUnit.Hours:
                    interval = (int)timeSpan.TotalHours;
                    break;

                case TimeUnit.Days:
                    interval = (int) timeSpan.TotalDays;
                    break;
            }

            if (interval == -1) return false;

            // Map interval to curve  [0 .. 1]
            float time = interval - startTime;
            time /= endTime - startTime;

            // Compute probability to play
            float localProbability = probability.Evaluate(time);
            // Random.value lies in [0, 1], so a scaled chance of 0.3 passes about three times in
            // ten and a chance of 1 or more always passes.
            float localProbabilitySuppressed = suppress*localProbability;

            // Toss a dice
            float dice = UnityEngine.Random.value;

            // Clipp
            return dice <= localProbabilitySuppressed;
        }
    }

    [SerializeField] private TrackProbability welcomeBack;
    [SerializeField] private TrackProbability returnFromMiniGame;
    [SerializeField] private TrackProbability itemHint;
    [SerializeField] private TrackProbability genericIdle;
    /// <summary>
    /// suppressTimer divided by this feeds suppressCurve, damping hint and idle chances after Penny
    /// has spoken.
    /// </summary>
    [SerializeField] private float suppressDurationSeconds;
    [SerializeField] private AnimationCurve suppressCurve;

    private enum AppearanceTrack
    {
        WelcomeBack,
        ReturnFromMiniGame,
        ItemHints,
        GenericIdles,
        Count
    }

    [SerializeField] private float evaluateTimeoutFirst = 0.5f;
    [SerializeField] private float evaluateTimeoutPeriodically = 2f;
    
    private float evaluateTimer;
    private float suppressTimer;
    private bool firstTimeAfterLoadScene = true;
    /// <summary>
    /// Static, so only the first evaluation since the app started can give a welcome back, even
    /// across scene loads and new instances; firstTimeAfterLoadScene is per instance.
    /// </summary>
    private static bool firstTimeAfterBoot = true;
    private DateTime[] lastAppearance = new DateTime[(int) AppearanceTrack.Count];

    private void Start()
    {
        // While Penny is not allowed, every track's timestamp is reset to now and saved on each
        // start, so elapsed times count from the last run while she was disallowed, and the
        // component then removes itself.
        if (!Progression.Instance.IsSporadicPennyAllowed())
        {
            // Initialize timeStamps
            for (int i = 0, count = (int) AppearanceTrack.Count; i < count; i++)
            {
                lastAppearance[i] = Now();
                SaveAppearanceTimeStamp((AppearanceTrack) i);
            }
            
            // Disable this object
            Destroy(this);

            return;
        }
        
        LoadLastAppearanceTimeStamps();

        // Generic idle timing restarts each time this component starts; only the in-memory value
        // changes, not the saved one.
        lastAppearance[(int) AppearanceTrack.GenericIdles] = Now(); 

        // Evaluation waits for the scene-loaded signal to set evaluateTimer; at 0, Update only
        // advances suppressTimer.
        evaluateTimer = 0;
        suppressTimer = 0;

        Signals.sceneLoaded.Dispatched += OnSceneLoaded;
    }

    private void OnDestroy()
    {
        Signals.sceneLoaded.Dispatched -= OnSceneLoaded;
    }
    
    private void OnSceneLoaded(string sceneName)
    {
        evaluateTimer = evaluateTimeoutFirst;
    }
    
    private void Update()
    {

        suppressTimer += Time.deltaTime;
        
        if (evaluateTimer > 0)
        {
            evaluateTimer -= Time.deltaTime;
            if (evaluateTimer <= 0)
            {
                Evaluate();
            }
        }
    }
    
    private void LoadLastAppearanceTimeStamps()
    {
        for (int i = 0, count = (int) AppearanceTrack.Count; i < count; i++)
        {
            string key = GetPlayerPrefsKey((AppearanceTrack) i);
            
            if (PlayerPrefs.HasKey(key))
            {
                string timeStamp = PlayerPrefs.GetString(key);
                // Timestamps round-trip as invariant-culture strings so the stored text parses the
                // same under any device locale.
                lastAppearance[i] = DateTime.Parse(timeStamp, CultureInfo.InvariantCulture);
            }
            else
            {
                lastAppearance[i] = Now();
                SaveAppearanceTimeStamp( (AppearanceTrack) i );
            }
        }
    }

    private void SaveAppearanceTimeStamp(AppearanceTrack track)
    {
        string key = GetPlayerPrefsKey(track);
        int trackIndex = (int) track;
        
        lastAppearance[ trackIndex ] = Now();
        
        PlayerPrefs.SetString(key, lastAppearance[ trackIndex ].ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.Save();
    }

    private DateTime Now()
    {
        return DateTime.UtcNow;
    }

    private TimeSpan GetTimeSpanSinceLastAppearance(AppearanceTrack track)
    {
        return Now() - lastAppearance[(int) track];
    }

    private TimeSpan GetTimeSpanSinceLevelLoad()
    {
        return TimeSpan.FromSeconds(Time.timeSinceLevelLoad);
    }

    private string GetGameMentionGroupID()
    {
        string id = null;

        // Every listed mini game maps to the same group ID; any other scene leaves it null, which
        // blocks the return dialog.
        switch (LastMiniGamePlayed.Instance.LoadedScene)
        {
            case Minigame.Name.Golfatchu:
                id = "return_from_minigame";
                break;

            case Minigame.Name.Pidgey:
                id = "return_from_minigame";
                break;

            case Minigame.Name.Slowpoke:
                id = "return_from_minigame";
                break;

            case Minigame.Name.TinderTown:
                id = "return_from_minigame";
                break;
        }

        return id;
    }
    
    private void Evaluate()
    {
        // For example with suppressDurationSeconds 60 and 30 seconds since Penny last spoke, the
        // curve is read at 0.5.
        float suppress = suppressCurve.Evaluate(suppressTimer / suppressDurationSeconds);

        AppearanceTrack dialogTrack = AppearanceTrack.Count;
        

        // Welcome back and return from mini game ignore suppression by passing 1.
        if (firstTimeAfterBoot && welcomeBack.Evaluate(GetTimeSpanSinceLastAppearance(AppearanceTrack.WelcomeBack), 1f))
        {
            dialogTrack = AppearanceTrack.WelcomeBack;
            PennyController.Instance.WelcomeBack(null);
        }
        else if (firstTimeAfterLoadScene && returnFromMiniGame.Evaluate(GetTimeSpanSinceLastAppearance(AppearanceTrack.ReturnFromMiniGame), 1f))
        {
            // If this roll succeeds but no group ID is found, nothing is shown and the later
            // tracks are not tried in this evaluation.
            string id = GetGameMentionGroupID();
            
            if (!string.IsNullOrEmpty(id))
            {
                dialogTrack = AppearanceTrack.ReturnFromMiniGame;
                PennyController.Instance.ReturnFromMiniGame(id, null);
            }
        }
        else if (itemHint.Evaluate(GetTimeSpanSinceLastAppearance(AppearanceTrack.ItemHints), suppress))
        {
            dialogTrack = AppearanceTrack.ItemHints;
            PennyController.Instance.RandomHint(null);
        }
        else if (genericIdle.Evaluate(GetTimeSpanSinceLastAppearance(AppearanceTrack.GenericIdles), suppress))
        {
            dialogTrack = AppearanceTrack.GenericIdles;
            PennyController.Instance.RandomIdle(null);
        }

        if (dialogTrack != AppearanceTrack.Count)
        {
            suppressTimer = 0;
            SaveAppearanceTimeStamp(dialogTrack);
        }

        // Cleared even when nothing showed, so those two tracks get a single chance each.
        firstTimeAfterBoot = false;
        firstTimeAfterLoadScene = false;
        evaluateTimer = evaluateTimeoutPeriodically;
    }

    private string GetPlayerPrefsKey(AppearanceTrack track)
    {
        return $"SporadicPennyLastAppearance{track.ToString()}";
    }
}
