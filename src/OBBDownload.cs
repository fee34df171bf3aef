/*
 * On Awake, reads the package name and versionCode through Unity's Android Java bridge, using the
 * current activity's PackageManager. It logs an error if external storage is not mounted, then
 * builds and logs the expected main OBB file path under the external storage directory. Finally it
 * removes this component.
 */
using UnityEngine;
using System;
/*  
    Script that logs the package name, its version and the path where the main OBB file is expected
    on external storage, then removes itself.
*/
public class OBBDownload : MonoBehaviour
{
  private const string publicKey = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";

  void Awake()
  {
    AndroidJavaClass environment    = new AndroidJavaClass("android.os.Environment");

    string applicationId;
    int mainVersionCode;
    using (AndroidJavaClass jniUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
    {
      AndroidJavaObject currentActivity = jniUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

      applicationId               = currentActivity.Call<string>("getPackageName");

      AndroidJavaObject pm        = currentActivity.Call<AndroidJavaObject>("getPackageManager");
      AndroidJavaObject packageInfo   = pm.Call<AndroidJavaObject>("getPackageInfo", applicationId, 0);

      mainVersionCode             = packageInfo.Get<int>("versionCode");
    }

    Debug.LogFormat("OBBDownload: Package {0}, version {1}", applicationId, mainVersionCode);

    // Check external storage
    if (environment.CallStatic<string>("getExternalStorageState") != "mounted")
    {
      // This only logs; the path below is still built and logged.
      Debug.LogError("OBBDownlad: No external storage");
    }

    // obtain OBB path
    string mainPath;
    using (AndroidJavaObject dir = environment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
    {
      string path = dir.Call<string>("getPath");
      string obbPath = string.Format("{0}/{1}/{2}", path, "Android/obb", applicationId);
      // Example: for package a.b with versionCode 3, the path ends in
      // Android/obb/a.b/main.3.a.b.obb.
      mainPath = string.Format("{0}/main.{1}.{2}.obb", obbPath, mainVersionCode, applicationId);
    }

    Debug.LogFormat("OBBDownload: Main path {0}", mainPath);

    // Destroys only this component, not its GameObject.
    Destroy(this);
  }
}
