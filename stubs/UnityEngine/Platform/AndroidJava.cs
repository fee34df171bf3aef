// Stand-in for the Unity engine (AndroidJavaClass/AndroidJavaObject): a plain device answering the
// Java calls the game makes. The locale comes from this machine's culture; the package facts come
// from AndroidDevice, which the host or a test may change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    /// <summary>For the host and tests: what the stand-in device reports about its packages and storage.</summary>
    public static class AndroidDevice
    {
        public static string packageName = "com.example.game";
        public static int versionCode = 1;
        /// <summary>Other installed packages by name, with their version codes: Google Play services.</summary>
        public static readonly Dictionary<string, int> installedPackages = new Dictionary<string, int>
        {
            { "com.google.android.gms", 11020000 },
        };
        public static string externalStorageDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
    }

    public class AndroidJavaObject : IDisposable
    {
        readonly string className;
        readonly Dictionary<string, Func<object[], object>> members;

        internal AndroidJavaObject(string className, Dictionary<string, Func<object[], object>> members)
        {
            this.className = className;
            this.members = members;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return (T)Member(methodName)(args);
        }

        public T Get<T>(string fieldName)
        {
            return (T)Member(fieldName)(null);
        }

        internal Func<object[], object> Member(string name)
        {
            Func<object[], object> member;
            if (!members.TryGetValue(name, out member)) throw new InvalidOperationException("java.lang.NoSuchMethodError: no member " + name + " in " + className);
            return member;
        }

        public void Dispose()
        {
        }

        static Dictionary<string, Func<object[], object>> Table(params (string name, Func<object[], object> member)[] members)
        {
            var table = new Dictionary<string, Func<object[], object>>();
            foreach (var m in members) table[m.name] = m.member;
            return table;
        }

        static AndroidJavaObject Make(string className, params (string name, Func<object[], object> member)[] members)
        {
            return new AndroidJavaObject(className, Table(members));
        }

        /// <summary>The static members of the device's Java classes that the game reaches.</summary>
        internal static Dictionary<string, Func<object[], object>> Statics(string className)
        {
            switch (className)
            {
                case "java.util.Locale":
                    return Table(("getDefault", a => DefaultLocale()));
                case "com.unity3d.player.UnityPlayer":
                    return Table(("currentActivity", a => Activity()));
                case "android.os.Environment":
                    return Table(
                        ("getExternalStorageState", a => Directory.Exists(AndroidDevice.externalStorageDirectory) ? "mounted" : "removed"),
                        ("getExternalStorageDirectory", a => Make("java.io.File", ("getPath", b => AndroidDevice.externalStorageDirectory))));
                default:
                    throw new InvalidOperationException("java.lang.ClassNotFoundException: " + className);
            }
        }

        static AndroidJavaObject DefaultLocale()
        {
            // Java names a locale by ISO 639 language and ISO 3166 country; the invariant culture
            // (a machine with no locale set) is English with no country, as Java reports the C locale.
            var culture = CultureInfo.CurrentCulture;
            var invariant = culture.Equals(CultureInfo.InvariantCulture);
            var language = invariant ? "en" : culture.TwoLetterISOLanguageName;
            var country = invariant || culture.IsNeutralCulture ? "" : new RegionInfo(culture.Name).TwoLetterISORegionName;
            return Make("java.util.Locale",
                ("getLanguage", a => language),
                ("getCountry", a => country));
        }

        static AndroidJavaObject Activity()
        {
            var packageManager = Make("android.content.pm.PackageManager", ("getPackageInfo", a => PackageInfo((string)a[0])));
            return Make("android.app.Activity",
                ("getPackageName", a => AndroidDevice.packageName),
                ("getPackageManager", a => packageManager));
        }

        static AndroidJavaObject PackageInfo(string name)
        {
            int versionCode = AndroidDevice.versionCode;
            if (name != AndroidDevice.packageName && !AndroidDevice.installedPackages.TryGetValue(name, out versionCode))
            {
                throw new InvalidOperationException("android.content.pm.PackageManager$NameNotFoundException: " + name);
            }
            return Make("android.content.pm.PackageInfo", ("versionCode", a => versionCode));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(className, Statics(className))
        {
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return (T)Member(methodName)(args);
        }

        public T GetStatic<T>(string fieldName)
        {
            return (T)Member(fieldName)(null);
        }
    }
}
