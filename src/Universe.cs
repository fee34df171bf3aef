/*
 * Changes scenes behind a fade: input off, fade out, load, fade in, input back on. Each step runs
 * from the previous step's callback, so input stays off until the new scene has faded in.
 */
using EvbeDex;
using UnityEngine.SceneManagement;

public static class Universe
{
    public const string worldScene = "World";

    public static void ShowWorld()
    {
        LoadScene(worldScene);
    }

    public static void LoadScene(string name, bool showLoadingObject = true)
    {
        SingleInstanceBehavior<GarteTro>.Instance.DisableInteraction();
        SingletonBehavior<GlobalFading>.Instance.FadeOut(delegate
        {
            SceneSwitcher.LoadTransient(name, showLoadingObject, delegate
            {
                SingletonBehavior<GlobalFading>.Instance.FadeIn(delegate
                {
                    SingleInstanceBehavior<GarteTro>.Instance.EnableInteraction();
                }, true);
            });
        }, true);
    }
}
