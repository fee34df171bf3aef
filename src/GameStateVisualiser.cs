/*
 * Single-instance overlay that ShowRestart activates with a time-up message on its child text and
 * an end sound, and that Hide deactivates. base.Awake runs before the text lookup.
 */
using UnityEngine;

public class GameStateVisualiser : EvbeDex.SingleInstanceBehavior<GameStateVisualiser> {
    // assigned by unity:
    [SerializeField]
    AudioSource overAudio;

    // determined by code:
    GameObject myGameObject;
    UnityEngine.UI.Text t;

    public override void Awake()
    {
        base.Awake();

        myGameObject = gameObject;
        t = EvbeDex.Find.ComponentOnChild<UnityEngine.UI.Text>(this, "Canvas/Text");
    }

    public void Hide()
    {
        myGameObject.SetActive(false);
    }

    public void ShowRestart()
    {
        myGameObject.SetActive(true);
        t.text = "TIME UP!\nTap to restart";
        overAudio.Play();
    }

}
