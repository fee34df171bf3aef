/*
 * Switches between the menu scene and course scenes, each loaded additively behind blast doors.
 * Start picks the first scene: the pass-and-play level once a player is ready, or else the menu
 * straight away. A menu button click closes the doors, unloads the menu and loads the chosen
 * scene; the end of a course set closes them, unloads CurrentScene and loads the menu again. Doors
 * open only after a load completes, and CurrentScene is set at that point.
 */
using UnityEngine;
using System.Collections;
using EvbeDex;
using UnityEngine.SceneManagement;

public class GolfatchuLevelLoader : SingletonBehavior<GolfatchuLevelLoader> {
    
    private BlastDoorController blastDoors;

    private const string menuSceneName = "GolfatchuMenu";

    private PassAndPlay passAndPlay;
    /// <summary>
    /// Read by StartLoadingScene, which takes no arguments so it can be passed to AwaitPlayerReady;
    /// it must be set before that callback runs.
    /// </summary>
    private string sceneToLoad;

    public string CurrentScene { get; private set; }

    private void Start() {
        SingleInstanceBehavior<ControllerPointer>.Instance.Hide();
        blastDoors = SingletonBehavior<BlastDoorController>.Instance;
        passAndPlay = SingletonBehavior<PassAndPlay>.Instance;

        GolfatchuMenuButton.Click.Dispatched += OnMenuButtonClick;
        CourseSet.FinishedCourseSetSignal.Dispatched += OnCourseSetEnd;
        if (passAndPlay.PassAndPlayModeActive && passAndPlay.CurrentGameLevel != null) {
            sceneToLoad = passAndPlay.CurrentGameLevel.ToString();
            passAndPlay.AwaitPlayerReady(StartLoadingScene);
        } else {
            SingleInstanceBehavior<ControllerPointer>.Instance.Show();
            sceneToLoad = menuSceneName;
            StartLoadingScene();
            // Confirm-quit is off while the menu is the first scene and is turned on once a course
            // is chosen.
            SingleInstanceBehavior<MinigameUI>.Instance.useConfirmQuit = false;
        }
    }

    private IEnumerator LoadScene(string sceneToLoad) {
        var load = SceneManager.LoadSceneAsync(sceneToLoad, LoadSceneMode.Additive);
        while (!load.isDone) {
            yield return new WaitForEndOfFrame();
        }
        blastDoors.Open(null);
        CurrentScene = sceneToLoad;
    }

    private void OnMenuButtonClick(string sceneToLoad) {
        SingleInstanceBehavior<MinigameUI>.Instance.useConfirmQuit = true;
        blastDoors.Close(delegate {
            SceneManager.UnloadSceneAsync(menuSceneName);
            this.sceneToLoad = sceneToLoad;
            if (passAndPlay.PassAndPlayModeActive) {
                passAndPlay.CurrentGameLevel = sceneToLoad;
                passAndPlay.AwaitPlayerReady(StartLoadingScene);
            } else {
                StartLoadingScene();
            }
        });
    }

    private void StartLoadingScene() {
        StartCoroutine(LoadScene(sceneToLoad));
    }

    private void OnCourseSetEnd(FinalScore score) {
        blastDoors.Close(delegate {
            SceneManager.UnloadSceneAsync(CurrentScene);
            StartCoroutine(LoadScene(menuSceneName));
        });
    }

    public override void OnDestroy() {
        base.OnDestroy();
        GolfatchuMenuButton.Click.Dispatched -= OnMenuButtonClick;
        CourseSet.FinishedCourseSetSignal.Dispatched -= OnCourseSetEnd;
    }
}
