/*
 * Freezes the world by setting Time.timeScale to 0 while the controller is disconnected or
 * recentering, and sets it back to 1 once neither holds.
 */
using UnityEngine;

public class PauseHandler : MonoBehaviour 
{
    bool paused;

	void Update () 
    {
        bool shouldPause = GameShouldBePaused();

        // Acts only when the pause state changes, so a timeScale set elsewhere is not overwritten
        // every frame.
        if (!paused && shouldPause)
        {
            Debug.Log("Pausing world");
            paused = true;
            Time.timeScale = 0.0f;
        }
        else if (paused && !shouldPause)
        {
            Debug.Log("Unpausing world");
            paused = false;
            Time.timeScale = 1.0f;
        }
	}

    public bool GameShouldBePaused()
    {
        var input = EvbeDex.SingleInstanceBehavior<GarteTro>.Instance;
        if (!input.IsConnected() || input.IsRecentering())
            return true;

        return false;
    }
}
