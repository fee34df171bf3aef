// Stand-in for the Firebase SDK (Firebase app and Firebase.Analytics): dependencies are always
// available; analytics calls are accepted and written to the log, nothing is sent.
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    /// <summary>
    /// The stub has three statuses; the real SDK also reports missing, disabled, permission and
    /// updating states.
    /// </summary>
    public enum DependencyStatus
    {
        Available,
        UnavailableInvalid,
        UnavailableOther
    }

    public sealed class FirebaseApp
    {
        public static DependencyStatus CheckDependencies()
        {
            return DependencyStatus.Available;
        }

        public static Task FixDependenciesAsync()
        {
            // Completes at once and changes nothing, where the real call may try to repair missing
            // Android dependencies such as Google Play services.
            return Task.CompletedTask;
        }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name;
        internal readonly object value;

        public Parameter(string parameterName, string parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }

        public Parameter(string parameterName, double parameterValue)
        {
            name = parameterName;
            value = parameterValue;
        }

        public override string ToString()
        {
            return name + "=" + System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public static class FirebaseAnalytics
    {
        public const string UserPropertySignUpMethod = "sign_up_method";
        static bool collectionEnabled = true;

        static FirebaseAnalytics()
        {
            Engine.ResetEvent += () => collectionEnabled = true;
        }

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            collectionEnabled = enabled;
            Debug.Log("Firebase SetAnalyticsCollectionEnabled " + enabled);
        }

        public static void SetUserProperty(string name, string property)
        {
            if (collectionEnabled) Debug.Log("Firebase SetUserProperty " + name + "=" + property);
        }

        public static void SetUserId(string userId)
        {
            if (collectionEnabled) Debug.Log("Firebase SetUserId " + userId);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            if (!collectionEnabled) return;
            Debug.Log("Firebase LogEvent " + name + " (" + string.Join(", ", parameters.Select(p => p.ToString())) + ")");
        }
    }
}
