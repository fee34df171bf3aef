using UnityEngine;
using System.Collections.Generic;

#if PLATFORM_ANDROID || UNITY_ANDROID
using System;
using System.Linq;
using Firebase;
using Firebase.Analytics;
#endif

namespace EvbeDex {
#if PLATFORM_ANDROID || UNITY_ANDROID
// Ref: http://firebase.google.com/docs/unity/setup
public class FirebaseTracking : MonoBehaviour, Tracking.Tracker {
  static bool isInitialized = false;
  public static DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

  class Event : Tracking.TrackingEvent {
    public readonly string eventName;
    List<Parameter> parameters = new List<Parameter>();
    
    public Event(string eventName) {
      this.eventName = eventName;
    }
    
    public Tracking.TrackingEvent AddParameter(string name, string value) {
      parameters.Add(new Parameter(name, value));
      return this;
    }

    public Tracking.TrackingEvent AddParameter(string name, float value) {
      parameters.Add(new Parameter(name, (double)value));
      return this;
    }

    public Tracking.TrackingEvent AddParameter(string name, double value) {
      parameters.Add(new Parameter(name, value));
      return this;
    }

    public Tracking.TrackingEvent AddParameter(string name, int value) {
      parameters.Add(new Parameter(name, (long)value));
      return this;
    }

    public Tracking.TrackingEvent AddParameter(string name, bool value) {
      parameters.Add(new Parameter(name, value.ToString()));
      return this;
    }

    public void Submit() {
      if (dependencyStatus == DependencyStatus.Available) {
        try {
          FirebaseAnalytics.LogEvent(eventName, parameters.ToArray());
        } catch (Exception e) {
          dependencyStatus = DependencyStatus.UnavailableInvalid;
          Debug.LogWarningFormat("Exception caught: {0}", e);
        }
      }
    }

    public override string ToString() {
      return "Firebase event " + eventName;
    }
  }
  
  public void Awake () {
    if (isInitialized) {
      Destroy(this);
      return;
    }
    isInitialized = true;
    DontDestroyOnLoad(this);
    // Some players have mismatched version of Google Play Services creating instability in Firebase.
    // Disable Firebase functions if outdated library detected.
    // Examples of good:
    // 10298000; 10316000; 11020000; 11099000; 11282000
    // Examples bad:
    // 0(desktop); 9641782; 9872000; 10296470; 10298469; 10322000; 10616474; 10733000
    if (GetPlayServicesVersionCode() < 10298000) {
      Debug.LogWarning("Firebase: Google Play services version too old! Keeping Firebase dormant. ");
      DestroyImmediate(this);
      return;
    }
    Tracking.RegisterTracker(this);
  }

  public static int GetPlayServicesVersionCode() {
    AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    AndroidJavaObject activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
    AndroidJavaObject pkgManager = activity.Call<AndroidJavaObject>("getPackageManager");
    string pkgName = "com.google.android.gms"; // Equivalent of GooglePlayServicesUtil.GMS_PACKAGE
    AndroidJavaObject pkgInfo = pkgManager.Call<AndroidJavaObject>("getPackageInfo", pkgName, 0 /* flags */);
    int versionCode = pkgInfo.Get<int>("versionCode");
    Debug.Log(string.Format("Package version code: {0}", versionCode));
    return versionCode;
  }
  
  // Start Firebase to enable analytics collection
  // Ref: http://docs.permutive.com/android/userprofile/#firebase-analytics
  void Start () {
    try {
      dependencyStatus = FirebaseApp.CheckDependencies();
      if (dependencyStatus != DependencyStatus.Available) {
        Debug.LogFormat("Firebase dependency status {0} - will fix", dependencyStatus);
        FirebaseApp.FixDependenciesAsync().ContinueWith(task => {
          dependencyStatus = FirebaseApp.CheckDependencies();
          if (dependencyStatus == DependencyStatus.Available)
            {
              Debug.Log("Firebase dependencies fixed");
              InitializeFirebase();
            }
          else
            {
              Debug.LogError(
                  "Could not resolve all Firebase dependencies: " + dependencyStatus);
            }
        });
      } else {
        Debug.Log("Firebase dependencies satisfied from start");
        InitializeFirebase();
      }

    } catch (Exception e) {
      Debug.LogWarningFormat("Exception caught: {0}", e);
    }

  }

  void InitializeFirebase() {
    Debug.Log("Enabling data collection.");
    FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

    Debug.Log("Set user properties.");
    FirebaseAnalytics.SetUserProperty(FirebaseAnalytics.UserPropertySignUpMethod,"device_uid");
    FirebaseAnalytics.SetUserId(SystemInfo.deviceUniqueIdentifier);
    Debug.Log("Firebase initialized");
  }

  Tracking.TrackingEvent Tracking.Tracker.Track(string eventName) {
    return new Event(eventName);
  }
}
#endif // PLATFORM_ANDROID || UNITY_ANDROID
}
