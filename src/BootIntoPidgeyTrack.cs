using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Pulled out of 'Pidgey.cs' partial class for same reason as World versions
/// You shouldn't be stuck on BGs forever so it makes it easier to break dependencies
/// </summary>
public class BootIntoPidgeyTrack : MonoBehaviour
{
    public static string bootIntoTrackName;

    void Start()
    {
        if (ZangiefStartup.HasBooted())
        {
            return;
        }
        
        bootIntoTrackName = SceneManager.GetActiveScene().name;
        ZangiefStartup.StartWithScene(Minigame.Name.Pidgey.ToString());
    }
}
