/*
 * Sets the LightOn and Win bool parameters on this object's Animator; TurnOn, TurnOff and SetWin
 * need Start to have cached the Animator first.
 */
using UnityEngine;

public class PsyduckSpotlight : MonoBehaviour {
    /// <summary>
    /// Parameter names are hashed once per class, which avoids a string lookup on every call.
    /// </summary>
    static int ANIMID_LIGHTON = Animator.StringToHash("LightOn");
    static int ANIMID_WIN = Animator.StringToHash("Win"); 
    private Animator animator;
    // Use this for initialization
    void Start () {
        this.animator = GetComponent<Animator>();
    }
    public void TurnOn ()
    {
        this.animator.SetBool(ANIMID_LIGHTON, true);
    }
    public void TurnOff()
    {
        this.animator.SetBool(ANIMID_LIGHTON, false);
    }
    public void SetWin(bool win)
    {
        this.animator.SetBool(ANIMID_WIN, win);
    }
}
