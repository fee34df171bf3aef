/*
 * Menu button that grows to 1.2 times its Awake scale while focused and, when selected, asks
 * GameState to start its fixed track and challenge.
 */
using UnityEngine;

public class PidgeyTempMenuButton : DebugButton
{
    public int trackIndex;
    public int challengeToPlay;
    Vector3 scale;

    void Awake()
    {
        scale = transform.localScale;
    }

    public override void OnFocus(bool focus)
    {
        transform.localScale = scale * (focus ? 1.2f : 1.0f);
    }

    public override void OnSelect()
    {
        EvbeDex.SingleInstanceBehavior<GameState>.Instance.SelectTrack(trackIndex, challengeToPlay);
    }
}
